// Stand-in for the desktop client's grid column library (EvteTo.CustomControls.GridViewEx): column bases,
// a text column with an optional per-cell icon, and where in a cell an icon or text is painted.
using System.Drawing;
using System.Windows.Forms;
using EvteTo.CustomControls.GridViewEx.Painters;

namespace EvteTo.CustomControls.GridViewEx.Painters
{
   public enum PaintPosition
   {
      Begin,
      Center,
      End
   }

   public static class PositionPainter
   {
      /// <summary>The rectangle of the given size at the given place across the bounds, centred vertically.</summary>
      public static Rectangle Place(Rectangle bounds, Size size, PaintPosition position)
      {
         int x = position == PaintPosition.Begin ? bounds.Left
            : position == PaintPosition.End ? bounds.Right - size.Width
            : bounds.Left + (bounds.Width - size.Width) / 2;
         return new Rectangle(x, bounds.Top + (bounds.Height - size.Height) / 2, size.Width, size.Height);
      }
   }
}

namespace EvteTo.CustomControls.GridViewEx.Columns
{
   /// <summary>
   /// Base of the grid's columns; the cell template may be any DataGridViewCell.
   /// </summary>
   public class GridViewExColumnBase : DataGridViewColumn
   {
      public GridViewExColumnBase()
      {
      }

      public GridViewExColumnBase(DataGridViewCell cellTemplate)
         : base(cellTemplate)
      {
      }
   }

   /// <summary>
   /// A text column whose cells may carry an icon; ImagePosition places the icon, TextPosition the text.
   /// </summary>
   public class GridViewExTextImageColumn : GridViewExColumnBase
   {
      PaintPosition textPosition;

      public GridViewExTextImageColumn()
         : base(new GridViewExTextImageCell())
      {
         TextPosition = PaintPosition.Begin;
      }

      public PaintPosition ImagePosition { get; set; }

      public PaintPosition TextPosition
      {
         get { return textPosition; }
         set
         {
            textPosition = value;
            DefaultCellStyle.Alignment = value == PaintPosition.Begin ? DataGridViewContentAlignment.MiddleLeft
               : value == PaintPosition.End ? DataGridViewContentAlignment.MiddleRight : DataGridViewContentAlignment.MiddleCenter;
         }
      }

      public override object Clone()
      {
         GridViewExTextImageColumn c = (GridViewExTextImageColumn)base.Clone();
         c.ImagePosition = ImagePosition;
         c.TextPosition = TextPosition;
         return c;
      }
   }

   /// <summary>
   /// A text cell with an optional icon, painted where its column's ImagePosition says; the text keeps clear of it.
   /// </summary>
   public class GridViewExTextImageCell : DataGridViewTextBoxCell
   {
      public Image Image { get; set; }

      protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState,
         object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle,
         DataGridViewPaintParts paintParts)
      {
         GridViewExTextImageColumn column = OwningColumn as GridViewExTextImageColumn;
         PaintPosition position = column == null ? PaintPosition.Begin : column.ImagePosition;
         if (Image != null && position != PaintPosition.Center)
         {
            Padding p = cellStyle.Padding;
            cellStyle.Padding = position == PaintPosition.Begin ? new Padding(p.Left + Image.Width, p.Top, p.Right, p.Bottom)
               : new Padding(p.Left, p.Top, p.Right + Image.Width, p.Bottom);
         }
         base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
         if (Image != null)
            graphics.DrawImage(Image, PositionPainter.Place(cellBounds, Image.Size, position));
      }

      public override object Clone()
      {
         GridViewExTextImageCell c = (GridViewExTextImageCell)base.Clone();
         c.Image = Image;
         return c;
      }
   }
}
