/*
 * Lists "<No Host Profile>" and then the host profiles of the server taken from wizardFolder, and
 * rebuilds the list whenever that server changes. _hostProfile holds the choice across rebuilds,
 * and before the first fill it is what hostProfile returns. The no-profile item has a null Tag, so
 * selecting it reads as null.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using VpxClientCommon.WizardFramework;
using EvteTo.net.RBDAutomation.Types;

namespace autodeploy.Wizard.AddRules
{
   /// <summary>
   /// Wizard page that chooses the rule's host profile among those of the server chosen on TocAddVC.
   /// </summary>
   public class TocHostProfilesPage : TocWzPage
   {
      /// <summary>
      /// Stays false until OnActivate has filled the list once. Until then the getter returns
      /// _hostProfile.
      /// </summary>
      bool initDone = false;
      DeployRule deployRule = null;
      Vmomi.Profile.Profile _hostProfile = null;
      /// <summary>
      /// The server whose host profiles the list shows.
      /// </summary>
      VCenter listed = null;
      private ListView _lvProfiles;
      private ColumnHeader _colName;

      public TocHostProfilesPage()
      {
         InitializeComponent();
      }

      public TocHostProfilesPage(TocWizard myBoss)
         : this()
      {
         mTitle = "Host Profile";
         mSubtitle = "Choose Host Profile";
         mTocEntry = "Host Profile";
         mWizard = myBoss;
      }

      public TocHostProfilesPage(TocWizard myBoss, DeployRule _deployRule)
         : this(myBoss)
      {
         deployRule = _deployRule;
      }

      /// <summary>
      /// Set by the wizard before the page is entered; its server gives the host profiles.
      /// </summary>
      public wizardFolders wizardFolder { get; set; }

      /// <summary>
      /// Null for "no host profile".
      /// </summary>
      public Vmomi.Profile.Profile hostProfile
      {
         get
         {
            if (!initDone)
               return _hostProfile;
            // The "<No Host Profile>" item has no Tag, so selecting it, like selecting nothing,
            // gives null.
            return _lvProfiles.SelectedItems.Count > 0 ? _lvProfiles.SelectedItems[0].Tag as Vmomi.Profile.Profile : null;
         }
         set
         {
            _hostProfile = value;
            // Matching by SameObject (id, type and server) lets a profile from another fetch still
            // find its item. A null value selects only the untagged item.
            foreach (ListViewItem item in _lvProfiles.Items)
               item.Selected = item.Tag == null ? value == null : wizardFolders.SameObject(item.Tag, value);
         }
      }

      /// <summary>
      /// Fills the list once per chosen server, keeping the chosen profile.
      /// </summary>
      public override void OnActivate()
      {
         VCenter vc = wizardFolder == null ? null : wizardFolder.vCenter;
         // The list is rebuilt only for a new server, including a change to none.
         if (initDone && vc == listed)
            return;
         try
         {
            // A rebuild keeps what the user selected. The first fill takes the edited rule's
            // profile, and if the rule has several, the last one wins.
            if (initDone)
               _hostProfile = hostProfile;
            else if (deployRule != null)
               foreach (object item in deployRule.ItemList)
                  if (item is Vmomi.Profile.Profile)
                     _hostProfile = (Vmomi.Profile.Profile)item;
            initDone = true;
            listed = vc;
            _lvProfiles.Items.Clear();
            _lvProfiles.Items.Add("<No Host Profile>");
            Dictionary<String, Vmomi.Profile.Profile> profiles = vc == null ? null : vc.getHostProfiles();
            if (profiles != null)
               foreach (Vmomi.Profile.Profile profile in profiles.Values)
                  _lvProfiles.Items.Add(profile.Name).Tag = profile;
            // If the kept profile is not on this server, nothing gets selected and the getter
            // returns null.
            hostProfile = _hostProfile;
         }
         catch (Exception e)
         {
            Globals.LogException(e);
         }
      }

      public override PageValidationResult ValidateData()
      {
         // Leaving nothing selected is allowed; it means no host profile.
         return PageValidationResult.SUCCESS;
      }

      private void InitializeComponent()
      {
         this._lvProfiles = new System.Windows.Forms.ListView();
         this._colName = new System.Windows.Forms.ColumnHeader();
         this.SuspendLayout();
         this._colName.Text = "Name";
         this._colName.Width = 400;
         this._lvProfiles.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this._colName });
         this._lvProfiles.Dock = System.Windows.Forms.DockStyle.Fill;
         this._lvProfiles.FullRowSelect = true;
         this._lvProfiles.HideSelection = false;
         this._lvProfiles.MultiSelect = false;
         this._lvProfiles.Name = "_lvProfiles";
         this._lvProfiles.TabIndex = 0;
         this._lvProfiles.View = System.Windows.Forms.View.Details;
         this.Controls.Add(this._lvProfiles);
         this.Font = new System.Drawing.Font("Tahoma", 8.25F);
         this.Name = "TocHostProfilesPage";
         this.Size = new System.Drawing.Size(573, 323);
         this.ResumeLayout(false);
      }
   }
}
