/*
 * A wizard page that fills a checkable list with the packages from the image builder that the
 * profile does not already hold. Each row keeps its package in Tag, and softwarePackage reads the
 * checked rows back through those tags. The list is built on the first successful activation only.
 * Validation refuses to leave the page until at least one row is checked.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using VpxClientCommon.Util;
using VpxClientCommon.WizardFramework;

using EvteTo.net.ImageBuilder.Types;

namespace autodeploy.Wizard.AddVibs
{
   /// <summary>
   /// Page listing the packages of the connected depots that the image profile does not hold yet; the user checks the ones to add.
   /// </summary>
   public class TocSelectVibs : TocWzPage
   {
      ImageProfile profile;
      /// <summary>
      /// Set only after the whole loop has run, so a failed fill leaves it false and the next
      /// activation tries again.
      /// </summary>
      bool initDone = false;

      public TocSelectVibs()
      {
         InitializeComponent();
      }

      public TocSelectVibs(TocWizard myBoss, ImageProfile _profile)
         : this()
      {
         mTocEntry = "Software Packages";
         mTitle = "Software Packages";
         // The profile name is read here, so a null profile fails at construction time.
         mSubtitle = "Choose the packages to add to the image profile " + _profile.Name;
         mWizard = myBoss;
         profile = _profile;
      }

      /// <summary>
      /// The checked packages.
      /// </summary>
      public SoftwarePackage[] softwarePackage
      {
         get
         {
            // Builds a new array on each read, in the list's CheckedItems order, so the caller
            // gets no live view of the list.
            List<SoftwarePackage> picked = new List<SoftwarePackage>();
            foreach (ListViewItem item in _lvPackages.CheckedItems)
               picked.Add((SoftwarePackage)item.Tag);
            return picked.ToArray();
         }
      }

      /// <summary>
      /// The list is filled once, so coming back to this page keeps the checks.
      /// </summary>
      public override void OnActivate()
      {
         if (initDone)
            return;
         try
         {
            // A profile with no VibList counts as empty, so every package is offered. Contains
            // compares packages with their Equals.
            List<SoftwarePackage> inProfile = new List<SoftwarePackage>(profile.VibList ?? new SoftwarePackage[0]);
            foreach (SoftwarePackage package in Globals.imageBuilder.GetPackages())
            {
               if (inProfile.Contains(package))
                  continue;
               // The four cells follow the column order set in InitializeComponent: name, version,
               // vendor, acceptance level.
               ListViewItem item = new ListViewItem(new string[] { package.Name, package.Version, package.Vendor, package.AcceptanceLevel.ToString() });
               // The package object itself is stored, so softwarePackage returns it without any
               // lookup by name.
               item.Tag = package;
               _lvPackages.Items.Add(item);
            }
            initDone = true;
         }
         catch (Exception exc)
         {
            // The error is logged and shown, and the page stays open with whatever rows were added
            // before the failure.
            Globals.LogException(exc);
            Dialogs.ShowException(exc);
         }
      }

      public override PageValidationResult ValidateData()
      {
         if (_lvPackages.CheckedItems.Count == 0)
         {
            Dialogs.ShowWarning("Choose at least one software package", "Invalid Input", MessageBoxButtons.OK, MessageBoxDefaultButton.Button1);
            // Deny keeps the user on this page until at least one package is checked.
            return PageValidationResult.Deny;
         }
         return PageValidationResult.Allow;
      }

      #region Component Designer generated code
      private System.ComponentModel.IContainer components = null;
      private System.Windows.Forms.ListView _lvPackages;
      private System.Windows.Forms.ColumnHeader _colName;
      private System.Windows.Forms.ColumnHeader _colVersion;
      private System.Windows.Forms.ColumnHeader _colVendor;
      private System.Windows.Forms.ColumnHeader _colAcceptanceLevel;

      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      /// <summary>
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         this._lvPackages = new System.Windows.Forms.ListView();
         this._colName = new System.Windows.Forms.ColumnHeader();
         this._colVersion = new System.Windows.Forms.ColumnHeader();
         this._colVendor = new System.Windows.Forms.ColumnHeader();
         this._colAcceptanceLevel = new System.Windows.Forms.ColumnHeader();
         this.SuspendLayout();
         // 
         // _lvPackages
         // 
         this._lvPackages.CheckBoxes = true;
         this._lvPackages.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
         this._colName,
         this._colVersion,
         this._colVendor,
         this._colAcceptanceLevel});
         this._lvPackages.Dock = System.Windows.Forms.DockStyle.Fill;
         this._lvPackages.FullRowSelect = true;
         this._lvPackages.HideSelection = false;
         this._lvPackages.Location = new System.Drawing.Point(0, 0);
         this._lvPackages.Name = "_lvPackages";
         this._lvPackages.Size = new System.Drawing.Size(573, 323);
         this._lvPackages.TabIndex = 0;
         this._lvPackages.UseCompatibleStateImageBehavior = false;
         this._lvPackages.View = System.Windows.Forms.View.Details;
         // 
         // _colName
         // 
         this._colName.Text = "Name";
         this._colName.Width = 200;
         // 
         // _colVersion
         // 
         this._colVersion.Text = "Version";
         this._colVersion.Width = 140;
         // 
         // _colVendor
         // 
         this._colVendor.Text = "Vendor";
         this._colVendor.Width = 110;
         // 
         // _colAcceptanceLevel
         // 
         this._colAcceptanceLevel.Text = "Acceptance Level";
         this._colAcceptanceLevel.Width = 110;
         // 
         // TocSelectVibs
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.Controls.Add(this._lvPackages);
         this.Font = new System.Drawing.Font("Tahoma", 8.25F);
         this.Name = "TocSelectVibs";
         this.Size = new System.Drawing.Size(573, 323);
         this.ResumeLayout(false);
      }
      #endregion
   }
}
