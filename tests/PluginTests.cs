/*
 * Xunit tests that load the deploy plug-in through PluginRun against a fresh sample inventory and
 * check what it shows: the PXE host list and how the background monitor updates it, the
 * Wake-on-LAN host menu item, the deploy rule list and the backup configuration message. The tests
 * that create a PluginRun dispose it at the end, which unloads the plug-in, so the next test
 * starts from a newly loaded one. The last few tests build controls directly without a run: the IP
 * and MAC range boxes, the view's tab lookups and the grid image column. Messages land in
 * Dialogs.Shown through the SilentDialogs base, so tests can assert on their text.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using autodeploy;
using autodeploy.Forms;
using EvteTo.net.RBDAutomation;
using EvteTo.net.RBDAutomation.Types;
using Vmomi;
using VpxClientCommon.Util;
using Xunit;

namespace Tests
{
   public class PluginTests : SilentDialogs
   {
      [Fact]
      public void StartListsThePxeHostsOfServersWithTheDeployExtension()
      {
         using (PluginRun run = new PluginRun())
         {
            // The plug-in keeps exactly one vCenter entry, keyed by the uuid of the server
            // PluginRun loaded.
            Assert.Equal(new[] { run.Service.ServerUuid }, Globals.vCenter.Keys);
            // HostRows sorts its "name state" strings, so the expected array is in alphabetical
            // order, not inventory order.
            Assert.Equal(new[] { "host1.example.test connected", "host3.example.test disconnected", "host4.example.test connected" }, run.HostRows());
            Assert.Equal("vc1", run.VCenter.InstanceName);
            Assert.NotNull(Globals.imageBuilder);
            Assert.Single(run.App.HostMenuItems);
            // After host1's configuration is marked unset, a refresh drops it and the count falls
            // from three to two; WaitFor polls, so this holds whether refresh finishes at once or
            // later.
            run.Service.ChangeHost(Support.Host(run.Service, "host-21"), h => h.ConfigUnset = true);
            run.VCenter.refresh();
            Support.WaitFor(() => run.VCenter.hosts.Count == 2);
         }
      }

      [Fact]
      public void MonitorAddsRemovesAndRefreshesHosts()
      {
         using (PluginRun run = new PluginRun())
         {
            // The extra second is margin, so the changes below happen after the monitor has
            // started updating.
            Thread.Sleep(11000); // the monitor waits ten seconds before its first update
            HostSystem host9 = new HostSystem(run.Service, "host-99", "host9.example.test");
            // The new host gets the PXE boot option set to "1" so the monitor takes it into the
            // list.
            host9.Options.Append(new Vmomi.Option.OptionValue { Key = "UserVars.PXEBootEnabled", Value = "1" });
            run.Service.AddHost((ManagedEntity)run.Service.Find("Folder", "group-h10"), host9);
            Support.WaitFor(() => run.HostRows().Contains("host9.example.test connected"));
            // host-32 is host4, so removing it must remove the "host4.example.test connected" row.
            run.Service.RemoveHost(Support.Host(run.Service, "host-32"));
            Support.WaitFor(() => !run.HostRows().Contains("host4.example.test connected"));
            // host-21 is host1; its row has to switch from connected to disconnected without the
            // host being removed.
            run.Service.ChangeHost(Support.Host(run.Service, "host-21"), h => h.State = HostSystem.ConnectionState.disconnected);
            Support.WaitFor(() => run.HostRows().Contains("host1.example.test disconnected"));
            // The final set reflects all three changes: host4 gone, host9 added, host1 kept
            // although disconnected.
            Assert.Equal(new[] { "host1.example.test", "host3.example.test", "host9.example.test" }, run.VCenter.hosts.Select(h => h.GetName()).OrderBy(n => n));
         }
      }

      static ToolStripMenuItem WakeOnLanItem(PluginRun run, string hostId)
      {
         // Single asserts that the host menu holds exactly one item, the Wake-on-LAN entry.
         return run.App.CreateHostMenu(Support.Host(run.Service, hostId)).Single();
      }

      [Fact]
      public void WakeOnLanSendsTheMacsOfNicsThatSupportIt()
      {
         using (PluginRun run = new PluginRun())
         {
            // PerformClick runs the handler synchronously, and the server records on host1 the
            // configuration it received.
            WakeOnLanItem(run, "host-21").PerformClick();
            Vmomi.Host.WakeOnLanConfig sent = Support.Host(run.Service, "host-21").WakeOnLanSent.Single();
            // Only one MAC is expected: just the NIC that supports Wake-on-LAN is included.
            Assert.Equal(new[] { "02:00:00:00:01:01" }, sent.MacAddress);
            Assert.Equal("255.255.255.255", sent.BroadcastAddress);

            // Cleared here so the Contains check below sees only messages raised by the host4
            // click.
            Dialogs.Shown.Clear();
            WakeOnLanItem(run, "host-32").PerformClick();
            // host4 has no capable NIC: a request is still sent, with an empty MAC list, and the
            // user gets a message.
            Assert.Empty(Support.Host(run.Service, "host-32").WakeOnLanSent.Single().MacAddress);
            Assert.Contains("Wake on Line: WOL not supported from this host", Dialogs.Shown);
         }
      }

      [Fact]
      public void WakeOnLanItemIsDisabledForADisconnectedHost()
      {
         using (PluginRun run = new PluginRun())
         {
            // The item is expected enabled only for host-21 and disabled for host-31.
            foreach (string id in new[] { "host-31", "host-21" })
            {
               ToolStripMenuItem item = WakeOnLanItem(run, id);
               using (ContextMenuStrip menu = new ContextMenuStrip())
               {
                  menu.Items.Add(item);
                  // The item is placed in a real menu and shown, then polled for up to five
                  // seconds, because its Enabled state is read after the menu opens.
                  menu.Show(new System.Drawing.Point(10, 10));
                  Support.WaitFor(() => item.Enabled == (id == "host-21"), 5);
                  menu.Close();
               }
            }
         }
      }

      [Fact]
      public void RuleListShowsEachRuleWithItsActiveFlag()
      {
         using (PluginRun run = new PluginRun())
         {
            RbdClient client = run.VCenter.rbdClient;
            DeployRule active = client.NewDeployRule("active", Support.ImageProfile("std"), null, null, null);
            // The idle rule carries a vendor pattern, while the active rule has none.
            client.NewDeployRule("idle", Support.ImageProfile("std"), null, null, Support.Pattern("vendor", "Example Systems"));
            client.ActivateDeployRule(new DeployRuleWrapper[] { active });
            run.VCenter.refresh();
            run.View.RefreshRules();
            // Each row's first four columns are name, vCenter name, active flag and pattern; the
            // active rule's empty pattern leaves the trailing space in "active vc1 Yes ".
            Assert.Equal(new[] { "active vc1 Yes ", "idle vc1 No vendor=Example Systems" },
               run.View.lvRules.Items.Cast<ListViewItem>().Select(i => string.Join(" ", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Take(4).Select(s => s.Text))).OrderBy(s => s));
            // After clearing cached data, a refresh reloads both rules from the server.
            run.VCenter.clearVMOMIData();
            run.VCenter.refresh();
            Assert.Equal(2, run.VCenter.deployRules.Count);
         }
      }

      [Fact]
      public void BackupConfigurationIsShownInAMessage()
      {
         using (PluginRun run = new PluginRun())
         {
            FormMessage shown = null;
            // The hook captures the form instead of displaying it, and OK lets BackupConfiguration
            // continue.
            run.View.ShowDialog = f => { shown = (FormMessage)f; return DialogResult.OK; };
            string result = run.View.BackupConfiguration(run.Host("host1.example.test"));
            Assert.StartsWith("file://", result);
            Assert.Equal(result, shown.message);
            // The returned value is a file URI to the written backup, and that file mentions the
            // host.
            Assert.Contains("host1.example.test", System.IO.File.ReadAllText(new Uri(result).LocalPath));
         }
      }

      [Fact]
      public void IpAddressEditChecksAddressesAndGivesTheLastOfARange()
      {
         IPAddressEdit ip = new IPAddressEdit { AddressString = "10.0.0.250" };
         Assert.True(ip.ipAddressValidate());
         Assert.True(ip.noZero());
         // Five addresses starting at .250 are .250 to .254, so the last one is .254 inside the
         // /24 mask.
         Assert.Equal("10.0.0.254", ip.getIpMaxRange(5, IPAddress.Parse("255.255.255.0")));
         ip.AddressString = "0.0.0.0";
         Assert.False(ip.noZero());
         IPAddressEdit mask = new IPAddressEdit { Mask = true, AddressString = "255.0.255.0" };
         Assert.False(mask.ipAddressValidate());
      }

      [Fact]
      public void MacBoxGivesTheLastMacOfARange()
      {
         matb mac = new matb { Mac = "00:50:56:00:00:fe" };
         // Four MACs from ...00:fe are fe, ff, 01:00 and 01:01; the carry moves into the next
         // byte, and the comparison ignores hex case.
         Assert.Equal("00:50:56:00:01:01", mac.getMacMaxRange(4), StringComparer.OrdinalIgnoreCase);
      }

      [Fact]
      public void ViewTabsAreFoundByButtonViewAndViewId()
      {
         pvMainPXE view = new pvMainPXE();
         // The tab collection is private, so it is read by reflection and its lookup methods are
         // invoked by name.
         object tabs = typeof(pvMainPXE).GetField("tabs", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(view);
         Func<string, object, EvteTo.CustomControls.TabData> find = (method, key) => (EvteTo.CustomControls.TabData)tabs.GetType().GetMethod(method).Invoke(tabs, new[] { key });
         EvteTo.CustomControls.TabData rules = find("TabById", "Rules");
         Assert.Same(rules, find("TabByName", "Rules"));
         Assert.Same(rules, find("TabByView", rules.View));
         Assert.Same(rules, find("TabByViewId", pvMainPXE.RulesView));
         // An unknown id gives null rather than throwing.
         Assert.Null(find("TabById", "Nothing"));
      }

      [Fact]
      public void ImageColumnMakesRoomForItsImageAndKeepsItWhenCloned()
      {
         autodeploy.Controls.GridView.GridViewExImageColumn column = new autodeploy.Controls.GridView.GridViewExImageColumn();
         using (DataGridView grid = new DataGridView())
         {
            grid.Columns.Add(column);
            column.Image = new System.Drawing.Bitmap(16, 12);
            // The left padding equals the image width, 16, so the text sits beside the image;
            // clearing the image sets it back to 0.
            Assert.Equal(16, column.DefaultCellStyle.Padding.Left);
            column.Image = null;
            Assert.Equal(0, column.DefaultCellStyle.Padding.Left);
            column.Image = new System.Drawing.Bitmap(16, 12);
         }
         // The clone shares the same Image instance, and the image outlives the disposed grid.
         Assert.Same(column.Image, ((autodeploy.Controls.GridView.GridViewExImageColumn)column.Clone()).Image);
      }
   }
}
