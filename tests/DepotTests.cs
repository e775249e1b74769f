/*
 * Tests the depot tab and the add-packages wizard inside a running plug-in, then the wizard's
 * summary page on its own. The first test connects a bad URL and then a real depot, clones a
 * profile and adds a package through a scripted wizard. The second builds the summary page
 * directly from packages that an image builder returns.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using autodeploy;
using autodeploy.Wizard.AddVibs;
using EvteTo.net.ImageBuilder.Types;
using VpxClientCommon.Util;
using Xunit;

namespace Tests
{
   public class DepotTests : SilentDialogs
   {
      [Fact]
      public void DepotIsConnectedFromTheTabAndVibsAddedThroughTheWizard()
      {
         using (PluginRun run = new PluginRun())
         {
            // Cleared first so that the next Contains sees only dialogs raised by the bad connect.
            Dialogs.Shown.Clear();
            run.View.ConnectDepot("not a url");
            Assert.Contains(Dialogs.Shown, m => m.StartsWith("Error: "));
            run.View.ConnectDepot(Support.DepotUrl());
            // Subset rather than Equal, so the depot may list more profiles than these three.
            Assert.Subset(new System.Collections.Generic.HashSet<string>(run.View.lvProfiles.Items.Cast<ListViewItem>().Select(i => i.Text)),
               new System.Collections.Generic.HashSet<string> { "no-tools", "standard", "storage" });

            // The clone gets a GUID-based name, so the lookup by name on 403 can only find this
            // clone.
            ImageProfile profile = Globals.imageBuilder.CloneProfile(Globals.imageBuilder.GetProfiles(new[] { "no-tools" }, null, null, null)[0],
               AcceptanceLevels.accepted, "no-tools-" + Guid.NewGuid().ToString("N"), null, null, null, false);
            // ShowDialog is swapped for a callback that drives the wizard. The package list must
            // not offer network-driver, guest-tools gets ticked, and both Next and Finish must
            // succeed.
            run.View.ShowDialog = Support.Drive<FormAddVibs>(w =>
            {
               ListView packages = Support.Find<ListView>(w.CurrentPage);
               Assert.DoesNotContain(packages.Items.Cast<ListViewItem>(), i => i.Text == "network-driver");
               packages.Items.Cast<ListViewItem>().Single(i => i.Text == "guest-tools").Checked = true;
               Assert.True(w.Next());
               Assert.True(w.Finish());
            });
            run.View.AddVibs(profile);
            Assert.Contains(Globals.imageBuilder.GetProfiles(new[] { profile.Name }, null, null, null)[0].VibList, p => p.Name == "guest-tools");
            // The profile list must show the clone with "4" in its fifth column (index 4).
            Assert.Contains(run.View.lvProfiles.Items.Cast<ListViewItem>(), i => i.Text == profile.Name && i.SubItems[4].Text == "4");
         }
      }

      [Fact]
      public void SummaryListsEveryChosenPackage()
      {
         SoftwarePackage[] chosen = Support.Builder(Support.LoadServer()).GetPackages(new[] { "guest-tools", "scsi-driver" }, null, null, false, null, null).ToArray();
         TocAddVibsSummary summary = new TocAddVibsSummary(new autodeploy.Wizard.AddRules.FormAddRules()) { softwarePackage = chosen };
         summary.OnActivate();
         // Two names were asked for, so two packages are expected; each one must then appear in
         // the text.
         Assert.Equal(2, chosen.Length);
         string shown = Support.Find<RichTextBox>(summary).Text;
         // Each entry is the name padded to 30 characters, then a tab and the description. For
         // example, "guest-tools" (11 characters) is followed by 19 spaces.
         foreach (SoftwarePackage package in chosen)
            Assert.Contains(package.Name.PadRight(30) + "\t" + package.Description, shown);
      }
   }
}
