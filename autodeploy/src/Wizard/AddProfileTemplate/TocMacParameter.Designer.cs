namespace autodeploy.Wizard.AddProfileTemplate
{
   partial class TocMacParameter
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
         this._macStarting = new matb();
         this._lblLastMac = new System.Windows.Forms.Label();
         this.label3 = new System.Windows.Forms.Label();
         this.label2 = new System.Windows.Forms.Label();
         this._lblName = new System.Windows.Forms.Label();
         this.label1 = new System.Windows.Forms.Label();
         this._lblMandatory = new System.Windows.Forms.Label();
         this._chkDefault = new System.Windows.Forms.CheckBox();
         this._grpMac = new System.Windows.Forms.GroupBox();
         this._grpMac.SuspendLayout();
         this.SuspendLayout();
         // 
         // _macStarting
         // 
         this._macStarting.BackColor = System.Drawing.SystemColors.Window;
         this._macStarting.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
         this._macStarting.Location = new System.Drawing.Point(136, 29);
         this._macStarting.Mac = "00:50:56:00:00:00";
         this._macStarting.Name = "_macStarting";
         this._macStarting.Size = new System.Drawing.Size(171, 24);
         this._macStarting.TabIndex = 6;
         this._macStarting.VirtualMac = false;
         this._macStarting.Leave += new System.EventHandler(this._macStarting_Leave);
         // 
         // _lblLastMac
         // 
         this._lblLastMac.AutoSize = true;
         this._lblLastMac.Location = new System.Drawing.Point(136, 76);
         this._lblLastMac.Name = "_lblLastMac";
         this._lblLastMac.Size = new System.Drawing.Size(27, 13);
         this._lblLastMac.TabIndex = 10;
         this._lblLastMac.Text = ".....";
         // 
         // label3
         // 
         this.label3.AutoSize = true;
         this.label3.Location = new System.Drawing.Point(11, 76);
         this.label3.Name = "label3";
         this.label3.Size = new System.Drawing.Size(95, 13);
         this.label3.TabIndex = 9;
         this.label3.Text = "Last Mac Address:";
         // 
         // label2
         // 
         this.label2.AutoSize = true;
         this.label2.Location = new System.Drawing.Point(11, 35);
         this.label2.Name = "label2";
         this.label2.Size = new System.Drawing.Size(113, 13);
         this.label2.TabIndex = 11;
         this.label2.Text = "Starting Mac Address:";
         // 
         // _lblName
         // 
         this._lblName.AutoSize = true;
         this._lblName.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this._lblName.Location = new System.Drawing.Point(148, 53);
         this._lblName.Name = "_lblName";
         this._lblName.Size = new System.Drawing.Size(23, 14);
         this._lblName.TabIndex = 13;
         this._lblName.Text = "....";
         // 
         // label1
         // 
         this.label1.AutoSize = true;
         this.label1.Location = new System.Drawing.Point(23, 53);
         this.label1.Name = "label1";
         this.label1.Size = new System.Drawing.Size(91, 13);
         this.label1.TabIndex = 12;
         this.label1.Text = "Host Port Group :";
         // 
         // _lblMandatory
         // 
         this._lblMandatory.AutoSize = true;
         this._lblMandatory.Dock = System.Windows.Forms.DockStyle.Right;
         this._lblMandatory.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this._lblMandatory.Location = new System.Drawing.Point(500, 0);
         this._lblMandatory.Name = "_lblMandatory";
         this._lblMandatory.Size = new System.Drawing.Size(73, 13);
         this._lblMandatory.TabIndex = 17;
         this._lblMandatory.Text = "(*Mandatory)";
         // 
         // _chkDefault
         // 
         this._chkDefault.AutoSize = true;
         this._chkDefault.Location = new System.Drawing.Point(26, 107);
         this._chkDefault.Name = "_chkDefault";
         this._chkDefault.Size = new System.Drawing.Size(110, 17);
         this._chkDefault.TabIndex = 20;
         this._chkDefault.Text = "Use default value";
         this._chkDefault.UseVisualStyleBackColor = true;
         this._chkDefault.CheckedChanged += new System.EventHandler(this._chkDefault_CheckedChanged);
         // 
         // _grpMac
         // 
         this._grpMac.Controls.Add(this.label3);
         this._grpMac.Controls.Add(this._macStarting);
         this._grpMac.Controls.Add(this._lblLastMac);
         this._grpMac.Controls.Add(this.label2);
         this._grpMac.Location = new System.Drawing.Point(26, 130);
         this._grpMac.Name = "_grpMac";
         this._grpMac.Size = new System.Drawing.Size(499, 123);
         this._grpMac.TabIndex = 19;
         this._grpMac.TabStop = false;
         // 
         // TocMacParameter
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.Controls.Add(this._chkDefault);
         this.Controls.Add(this._grpMac);
         this.Controls.Add(this._lblMandatory);
         this.Controls.Add(this._lblName);
         this.Controls.Add(this.label1);
         this.Name = "TocMacParameter";
         this._grpMac.ResumeLayout(false);
         this._grpMac.PerformLayout();
         this.ResumeLayout(false);
         this.PerformLayout();
      }

      #endregion

      private matb _macStarting;
      private System.Windows.Forms.Label _lblLastMac;
      private System.Windows.Forms.Label label3;
      private System.Windows.Forms.Label label2;
      private System.Windows.Forms.Label _lblName;
      private System.Windows.Forms.Label label1;
      private System.Windows.Forms.Label _lblMandatory;
      private System.Windows.Forms.CheckBox _chkDefault;
      private System.Windows.Forms.GroupBox _grpMac;
   }
}
