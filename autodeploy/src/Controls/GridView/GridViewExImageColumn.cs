using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;

using EvteTo.CustomControls.GridViewEx.Columns;
using EvteTo.CustomControls.GridViewEx.Painters;

namespace autodeploy.Controls.GridView
{
    /// <summary>
    /// Represents a DataGridView column that contains a GridViewExCell with an icon and a textual value.
    /// </summary>
    public class GridViewExImageColumn : GridViewExColumnBase
    {
        Size imageSize;
        Image imageValue;
        PaintPosition _CellImagePosition;

        #region Initialization

        /// <summary>
        /// The cell template must be a GridViewExImageCell. The image defaults to the start of the
        /// cell.
        /// </summary>
        public GridViewExImageColumn()
        {
            CellTemplate = new GridViewExImageCell();
            this.ReadOnly = true;
            _CellImagePosition = PaintPosition.Begin;
        }
        #endregion

        #region Public Properties

        [Category("Cell Appearance")]
        public PaintPosition CellImagePosition
        {
            get { return _CellImagePosition; }
            set { _CellImagePosition = value; }
        }

        [Category("Cell Appearance")]
        public Image Image
        {
            get
            {
                return imageValue;
            }
            set
            {
                // The left padding is set to the image width, e.g. a 16x16 icon gives 16 px on the
                // left, and none once the image is removed (null). The other sides are kept from the
                // inherited style.
                if (Image != value)
                {
                    this.imageValue = value;
                    this.imageSize = value == null ? Size.Empty : value.Size;
                    // Without an inherited style, the size is stored but the padding stays
                    // unchanged.
                    if (this.InheritedStyle != null)
                    {
                        Padding inheritedPadding = this.InheritedStyle.Padding;
                        // Gives some space to the left of the cell for the icon
                        // by adding to the default style of the column.
                        // This way the text in the cell is moved away by the icon width from the left border.
                        // It does not alter the text position inside cell -
                        // which could depend on the alignment and other column/cell properties.
                        this.DefaultCellStyle.Padding = new Padding(imageSize.Width,
                            inheritedPadding.Top, inheritedPadding.Right,
                            inheritedPadding.Bottom);
                    }
                }
            }
        }

        #endregion

        #region Overridden Public Properties

        /// <summary>
        /// The getter always reports true, whatever was assigned.
        /// </summary>
        public override bool ReadOnly
        {
            get
            {
                return true;
            }
        }
        #endregion

        internal Size ImageSize
        {
            get
            {
                return imageSize;
            }
        }

        /// <summary>
        /// Null if the template is not a GridViewExImageCell.
        /// </summary>
        private GridViewExImageCell TextAndImageCellTemplate
        {
            // Only TextAndImageCell cells fit.
            get { return CellTemplate as GridViewExImageCell; }
        }

        #region Public Methods
        public override object Clone()
        {
            GridViewExImageColumn c = base.Clone() as GridViewExImageColumn;
            // Copy additional properties.
            c.imageValue = this.imageValue;
            c.imageSize = this.imageSize;
            return c;
        }
        #endregion
    }
}
