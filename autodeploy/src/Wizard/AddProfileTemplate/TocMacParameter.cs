/*
 * Provides a wizard page that edits the starting MAC address of a host port group's "mac" profile
 * parameter. OnActivate loads any stored range into the MAC control and sets the default checkbox
 * according to whether the path is mandatory. ValidateData either removes the parameter, when the
 * default is chosen on an optional path, or stores the typed start address. The last-address label
 * is recomputed from the start address and the inherited quantity whenever the MAC changes, on
 * activation with a stored value, and on validation.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Vmomi;

namespace autodeploy.Wizard.AddProfileTemplate
{
   public partial class TocMacParameter: TocParameter, Parameters
   {
      public TocMacParameter()
      {
         InitializeComponent();
      }

      public TocMacParameter(VpxClientCommon.WizardFramework.TocWizard myBoss, EvteTo.net.RBDAutomation.Types.ProfilePath _profilePath)
         :base(myBoss, _profilePath)
      {
         InitializeComponent();

         // Subscribes after InitializeComponent so the handler sees a fully built control.
         _macStarting.MacChanged += new System.EventHandler(_macStarting_MacChanged);

         // The subtitle, TOC entry and title all come from the profile path's host port group
         // name.
         mSubtitle = "Set Mac Address to HostPortGroup " + profilePath.getHostPortGroup();
         mTocEntry = profilePath.getHostPortGroup() + " (MAC)";
         mTitle = mTocEntry;
      }

      void _macStarting_MacChanged(object sender, EventArgs e)
      {
         _lblLastMac.Text = _macStarting.getMacMaxRange(quantity);
      }

      public override void OnActivate()
      {
          try
          {
              _lblName.Text = profilePath.getHostPortGroup();

              // A missing entry (the default was chosen before) or a wrong type is shown as an empty address.
              EvteTo.net.RBDAutomation.Types.ProfileParameter mac;
              EvteTo.net.RBDAutomation.Types.ProfileParameterValueMacRange ppvMacRange = (profilePath.parameters.TryGetValue("mac", out mac) ? mac.value as EvteTo.net.RBDAutomation.Types.ProfileParameterValueMacRange : null) ?? new EvteTo.net.RBDAutomation.Types.ProfileParameterValueMacRange(string.Empty);
              // Leaves the control at its designer value when no start address is stored.
              if (ppvMacRange.startingMacAddress != string.Empty)
              {
                  _macStarting.Mac = ppvMacRange.startingMacAddress;
                  _lblLastMac.Text = _macStarting.getMacMaxRange(quantity);
              }

              // A mandatory path cannot fall back to the default, so the checkbox is locked off
              // and the MAC group stays editable.
              if (profilePath.mandatory)
              {
                  _chkDefault.Enabled = false;
                  _chkDefault.Checked = false;
                  _grpMac.Enabled = true;
                  _lblMandatory.Visible = true;
              }
              else
              {
                  _chkDefault.Enabled = true;
                  _lblMandatory.Visible = false;

                  // An optional path with no stored start address opens with the default checked
                  // and the MAC group disabled.
                  if (ppvMacRange.startingMacAddress == string.Empty)
                  {
                      _chkDefault.Checked = true;
                      _grpMac.Enabled = false;
                  }
                  else
                  {
                      _chkDefault.Checked = false;
                      _grpMac.Enabled = true;
                  }
              }
          }
          catch (Exception exc)
          {
              // A failure is only logged, so the page may keep whatever state was set before the
              // error.
              Globals.LogException(exc);
          }
      }

      public override VpxClientCommon.WizardFramework.PageValidationResult ValidateData()
      {
         // Refreshes the label so it matches the current start address before deciding.
         _lblLastMac.Text = _macStarting.getMacMaxRange(quantity);

         if ((profilePath.mandatory == false) && (_chkDefault.Checked))
         {
            // Choosing the default on an optional path drops the "mac" entry, and the page is
            // allowed.
            profilePath.parameters.Remove("mac");
            return VpxClientCommon.WizardFramework.PageValidationResult.Allow;
         }
         else if (_macStarting.Mac != "00:50:56:00:00:00")
         {
            // Any address other than the designer's initial value counts as user input and is
            // stored as the start of the range, again as an entry when the default had removed it.
            profilePath.parameters["mac"] = new EvteTo.net.RBDAutomation.Types.ProfileParameter("mac", new EvteTo.net.RBDAutomation.Types.ProfileParameterValueMacRange(_macStarting.Mac));
            return VpxClientCommon.WizardFramework.PageValidationResult.Allow;
         }
         else if (_macStarting.Mac == "00:50:56:00:00:00")
         {
             VpxClientCommon.Util.Dialogs.ShowWarning("You cannot use Mac 00:50:56:00:00:00", "Invalid Input", MessageBoxButtons.OK, MessageBoxDefaultButton.Button1);
             return VpxClientCommon.WizardFramework.PageValidationResult.Deny;
         }
         else
         {
             VpxClientCommon.Util.Dialogs.ShowWarning("MAC Missing", "Invalid Input", MessageBoxButtons.OK, MessageBoxDefaultButton.Button1);
             return VpxClientCommon.WizardFramework.PageValidationResult.Deny;
         }
      }

      private void _macStarting_Leave(object sender, EventArgs e)
      {  }

      private void _chkDefault_CheckedChanged(object sender, EventArgs e)
      {
         // Keeps the MAC group editable only while the default is not chosen.
         _grpMac.Enabled = !_chkDefault.Checked;
      }
   }
}
