/*
 * Wizard page that edits the IP range of one host port group in a profile path: a starting address
 * and a subnet mask, stored as the "address" and "subnetmask" entries of the path's parameter
 * dictionary. OnActivate fills the controls from those entries and decides whether the default
 * checkbox starts checked. ValidateData either removes both entries when the default is chosen, or
 * checks both edits and writes them back. While editing, a change in either edit recomputes the
 * last address of the range from the starting address, the inherited quantity and the mask.
 */
using System;
using System.Collections.Generic;

using System.Drawing;
using System.Windows.Forms;
using EvteTo.net.RBDAutomation.Types;

using VpxClientCommon.WizardFramework;

namespace autodeploy.Wizard.AddProfileTemplate
{
   public class TocIpParameter : TocParameter, Parameters
   {
      /// <summary>
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.IContainer components = null;
      private IPAddressEdit _ipStartingAddress;
      private System.Windows.Forms.Label label2;
      private System.Windows.Forms.Label label3;
      /// <summary>
      /// Shows the computed last address of the range; it is refreshed on activation and on every
      /// address or mask change.
      /// </summary>
      private System.Windows.Forms.Label _lblLastIpAddress;
      private IPAddressEdit _ipMask;
      private System.Windows.Forms.Label label4;
      private System.Windows.Forms.Label _lblName;
      private System.Windows.Forms.Label label1;
      private System.Windows.Forms.Label _lblMandatory;
      private System.Windows.Forms.GroupBox _grpIP;
      /// <summary>
      /// When checked, the group box holding both edits is disabled and ValidateData drops both
      /// stored entries.
      /// </summary>
      private System.Windows.Forms.CheckBox _chkDefault;


      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         if (disposing)
         {
            if (components != null)
               components.Dispose();
         }
         base.Dispose(disposing);
      }

