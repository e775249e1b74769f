/*
 * Tests the host view and the answer-template wizard pages. Two tests run the plug-in twice over
 * one config directory: a compliance result or answer template made in the first run must load in
 * the second. Those tests must first call ActivateRuleWithHostProfile, so that a rule with a host
 * profile applies. The other tests build a single IP or MAC page over a hand-made ProfilePath.
 * They check what ValidateData returns and what it writes back into the path's parameters.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using autodeploy;
using autodeploy.Wizard.AddProfileTemplate;
using autodeploy.Wizard.AddRules;
using EvteTo.net.RBDAutomation;
using EvteTo.net.RBDAutomation.Types;
using VpxClientCommon.Util;
using VpxClientCommon.WizardFramework;
using Xunit;

namespace Tests
{
   public class HostTests : SilentDialogs
   {
      /// <summary>
      /// Creates one rule, "rack", for hosts whose oemstring is rack-a, with image profile "std"
      /// and the server's host profile at index 0, then activates it.
      /// </summary>
      static void ActivateRuleWithHostProfile(PluginRun run)
      {
         RbdClient client = run.VCenter.rbdClient;
         DeployRule rule = client.NewDeployRule("rack", Support.ImageProfile("std"), null, Support.HostProfile(run.Service, 0), Support.Pattern("oemstring", "rack-a"));
         client.ActivateDeployRule(new DeployRuleWrapper[] { rule });
      }

      /// <summary>
      /// Reads the fourth column (index 3) of the host's row. Single throws if the name is missing
      /// or appears twice.
      /// </summary>
      static string Compliance(PluginRun run, string host)
      {
         return run.View.lvHosts.Items.Cast<ListViewItem>().Single(i => i.Text == host).SubItems[3].Text;
      }

      [Fact]
      public void HostIsTestedAndRepairedAndTheResultLoadsOnTheNextStart()
      {
         // One temporary directory serves both PluginRun instances, so the second run reads what
         // the first saved.
         string cfgDir = Support.TempDir();
         using (PluginRun run = new PluginRun(cfgDir))
         {
            ActivateRuleWithHostProfile(run);
            pxeHostSystem host1 = run.Host("host1.example.test");
            Dialogs.Shown.Clear();
            // Repairing before any compliance test must be refused with an error dialog that names
            // the host.
            run.View.RepairCompliance(host1);
            Assert.Contains(Dialogs.Shown, m => m.StartsWith("Error: Test the compliance of host1.example.test"));
            run.View.TestCompliance(host1);
            // The test step alone marks the host "Not compliant"; the repair on the next line must
            // turn it to "Compliant".
            Assert.Equal("Not compliant", Compliance(run, "host1.example.test"));
            run.View.RepairCompliance(host1);
            Assert.Equal("Compliant", Compliance(run, "host1.example.test"));
         }
         using (PluginRun again = new PluginRun(cfgDir))
         {
            // Both the stored status on the host and the text in the list must survive the
            // restart.
            Assert.Equal(DeployRuleCheckStatus.Compliant, again.Host("host1.example.test").testResult.Status);
            Assert.Equal("Compliant", Compliance(again, "host1.example.test"));
         }
      }

      [Fact]
      public void AnswerTemplateIsMadeInTheWizardAndLoadsOnTheNextStart()
      {
         string cfgDir = Support.TempDir();
         using (PluginRun run = new PluginRun(cfgDir))
         {
            ActivateRuleWithHostProfile(run);
            // The wizard opens on the IP page, taking address then mask. The MAC page follows: its
            // checkbox is cleared before the MAC is typed.
            run.View.ShowDialog = Support.Drive<FormAddProfileTemplate>(w =>
            {
               Assert.IsType<TocIpParameter>(w.CurrentPage);
               IPAddressEdit[] ip = Support.FindAll<IPAddressEdit>(w.CurrentPage).ToArray();
               ip[0].AddressString = "10.0.0.5";
               ip[1].AddressString = "255.255.255.0";
               Assert.True(w.Next());
               Assert.IsType<TocMacParameter>(w.CurrentPage);
               Support.Find<CheckBox>(w.CurrentPage).Checked = false;
               Support.Find<matb>(w.CurrentPage).Mac = "00:50:56:01:02:03";
               Assert.True(w.Next());
               Assert.True(w.Finish());
            });
            run.View.AnswerTemplate(run.Host("host1.example.test"));
         }
         using (PluginRun again = new PluginRun(cfgDir))
         {
            // The test expects the saved template under the key host-21.
            HostProfileAnswerTemplate template = again.VCenter.hostProfileAnswerTemplates["host-21"];
            // Values are flattened in path order and then parameter order: address, mask, MAC.
            Assert.Equal(new[] { "10.0.0.5", "255.255.255.0", "00:50:56:01:02:03" },
               template.profilePaths.SelectMany(p => p.parameters.Values).Select(p => p.value.getNext(0)));
         }
      }

      /// <summary>
      /// Builds an IP policy path for the Storage port group, with an empty address and an empty
      /// mask. The mandatory flag decides whether the page offers defaults.
      /// </summary>
      static ProfilePath IpPath(bool mandatory)
      {
         return new ProfilePath("IpAddressPolicy", "network.hostPortGroup[\"Storage\"].ipConfig", mandatory,
            new ProfileParameter("address", new ProfileParameterValueIpRange("")), new ProfileParameter("subnetmask", new ProfileParameterValueIpMask("")));
      }

      [Fact]
      public void IpPageRefusesAZeroAddressOrBadMaskAndDropsBothForTheDefault()
      {
         ProfilePath path = IpPath(true);
         TocIpParameter page = new TocIpParameter(new FormAddRules(), path) { quantity = 1 };
         page.OnActivate();
         IPAddressEdit[] ip = Support.FindAll<IPAddressEdit>(page).ToArray();
         Assert.Equal(PageValidationResult.TryAgain, page.ValidateData());
         ip[0].AddressString = "10.0.0.5";
         ip[1].AddressString = "255.0.255.0";
         Assert.Equal(PageValidationResult.TryAgain, page.ValidateData());

         ProfilePath optional = IpPath(false);
         TocIpParameter defaults = new TocIpParameter(new FormAddRules(), optional);
         defaults.OnActivate();
         // On an optional path the checkbox starts checked. Validating with it checked removes
         // both parameters from the path.
         Assert.True(Support.Find<CheckBox>(defaults).Checked);
         Assert.Equal(PageValidationResult.OK, defaults.ValidateData());
         Assert.Empty(optional.parameters);
         // The page is activated again after its parameters were dropped. With the box cleared,
         // the typed values are written back as the address and subnetmask parameters.
         defaults.OnActivate();
         Support.Find<CheckBox>(defaults).Checked = false;
         ip = Support.FindAll<IPAddressEdit>(defaults).ToArray();
         ip[0].AddressString = "10.0.0.9";
         ip[1].AddressString = "255.255.255.0";
         Assert.Equal(PageValidationResult.OK, defaults.ValidateData());
         Assert.Equal(new[] { "10.0.0.9", "255.255.255.0" }, new[] { optional.parameters["address"].value.getNext(0), optional.parameters["subnetmask"].value.getNext(0) });
      }

      [Fact]
      public void MacPageRefusesTheInitialMac()
      {
         ProfilePath path = new ProfilePath("MacAddressPolicy", "network.hostPortGroup[\"Storage\"].mac", true, new ProfileParameter("mac", new ProfileParameterValueMacRange("")));
         TocMacParameter page = new TocMacParameter(new FormAddRules(), path);
         page.OnActivate();
         // A mandatory MAC page returns Deny while the MAC is still the initial one and Allow once
         // it is changed. Unlike the IP page's TryAgain/OK, these are the MAC page's results.
         Assert.Equal(PageValidationResult.Deny, page.ValidateData());
         Support.Find<matb>(page).Mac = "00:50:56:00:00:07";
         Assert.Equal(PageValidationResult.Allow, page.ValidateData());
         Assert.Equal("00:50:56:00:00:07", path.parameters["mac"].value.getNext(0));

         ProfilePath optional = new ProfilePath("MacAddressPolicy", "network.hostPortGroup[\"Storage\"].mac", false, new ProfileParameter("mac", new ProfileParameterValueMacRange("")));
         TocMacParameter defaults = new TocMacParameter(new FormAddRules(), optional);
         defaults.OnActivate();
         // With defaults kept, the optional MAC page allows and removes the mac parameter.
         // Clearing the box after reactivating stores the typed MAC.
         Assert.Equal(PageValidationResult.Allow, defaults.ValidateData());
         Assert.Empty(optional.parameters);
         defaults.OnActivate();
         Support.Find<CheckBox>(defaults).Checked = false;
         Support.Find<matb>(defaults).Mac = "00:50:56:00:00:08";
         Assert.Equal(PageValidationResult.Allow, defaults.ValidateData());
         Assert.Equal("00:50:56:00:00:08", optional.parameters["mac"].value.getNext(0));
      }
   }
}
