/*
 * Extends DataGridView by painting each cell itself. OnCellPainting picks every cell's back colour
 * from the enabled state, selection, focus and sort column, and draws its own current-cell box.
 * OnRowPostPaint outlines selected rows. OnEnter and OnLeave repaint the grid so the
 * focus-dependent colours change at once.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace autodeploy.Controls.GridView
{
    /// <summary>
    /// A full-row-select grid that paints its rows in its own colours: "Active" while the grid has the
    /// focus, "Inactive" otherwise, "Disabled" while the grid is disabled.
    /// </summary>
    public class GridViewEx : DataGridView
    {
        public Color RowBackgroundColorActive { get; set; } = SystemColors.Window;
        public Color RowBackgroundColorDisabled { get; set; } = SystemColors.Control;
        public Color RowBackgroundColorInactive { get; set; } = SystemColors.Window;
        public Color RowSelectedBorderColorActive { get; set; } = SystemColors.Highlight;
        public Color RowSelectedBorderColorInactive { get; set; } = SystemColors.ControlDark;
        public Color SelectedCellBorderColor { get; set; } = SystemColors.Highlight;
        public Color SelectedRowBackgroundColorActive { get; set; } = SystemColors.Highlight;
        public Color SelectedRowBackgroundColorInactive { get; set; } = SystemColors.Control;
        /// <summary>
        /// Used only for unselected cells of the sorted column while the grid is enabled; the
        /// selection colours take precedence.
        /// </summary>
        public Color SortColumnBackgroundColor { get; set; } = SystemColors.Window;

        public bool AllowColumnReorder
        {
            get { return AllowUserToOrderColumns; }
            set { AllowUserToOrderColumns = value; }
        }

        public GridViewEx()
        {
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            DoubleBuffered = true;
        }

        /// <summary>
        /// A row is made at least as high as its text needs; a shorter row would show no text at all.
        /// </summary>
        protected override void OnRowsAdded(DataGridViewRowsAddedEventArgs e)
        {
            base.OnRowsAdded(e);
            // Only the newly added rows are touched; a row already taller than its preferred
            // height keeps its height.
            for (int i = e.RowIndex; i < e.RowIndex + e.RowCount; i++)
            {
                DataGridViewRow row = Rows[i];
                row.Height = Math.Max(row.Height, row.GetPreferredHeight(i, DataGridViewAutoSizeRowMode.AllCells, true));
            }
        }

        /// <summary>
        /// Without MultiSelect, selecting a row (also from code) leaves it the only selected row.
        /// </summary>
        protected override void SetSelectedRowCore(int rowIndex, bool selected)
        {
            // Clears the other selected rows first, then applies the requested state. A deselect,
            // or any call on a MultiSelect grid, goes straight to the base.
            if (selected && !MultiSelect)
                foreach (DataGridViewRow row in SelectedRows)
                    if (row.Index != rowIndex)
                        base.SetSelectedRowCore(row.Index, false);
            base.SetSelectedRowCore(rowIndex, selected);
        }

        protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
            base.OnCellPainting(e);
            // Header cells (index -1) and cells already painted by an event handler keep the
            // default painting.
            if (e.Handled || e.RowIndex < 0 || e.ColumnIndex < 0)
                return;
            bool selected = (e.State & DataGridViewElementStates.Selected) != 0, active = ContainsFocus;
            // Precedence runs disabled, then selected, then sorted column, then focus. For
            // example, a selected cell in the sorted column of a focused grid gets
            // SelectedRowBackgroundColorActive.
            Color back = !Enabled ? RowBackgroundColorDisabled
                : selected ? (active ? SelectedRowBackgroundColorActive : SelectedRowBackgroundColorInactive)
                : SortedColumn != null && SortedColumn.Index == e.ColumnIndex ? SortColumnBackgroundColor
                : active ? RowBackgroundColorActive : RowBackgroundColorInactive;
            e.CellStyle.BackColor = back;
            // Setting the selection colour too keeps the base paint from replacing the chosen
            // colour in selected cells.
            e.CellStyle.SelectionBackColor = back;
            // The standard focus rectangle is left out. The current cell gets the
            // SelectedCellBorderColor box below instead, and only while the grid has focus.
            e.Paint(e.ClipBounds, DataGridViewPaintParts.All & ~DataGridViewPaintParts.Focus);
            if (active && CurrentCell != null && CurrentCell.RowIndex == e.RowIndex && CurrentCell.ColumnIndex == e.ColumnIndex)
                using (Pen pen = new Pen(SelectedCellBorderColor))
                    e.Graphics.DrawRectangle(pen, e.CellBounds.X, e.CellBounds.Y, e.CellBounds.Width - 1, e.CellBounds.Height - 1);
            // Stops the grid from painting this cell again over these colours.
            e.Handled = true;
        }

        protected override void OnRowPostPaint(DataGridViewRowPostPaintEventArgs e)
        {
            base.OnRowPostPaint(e);
            if (!Enabled || (e.State & DataGridViewElementStates.Selected) == 0)
                return;
            // The outline ends at the right edge of the visible columns plus the row headers, less
            // the horizontal scroll, so it does not run across the empty area of a wide grid.
            int width = Math.Min(e.RowBounds.Width, Columns.GetColumnsWidth(DataGridViewElementStates.Visible) + (RowHeadersVisible ? RowHeadersWidth : 0) - HorizontalScrollingOffset);
            using (Pen pen = new Pen(ContainsFocus ? RowSelectedBorderColorActive : RowSelectedBorderColorInactive))
                e.Graphics.DrawRectangle(pen, e.RowBounds.X, e.RowBounds.Y, width - 1, e.RowBounds.Height - 1);
        }

        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            // Repaints everything, because every colour choice depends on ContainsFocus.
            Invalidate();
        }

        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            Invalidate();
        }
    }
}