      #region CODE_FROM_VISUAL_STUDIO
      /// <summary>
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
          System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TocIpParameter));
          this._ipStartingAddress = new IPAddressEdit();
          this.label2 = new System.Windows.Forms.Label();
          this.label3 = new System.Windows.Forms.Label();
          this._lblLastIpAddress = new System.Windows.Forms.Label();
          this._ipMask = new IPAddressEdit();
          this.label4 = new System.Windows.Forms.Label();
          this._lblName = new System.Windows.Forms.Label();
          this.label1 = new System.Windows.Forms.Label();
          this._lblMandatory = new System.Windows.Forms.Label();
          this._grpIP = new System.Windows.Forms.GroupBox();
          this._chkDefault = new System.Windows.Forms.CheckBox();
          this._grpIP.SuspendLayout();
          this.SuspendLayout();
          // 
          // _ipStartingAddress
          // 
          this._ipStartingAddress.BackColor = System.Drawing.Color.White;
          this._ipStartingAddress.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
          this._ipStartingAddress.ErrorColor = System.Drawing.Color.Red;
          this._ipStartingAddress.ipAddress = ((System.Net.IPAddress)(resources.GetObject("_ipStartingAddress.ipAddress")));
          this._ipStartingAddress.Location = new System.Drawing.Point(127, 22);
          this._ipStartingAddress.Name = "_ipStartingAddress";
          this._ipStartingAddress.Size = new System.Drawing.Size(149, 24);
          this._ipStartingAddress.TabIndex = 5;
          this._ipStartingAddress.IpChanged += new System.EventHandler(this._ipStartingAddress_IpChanged);
          // 
          // label2
          // 
          this.label2.AutoSize = true;
          this.label2.Location = new System.Drawing.Point(6, 28);
          this.label2.Name = "label2";
          this.label2.Size = new System.Drawing.Size(101, 13);
          this.label2.TabIndex = 6;
          this.label2.Text = "Starting IpAddress:";
          // 
          // label3
          // 
          this.label3.AutoSize = true;
          this.label3.Location = new System.Drawing.Point(291, 28);
          this.label3.Name = "label3";
          this.label3.Size = new System.Drawing.Size(83, 13);
          this.label3.TabIndex = 7;
          this.label3.Text = "Last IpAddress:";
          // 
          // _lblLastIpAddress
          // 
          this._lblLastIpAddress.AutoSize = true;
          this._lblLastIpAddress.Location = new System.Drawing.Point(380, 28);
          this._lblLastIpAddress.Name = "_lblLastIpAddress";
          this._lblLastIpAddress.Size = new System.Drawing.Size(27, 13);
          this._lblLastIpAddress.TabIndex = 8;
          this._lblLastIpAddress.Text = ".....";
          // 
          // _ipMask
          // 
          this._ipMask.BackColor = System.Drawing.Color.White;
          this._ipMask.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
          this._ipMask.ErrorColor = System.Drawing.Color.Red;
          this._ipMask.ipAddress = ((System.Net.IPAddress)(resources.GetObject("_ipMask.ipAddress")));
          this._ipMask.Location = new System.Drawing.Point(127, 77);
          this._ipMask.Mask = true;
          this._ipMask.Name = "_ipMask";
          this._ipMask.Size = new System.Drawing.Size(149, 24);
          this._ipMask.TabIndex = 9;
          this._ipMask.IpChanged += new System.EventHandler(this._ipStartingAddress_IpChanged);
          // 
          // label4
          // 
          this.label4.AutoSize = true;
          this.label4.Location = new System.Drawing.Point(6, 88);
          this.label4.Name = "label4";
          this.label4.Size = new System.Drawing.Size(38, 13);
          this.label4.TabIndex = 10;
          this.label4.Text = "Mask :";
          // 
          // _lblName
          // 
          this._lblName.AutoSize = true;
          this._lblName.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
          this._lblName.Location = new System.Drawing.Point(144, 52);
          this._lblName.Name = "_lblName";
          this._lblName.Size = new System.Drawing.Size(23, 14);
          this._lblName.TabIndex = 15;
          this._lblName.Text = "....";
          // 
          // label1
          // 
          this.label1.AutoSize = true;
          this.label1.Location = new System.Drawing.Point(23, 53);
          this.label1.Name = "label1";
          this.label1.Size = new System.Drawing.Size(91, 13);
          this.label1.TabIndex = 14;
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
          this._lblMandatory.TabIndex = 16;
          this._lblMandatory.Text = "(*Mandatory)";
          // 
          // _grpIP
          // 
          this._grpIP.Controls.Add(this.label2);
          this._grpIP.Controls.Add(this._ipStartingAddress);
          this._grpIP.Controls.Add(this.label3);
          this._grpIP.Controls.Add(this._lblLastIpAddress);
          this._grpIP.Controls.Add(this._ipMask);
          this._grpIP.Controls.Add(this.label4);
          this._grpIP.Location = new System.Drawing.Point(26, 130);
          this._grpIP.Name = "_grpIP";
          this._grpIP.Size = new System.Drawing.Size(499, 123);
          this._grpIP.TabIndex = 17;
          this._grpIP.TabStop = false;
          // 
          // _chkDefault
          // 
          this._chkDefault.AutoSize = true;
          this._chkDefault.Location = new System.Drawing.Point(26, 107);
          this._chkDefault.Name = "_chkDefault";
          this._chkDefault.Size = new System.Drawing.Size(110, 17);
          this._chkDefault.TabIndex = 18;
          this._chkDefault.Text = "Use default value";
          this._chkDefault.UseVisualStyleBackColor = true;
          this._chkDefault.CheckedChanged += new System.EventHandler(this._chkDefault_CheckedChanged);
          // 
          // TocIpParameter
          // 
          this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
          this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
          this.Controls.Add(this._chkDefault);
          this.Controls.Add(this._grpIP);
          this.Controls.Add(this._lblMandatory);
          this.Controls.Add(this._lblName);
          this.Controls.Add(this.label1);
          this.Name = "TocIpParameter";
          this._grpIP.ResumeLayout(false);
          this._grpIP.PerformLayout();
          this.ResumeLayout(false);
          this.PerformLayout();

      }
      #endregion

      public TocIpParameter()
      {
         InitializeComponent();
      }

      /// <summary>
      /// Replaces the TOC entry and subtitle that the base constructor derived from the policy id
      /// and path with ones naming the host port group, and reuses that entry as the page title.
      /// </summary>
      public TocIpParameter(TocWizard myBoss, ProfilePath _profilePath)
         : base(myBoss, _profilePath)
      {
         InitializeComponent();

         this.mSubtitle = "Set Ip Address to HostPortGroup " + profilePath.getHostPortGroup();
         this.mTocEntry = profilePath.getHostPortGroup() + " (Ip)";

         this.mTitle = this.mTocEntry;
      }

      public override void OnActivate()
      {
         try
         {
            
            this._lblName.Text = profilePath.getHostPortGroup();
            // Expects "subnetmask" and "address" entries of these value types. A missing entry (the
            // default was chosen before) or a wrong type is shown as an empty value.
            ProfileParameter parameter;
            ProfileParameterValueIpMask pam = (profilePath.parameters.TryGetValue("subnetmask", out parameter) ? parameter.value as ProfileParameterValueIpMask : null) ?? new ProfileParameterValueIpMask(String.Empty);
            if (pam.mask != String.Empty)
               this._ipMask.AddressString = pam.mask;

            ProfileParameterValueIpRange par = (profilePath.parameters.TryGetValue("address", out parameter) ? parameter.value as ProfileParameterValueIpRange : null) ?? new ProfileParameterValueIpRange();
            if (par.startingAddress != String.Empty)
            {
               this._ipStartingAddress.AddressString = par.startingAddress;
               // Uses the quantity value current at activation, so it has to be set before the
               // page is shown for the range to reflect it.
               this._lblLastIpAddress.Text = this._ipStartingAddress.getIpMaxRange(this.quantity, this._ipMask.ipAddress);
            }

            // A mandatory path cannot fall back to the default, so the checkbox is locked
            // unchecked and the edits stay enabled.
            if (profilePath.mandatory)
            {
               this._chkDefault.Enabled = false;
               this._chkDefault.Checked = false;
               this._grpIP.Enabled = true;

               this._lblMandatory.Visible = true;
            }
            else
            {
               this._chkDefault.Enabled = true;
               this._lblMandatory.Visible = false;

               // For an optional path the default is preselected when either value is missing; for
               // example, a stored address with no mask still starts with the edits disabled.
               if (par.startingAddress == String.Empty || pam.mask == String.Empty)
               {
                  this._chkDefault.Checked = true;
                  this._grpIP.Enabled = false;
               }
               else
               {
                  this._chkDefault.Checked = false;
                  this._grpIP.Enabled = true;
               }
            }
         }
         catch (Exception e)
         {
            // Any failure while loading is logged, and the controls keep whatever state they had
            // reached.
            Globals.LogException(e);
         }
      }

      public override PageValidationResult ValidateData()
      {
         // Choosing the default removes both entries before any check, so nothing typed into the
         // disabled edits is kept.
         if ( !profilePath.mandatory && this._chkDefault.Checked)
         {
            profilePath.parameters.Remove("address");
            profilePath.parameters.Remove("subnetmask");
            return PageValidationResult.OK;
         }

         // The address is checked before the mask, so at most one warning appears per attempt, and
         // TryAgain keeps the user on the page.
         if (!this._ipStartingAddress.ipAddressValidate() || !this._ipStartingAddress.noZero())
         {
            VpxClientCommon.Util.Dialogs.ShowWarning("Network Ip address is missing or wrong", "Invalid Input", MessageBoxButtons.OK, MessageBoxDefaultButton.Button1);
            return PageValidationResult.TryAgain;
         }
         if (!this._ipMask.ipAddressValidate() || !this._ipMask.noZero() )
         {
            VpxClientCommon.Util.Dialogs.ShowWarning("Network Mask is missing or wrong", "Invalid Input", MessageBoxButtons.OK, MessageBoxDefaultButton.Button1);
            return PageValidationResult.TryAgain;
         }
         else
         {
            // Values are written only after both the address and the mask pass, again as entries when
            // the default had removed them.
            profilePath.parameters["address"] = new ProfileParameter("address", new ProfileParameterValueIpRange(this._ipStartingAddress.AddressString));
            profilePath.parameters["subnetmask"] = new ProfileParameter("subnetmask", new ProfileParameterValueIpMask(this._ipMask.AddressString));
         }
         return PageValidationResult.OK;
      }

      private void _ipStartingAddress_IpChanged(object sender, EventArgs e)
      {
          // Both edits' IpChanged events are bound to this handler, so a mask change also
          // refreshes the last address.
          this._lblLastIpAddress.Text = this._ipStartingAddress.getIpMaxRange(this.quantity, this._ipMask.ipAddress);
          // When the mask fails noZero, it is filled with 255.255.255.0.
          if ( !this._ipMask.noZero() ) this._ipMask.AddressString = "255.255.255.0";
      }

      private void _chkDefault_CheckedChanged(object sender, EventArgs e)
      {
          // Only the group box is toggled here; the stored parameters change only in ValidateData.
          this._grpIP.Enabled = !this._chkDefault.Checked;
      }
   }
}
