/*
 * Paints a normal text cell and then draws an image over it, placed inside the cell by
 * PositionPainter at the owning GridViewExImageColumn's CellImagePosition, or at Begin under any
 * other column. The image comes from the cell's own field first and falls back to the column's
 * image. Clone carries the field over, since the base clone does not know about it.
 */
using System.Drawing;
using System.Windows.Forms;

using EvteTo.CustomControls.GridViewEx.Painters;

namespace autodeploy.Controls.GridView
{
    /// <summary>
    /// A text cell that also draws an image where its GridViewExImageColumn's CellImagePosition says.
    /// </summary>
    public class GridViewExImageCell : DataGridViewTextBoxCell
    {
        Image image;

        /// <summary>
        /// The cell's own image, or else its column's.
        /// </summary>
        public Image Image
        {
            get
            {
                GridViewExImageColumn column = OwningColumn as GridViewExImageColumn;
                return image ?? (column == null ? null : column.Image);
            }
            set
            {
                image = value;
                // A cell not yet in a grid, or in a shared row (RowIndex -1), has no single
                // on-screen spot to repaint.
                if (DataGridView != null && RowIndex >= 0 && ColumnIndex >= 0)
                    DataGridView.InvalidateCell(this);
            }
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState,
            object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle,
            DataGridViewPaintParts paintParts)
        {
            // The base draws the background, text and borders first, so the image ends up on top
            // of them.
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
            Image img = Image;
            if (img != null)
            {
                GridViewExImageColumn column = OwningColumn as GridViewExImageColumn;
                graphics.DrawImage(img, PositionPainter.Place(cellBounds, img.Size, column == null ? PaintPosition.Begin : column.CellImagePosition));
            }
        }

        public override object Clone()
        {
            GridViewExImageCell c = (GridViewExImageCell)base.Clone();
            // Only the cell's own image is copied; a clone with none still falls back to its
            // column's image.
            c.image = image;
            return c;
        }
    }
}
