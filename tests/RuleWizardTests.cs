/*
 * Xunit tests of the add-rule wizard. Each run's View.ShowDialog is set to a Support.Drive
 * delegate, so NewRule, CopyRule and EditRule open the wizard modally and the delegate fills its
 * pages and presses Finish. Pages holds the shared page sequence after the first page, and
 * WithDepot connects the sample depot so the image profile grid has rows. Other tests check how
 * activating, deactivating and deleting a rule show up in the list, how the pattern page
 * validates, and the fixed order in which patterns are built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using autodeploy;
using autodeploy.Wizard.AddRules;
using EvteTo.net.ImageBuilder.Rbd;
using EvteTo.net.RBDAutomation;
using EvteTo.net.RBDAutomation.Types;
using VpxClientCommon.WizardFramework;
using Xunit;

namespace Tests
{
   public class RuleWizardTests : SilentDialogs
   {
      /// <summary>
      /// Visits the tree in pre-order, each node before its children, so a folder is found at any
      /// depth.
      /// </summary>
      static IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes)
      {
         foreach (TreeNode node in nodes)
         {
            yield return node;
            foreach (TreeNode child in Nodes(node.Nodes)) yield return child;
         }
      }

      /// <summary>
      /// Walks the rule wizard from its current page: image profile row, folder, host profile, pattern, summary, Finish.
      /// </summary>
      static void Pages(FormAddRules wizard, string imageProfile, string folder, string vendor)
      {
         DataGridView grid = Support.Find<DataGridView>(wizard.CurrentPage);
         // The selection is cleared first so only the chosen image profile row counts.
         grid.ClearSelection();
         grid.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["_colName"].Value == imageProfile).Selected = true;
         Assert.True(wizard.Next());
         TreeView tree = Support.Find<TreeView>(wizard.CurrentPage);
         // First throws if no node has that text, which fails the drive with the folder name
         // visible in the tree.
         tree.SelectedNode = Nodes(tree.Nodes).First(n => n.Text == folder);
         Assert.True(wizard.Next());
         // The host profile is set on the wizard directly, taking the second profile of the only
         // vCenter.
         wizard.hostProfile = Globals.vCenter.Values.Single().getHostProfilesList()[1];
         Assert.True(wizard.Next());
         wizard.allHosts = false;
         wizard.vendor = vendor;
         Assert.True(wizard.Next());
         Assert.Equal("TocAddRuleSummary", wizard.CurrentPage.Name);
         Assert.True(wizard.Finish());
      }

      static PluginRun WithDepot()
      {
         // The caller owns the run and disposes it; connecting the depot fills the wizard's image
         // profile grid.
         PluginRun run = new PluginRun();
         run.View.ConnectDepot(Support.DepotUrl());
         return run;
      }

      [Fact]
      public void NewAndCopiedRulesComeFromTheWizard()
      {
         using (PluginRun run = WithDepot())
         {
            // The first page takes the rule name, and Pages then walks the remaining pages.
            run.View.ShowDialog = Support.Drive<FormAddRules>(w => { w.RuleName = "rack-a"; Assert.True(w.Next()); Pages(w, "no-tools", "Rack A", "Example Systems"); });
            run.View.NewRule();
            DeployRule rule = run.VCenter.deployRules.Single();
            Assert.Equal("rack-a", rule.Name);
            Assert.Equal("vendor=Example Systems", rule.PatternListToString());
            // The items are the folder, the host profile and the image profile; ordinal sorting
            // puts uppercase before lowercase, so "no-tools" comes last.
            Assert.Equal(new[] { "Rack A", "Storage node", "no-tools" }, rule.ItemList.Select(i => i is Vmomi.ManagedEntity ? ((Vmomi.ManagedEntity)i).Name : i is Vmomi.Profile.Profile ? ((Vmomi.Profile.Profile)i).Name : i.ToString()).OrderBy(n => n, StringComparer.Ordinal));

            // The copy wizard opens with the source rule's name filled in, which is changed before
            // continuing.
            run.View.ShowDialog = Support.Drive<FormAddRules>(w => { Assert.Equal("rack-a", w.RuleName); w.RuleName = "rack-a2"; Assert.True(w.Next()); Pages(w, "storage", "Cluster 1", "Sample Hardware"); });
            run.View.CopyRule(rule);
            DeployRule copy = run.VCenter.deployRules.Single(r => r.Name == "rack-a2");
            Assert.Equal("vendor=Sample Hardware", copy.PatternListToString());
            // Copying leaves the source rule's pattern as it was.
            Assert.Equal("vendor=Example Systems", run.VCenter.deployRules.Single(r => r.Name == "rack-a").PatternListToString());
         }
      }

      [Fact]
      public void EditKeepsTheNameAndChangesThePattern()
      {
         using (PluginRun run = WithDepot())
         {
            RbdClient client = run.VCenter.rbdClient;
            client.NewDeployRule("lab", Support.ImageProfile("std"), null, null, Support.Pattern("oemstring", "rack-a"));
            // The rule was made directly on the client, so the vCenter's rule list is reloaded
            // before the view edits it.
            run.VCenter.refreshDeployRules();
            run.View.ShowDialog = Support.Drive<FormAddRules>(w =>
            {
               // Editing opens on the image profile page, skipping the name page, with the rule's
               // oemstring filled in; clearing it leaves vendor as the only pattern.
               Assert.Equal("TocImageProfiles", w.CurrentPage.Name);
               Assert.Equal("rack-a", w.oemString);
               w.oemString = null;
               Pages(w, "storage", "Rack A", "Example Systems");
            });
            run.View.EditRule(run.VCenter.deployRules.Single());
            Assert.Equal("vendor=Example Systems", client.GetDeployRule(new[] { "lab" }).Single().PatternListToString());
         }
      }

      [Fact]
      public void WizardErrorIsShownAndNoRuleMade()
      {
         using (PluginRun run = WithDepot())
         {
            VpxClientCommon.Util.Dialogs.Shown.Clear();
            run.View.ShowDialog = Support.Drive<FormAddRules>(w =>
            {
               w.RuleName = "nothing";
               Assert.True(w.Next());
               // Only the tree's first node is chosen and no other value is set; Finish still
               // closes the wizard, and the server's refusal reaches the user as a message.
               Assert.True(w.Next());
               TreeView tree = Support.Find<TreeView>(w.CurrentPage);
               tree.SelectedNode = tree.Nodes[0];
               Assert.True(w.Next());
               Assert.True(w.Next());
               Assert.True(w.Next());
               Assert.True(w.Finish());
            });
            run.View.NewRule();
            Assert.Empty(run.VCenter.deployRules);
            Assert.Contains(VpxClientCommon.Util.Dialogs.Shown, m => m.Contains("one Item has to be defined"));
         }
      }

      [Fact]
      public void ActivateDeactivateAndDeleteFollowInTheList()
      {
         using (PluginRun run = new PluginRun())
         {
            run.VCenter.rbdClient.NewDeployRule("r", Support.ImageProfile("std"), null, null, null);
            run.VCenter.refreshDeployRules();
            // Combines the rule's active flag with the list row's third column, so the model and
            // the view are checked together.
            Func<string> active = () => run.VCenter.deployRules.Single().active + " " + run.View.lvRules.Items[0].SubItems[2].Text;
            run.View.ActivateRule(run.VCenter.deployRules.Single());
            Assert.Equal("True Yes", active());
            run.View.DeactivateRule(run.VCenter.deployRules.Single());
            Assert.Equal("False No", active());
            run.View.DeleteRule(run.VCenter.deployRules.Single());
            Assert.Empty(run.VCenter.deployRules);
            // Deleting also removes the rule's row from the list.
            Assert.Equal(0, run.View.lvRules.Items.Count);
         }
      }

      [Fact]
      public void PatternPageNeedsAPatternUnlessAllHosts()
      {
         FormAddRules form = new FormAddRules();
         TocGenericRulesPage page = new TocGenericRulesPage(form);
         // allHosts starts out true, so the page passes with no pattern; once it is false, a
         // pattern such as an IPv4 range is needed to leave the page.
         Assert.Equal(PageValidationResult.SUCCESS, page.ValidateData());
         page.allHosts = false;
         Assert.Equal(PageValidationResult.FAILED_STAY, page.ValidateData());
         page.ipv4 = "10.0.0.1-10.0.0.9";
         Assert.Equal("10.0.0.1-10.0.0.9", page.ipv4);
         Assert.Equal(PageValidationResult.SUCCESS, page.ValidateData());
      }

      [Fact]
      public void PatternsComeInTheirFixedOrder()
      {
         FormAddRules form = new FormAddRules();
         // With all hosts selected there is no pattern at all, and the summary text reads "All
         // Hosts".
         Assert.Null(form.getPattern());
         Assert.Equal("All Hosts", form.PatternListToRtf());
         form.allHosts = false;
         form.oemString = "rack-a";
         form.mac = "00:50:56:00:00:01";
         form.vendor = "Example";
         // The values were set as oemstring, mac, vendor, but the pattern always comes out as
         // vendor, mac, oemstring.
         Assert.Equal(new[] { "vendor", "mac", "oemstring" }, form.getPattern().Select(p => p.attribute));
         // Each pattern becomes an RTF line ending in \par.
         Assert.StartsWith(@"vendor=Example \par", form.PatternListToRtf());
      }
   }
}
