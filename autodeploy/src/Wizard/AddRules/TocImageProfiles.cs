/*
 * Provides a wizard page that lists the image profiles returned by Globals.imageBuilder and lets
 * the user pick one for a deploy rule. OnActivate fills the grid once and, when editing an
 * existing rule, selects the row whose profile ID matches a RemoteImageProfile in the rule's item
 * list. Row 0 is a "<No Image>" entry with no tag. Each other row keeps its ImageProfile in the
 * Tag of the hidden Guid column, which the imageProfile property reads back from the selected row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VpxClientCommon.Util;

namespace autodeploy.Wizard.AddRules
{
    public partial class TocImageProfiles : VpxClientCommon.WizardFramework.TocWzPage
    {
        private EvteTo.net.RBDAutomation.Types.DeployRule deployRule = null;
        /// <summary>
        /// Set after the first activation so that revisiting the page keeps the user's selection
        /// instead of rebuilding the grid.
        /// </summary>
        private bool initDone = false;

        public EvteTo.net.ImageBuilder.Types.SoftwarePackage[] softwarePackage;
        public TocImageProfiles()
        {
            InitializeComponent();
        }

        public TocImageProfiles(VpxClientCommon.WizardFramework.TocWizard myBoss)
            : this()
        {
            mTocEntry = "Image Profile";
            mSubtitle = "Choose Image Profile";
            mTitle = "Image Profile";
            mWizard = myBoss;
        }

        /// <summary>
        /// Passing an existing rule makes OnActivate preselect its image profile.
        /// </summary>
        public TocImageProfiles(VpxClientCommon.WizardFramework.TocWizard myBoss, EvteTo.net.RBDAutomation.Types.DeployRule _deployRule)
            : this(myBoss)
        {
            deployRule = _deployRule;
        }

        public override void OnActivate()
        {
            if (initDone)
            {
                return;
            }
            FillGrid();

            if (deployRule != null)
            {
                foreach (Object o in deployRule.ItemList)
                {
                    // Compares exact types, so an item of a subclass of RemoteImageProfile is not
                    // matched.
                    if (o.GetType() == typeof(EvteTo.net.RBDAutomation.Types.RemoteImageProfile))
                    {
                        for (int row = 0; row < _gridImageProfiles.Rows.Count; row++)
                        {
                            // Rows without a Tag, such as the "<No Image>" row, are skipped before
                            // the cast.
                            if (_gridImageProfiles.Rows[row].Cells["_colGuid"].Tag != null && ((EvteTo.net.RBDAutomation.Types.RemoteImageProfile)o).ProfileId == ((EvteTo.net.ImageBuilder.Types.ImageProfile)_gridImageProfiles.Rows[row].Cells["_colGuid"].Tag).ProfileId)
                            {
                                _gridImageProfiles.Rows[row].Selected = true;
                                break;
                            }
                        }
                    }
                }
            }

            initDone = true;
        }

        public override VpxClientCommon.WizardFramework.PageValidationResult ValidateData()
        {
            // Always allows. Selecting no row or "<No Image>" yields a null imageProfile.
            return VpxClientCommon.WizardFramework.PageValidationResult.Allow;
        }

        private void FillGrid()
        {
            try
            {
                List<EvteTo.net.ImageBuilder.Types.ImageProfile> imageProfiles = Globals.imageBuilder.GetProfiles();
                // Clears the grid first, so row 0 added next is always the "<No Image>" entry.
                _gridImageProfiles.Rows.Clear();

                //
                // add a <No Image> row
                //
                _gridImageProfiles.Rows.Add();
                _gridImageProfiles.Rows[0].Cells["_colName"].Value = "          <No Image>";

                foreach (EvteTo.net.ImageBuilder.Types.ImageProfile imageProfile in imageProfiles)
                {
                    int newRow = _gridImageProfiles.Rows.Add();
                    _gridImageProfiles.Rows[newRow].Cells["_colName"].Value = imageProfile.Name;
                    _gridImageProfiles.Rows[newRow].Cells["_colVendor"].Value = imageProfile.Vendor;
                    _gridImageProfiles.Rows[newRow].Cells["_colAcceptanceLevel"].Value = imageProfile.AcceptanceLevel.ToString();

                    // Only read-only profiles get the "selected" image, and other rows leave the
                    // cell empty.
                    if (imageProfile.ReadOnly)
                    {
                        ((autodeploy.Controls.GridView.GridViewExImageCell)_gridImageProfiles.Rows[newRow].Cells["_colReadOnly"]).Image = autodeploy.Properties.Resources.selected;
                    }

                    _gridImageProfiles.Rows[newRow].Cells["_colLastModified"].Value = imageProfile.ModifiedTime.ToString();
                    _gridImageProfiles.Rows[newRow].Cells["_colDescription"].Value = imageProfile.Description;
                    // The Guid column is hidden. Its Tag carries the whole profile, which is used
                    // for preselection and for the imageProfile property.
                    _gridImageProfiles.Rows[newRow].Cells["_colGuid"].Value = imageProfile.ProfileId;
                    _gridImageProfiles.Rows[newRow].Cells["_colGuid"].Tag = imageProfile;
                }

            }
            catch (Exception exc)
            {
                // Failures are logged and shown to the user, and the grid keeps any rows added
                // before the error.
                Globals.LogException(exc);
                Dialogs.ShowException(exc);
            }
        }

        /// <summary>
        /// With this handler attached, DataGridView does not show its default data-error dialog.
        /// </summary>
        private void _gridImageProfiles_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {

        }

        public EvteTo.net.ImageBuilder.Types.ImageProfile imageProfile
        {
            get
            {
                // Returns the Tag of the first selected row. This is null both when no row is
                // selected and when "<No Image>" is selected.
                if (_gridImageProfiles.SelectedRows.Count > 0)
                {
                    return (EvteTo.net.ImageBuilder.Types.ImageProfile)_gridImageProfiles.SelectedRows[0].Cells["_colGuid"].Tag;
                }
                return null;
            }

        }
    }
}
