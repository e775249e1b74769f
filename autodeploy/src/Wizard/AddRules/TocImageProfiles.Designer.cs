namespace autodeploy.Wizard.AddRules
{
    partial class TocImageProfiles
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this._gridImageProfiles = new autodeploy.Controls.GridView.GridViewEx();
            this._colName = new autodeploy.Controls.GridView.GridViewExImageColumn();
            this._colVendor = new EvteTo.CustomControls.GridViewEx.Columns.GridViewExTextImageColumn();
            this._colDescription = new EvteTo.CustomControls.GridViewEx.Columns.GridViewExTextImageColumn();
            this._colLastModified = new EvteTo.CustomControls.GridViewEx.Columns.GridViewExTextImageColumn();
            this._colAcceptanceLevel = new autodeploy.Controls.GridView.GridViewExImageColumn();
            this._colReadOnly = new autodeploy.Controls.GridView.GridViewExImageColumn();
            this._colGuid = new EvteTo.CustomControls.GridViewEx.Columns.GridViewExTextImageColumn();
            ((System.ComponentModel.ISupportInitialize)(this._gridImageProfiles)).BeginInit();
            this.SuspendLayout();
            // 
            // _gridImageProfiles
            // 
            this._gridImageProfiles.AllowColumnReorder = false;
            this._gridImageProfiles.AllowUserToAddRows = false;
            this._gridImageProfiles.AllowUserToDeleteRows = false;
            this._gridImageProfiles.AllowUserToResizeRows = false;
            this._gridImageProfiles.BackgroundColor = System.Drawing.Color.White;
            this._gridImageProfiles.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._gridImageProfiles.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.Transparent;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Tahoma", 8.25F);
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this._gridImageProfiles.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this._gridImageProfiles.ColumnHeadersHeight = 18;
            this._gridImageProfiles.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this._colName,
            this._colVendor,
            this._colDescription,
            this._colLastModified,
            this._colAcceptanceLevel,
            this._colReadOnly,
            this._colGuid});
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Tahoma", 8.25F);
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this._gridImageProfiles.DefaultCellStyle = dataGridViewCellStyle2;
            this._gridImageProfiles.Dock = System.Windows.Forms.DockStyle.Fill;
            this._gridImageProfiles.GridColor = System.Drawing.SystemColors.Window;
            this._gridImageProfiles.Location = new System.Drawing.Point(0, 0);
            this._gridImageProfiles.MultiSelect = false;
            this._gridImageProfiles.Name = "_gridImageProfiles";
            this._gridImageProfiles.ReadOnly = true;
            this._gridImageProfiles.RowBackgroundColorActive = System.Drawing.SystemColors.Window;
            this._gridImageProfiles.RowBackgroundColorDisabled = System.Drawing.SystemColors.Window;
            this._gridImageProfiles.RowBackgroundColorInactive = System.Drawing.SystemColors.Window;
            this._gridImageProfiles.RowHeadersVisible = false;
            this._gridImageProfiles.RowSelectedBorderColorActive = System.Drawing.Color.FromArgb(70, 130, 180);
            this._gridImageProfiles.RowSelectedBorderColorInactive = System.Drawing.Color.FromArgb(76, 134, 183);
            this._gridImageProfiles.RowTemplate.Height = 16;
            this._gridImageProfiles.SelectedCellBorderColor = System.Drawing.Color.FromArgb(0, 0, 255);
            this._gridImageProfiles.SelectedRowBackgroundColorActive = System.Drawing.Color.FromArgb(176, 196, 222);
            this._gridImageProfiles.SelectedRowBackgroundColorInactive = System.Drawing.Color.FromArgb(235, 240, 247);
            this._gridImageProfiles.Size = new System.Drawing.Size(573, 323);
            this._gridImageProfiles.SortColumnBackgroundColor = System.Drawing.Color.FromArgb(245, 245, 245);
            this._gridImageProfiles.TabIndex = 29;
            this._gridImageProfiles.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this._gridImageProfiles_DataError);
            // 
            // _colName
            // 
            this._colName.CellImagePosition = default(EvteTo.CustomControls.GridViewEx.Painters.PaintPosition);
            this._colName.HeaderText = "Name";
            this._colName.Image = null;
            this._colName.Name = "_colName";
            this._colName.ReadOnly = true;
            this._colName.Width = 180;
            // 
            // _colVendor
            // 
            this._colVendor.HeaderText = "Vendor";
            this._colVendor.ImagePosition = default(EvteTo.CustomControls.GridViewEx.Painters.PaintPosition);
            this._colVendor.Name = "_colVendor";
            this._colVendor.ReadOnly = true;
            this._colVendor.TextPosition = default(EvteTo.CustomControls.GridViewEx.Painters.PaintPosition);
            // 
            // _colDescription
            // 
            this._colDescription.HeaderText = "Description";
            this._colDescription.ImagePosition = default(EvteTo.CustomControls.GridViewEx.Painters.PaintPosition);
            this._colDescription.Name = "_colDescription";
            this._colDescription.ReadOnly = true;
            this._colDescription.TextPosition = default(EvteTo.CustomControls.GridViewEx.Painters.PaintPosition);
            this._colDescription.Width = 250;
            // 
            // _colLastModified
            // 
            this._colLastModified.HeaderText = "Last Modified";
            this._colLastModified.ImagePosition = default(EvteTo.CustomControls.GridViewEx.Painters.PaintPosition);
            this._colLastModified.Name = "_colLastModified";
            this._colLastModified.ReadOnly = true;
            this._colLastModified.TextPosition = default(EvteTo.CustomControls.GridViewEx.Painters.PaintPosition);
            this._colLastModified.Width = 160;
            // 
            // _colAcceptanceLevel
            // 
            this._colAcceptanceLevel.CellImagePosition = default(EvteTo.CustomControls.GridViewEx.Painters.PaintPosition);
            this._colAcceptanceLevel.HeaderText = "Acceptance Level";
            this._colAcceptanceLevel.Image = null;
            this._colAcceptanceLevel.Name = "_colAcceptanceLevel";
            this._colAcceptanceLevel.ReadOnly = true;
            this._colAcceptanceLevel.Width = 120;
            // 
            // _colReadOnly
            // 
            this._colReadOnly.CellImagePosition = default(EvteTo.CustomControls.GridViewEx.Painters.PaintPosition);
            this._colReadOnly.HeaderText = "Read Only";
            this._colReadOnly.Image = null;
            this._colReadOnly.Name = "_colReadOnly";
            this._colReadOnly.ReadOnly = true;
            this._colReadOnly.Width = 70;
            // 
            // _colGuid
            // 
            this._colGuid.HeaderText = "Guid";
            this._colGuid.ImagePosition = default(EvteTo.CustomControls.GridViewEx.Painters.PaintPosition);
            this._colGuid.Name = "_colGuid";
            this._colGuid.ReadOnly = true;
            this._colGuid.TextPosition = default(EvteTo.CustomControls.GridViewEx.Painters.PaintPosition);
            this._colGuid.Visible = false;
            // 
            // TocImageProfiles
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._gridImageProfiles);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.Name = "TocImageProfiles";
            this.Size = new System.Drawing.Size(573, 323);
            ((System.ComponentModel.ISupportInitialize)(this._gridImageProfiles)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private autodeploy.Controls.GridView.GridViewEx _gridImageProfiles;
        private autodeploy.Controls.GridView.GridViewExImageColumn _colName;
        private EvteTo.CustomControls.GridViewEx.Columns.GridViewExTextImageColumn _colVendor;
        private EvteTo.CustomControls.GridViewEx.Columns.GridViewExTextImageColumn _colDescription;
        private EvteTo.CustomControls.GridViewEx.Columns.GridViewExTextImageColumn _colLastModified;
        private autodeploy.Controls.GridView.GridViewExImageColumn _colAcceptanceLevel;
        private autodeploy.Controls.GridView.GridViewExImageColumn _colReadOnly;
        private EvteTo.CustomControls.GridViewEx.Columns.GridViewExTextImageColumn _colGuid;
    }
}
