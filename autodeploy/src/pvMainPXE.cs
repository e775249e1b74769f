/*
 * The plug-in's main view builds three tabs, each a list with a row of buttons above it. The
 * buttons pass the selected row's Tag object to the public actions. Every action and every list
 * rebuild goes through Run, which moves the work to the view's thread and turns exceptions into a
 * logged, shown dialog, so callers never receive them. Actions that change server state reload
 * that server's cached data inside Run, then rebuild the matching list after Run returns, even
 * when the action failed or was cancelled. A one-second timer rebuilds the hosts list whenever the
 * total host count across servers differs from the row count.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvteTo.CustomControls;
using EvteTo.net.ImageBuilder.Types;
using EvteTo.net.RBDAutomation;
using EvteTo.net.RBDAutomation.Exceptions;
using EvteTo.net.RBDAutomation.Types;
using VpxClientCommon.Util;
using autodeploy.Forms;
using autodeploy.Wizard.AddRules;
using autodeploy.Wizard.AddVibs;
using autodeploy.Wizard.AddProfileTemplate;
using Profile = Vmomi.Profile.Profile;

namespace autodeploy
{
   /// <summary>
   /// The plug-in's main view: tabs for the PXE hosts, the deploy rules and the image profiles of every
   /// connected server. Every action is a public method; its errors are shown through Dialogs.
   /// </summary>
   public class pvMainPXE : ViewEx
   {
      /// <summary>
      /// Each id's Name becomes the caption of its tab button in AddTab.
      /// </summary>
      public static readonly ViewID HostsView = new ViewID("Hosts"), RulesView = new ViewID("Rules"), ProfilesView = new ViewID("Image Profiles");

      /// <summary>
      /// Entries follow the AddTab calls, so index 0 is Hosts, 1 Rules and 2 Image Profiles.
      /// </summary>
      internal readonly TabDataArray tabs = new TabDataArray();
      public readonly ListView lvHosts, lvRules, lvProfiles;
      public readonly TextBox txtDepotUrl = new TextBox { Width = 360 };
      /// <summary>
      /// Items are VCenter objects added by RefreshView and shown through their InstanceName
      /// property. ConnectDepot reads the chosen one back with a cast.
      /// </summary>
      public readonly ComboBox cbServer = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "InstanceName", Width = 120 };
      /// <summary>
      /// Shows the forms that the actions open (FormMessage and the wizards); tests replace it to drive the form.
      /// </summary>
      public Func<Form, DialogResult> ShowDialog;
      /// <summary>
      /// A Windows Forms timer ticks on the view's thread; the tick still goes through Run so that
      /// errors are shown.
      /// </summary>
      readonly Timer syncTimer = new Timer { Interval = 1000 };

      public pvMainPXE()
      {
         // The default shows each form modally, owned by this view.
         ShowDialog = f => f.ShowDialog(this);
         Dock = DockStyle.Fill;
         FlowLayoutPanel bar = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
         // The tab order here fixes the tabs indexes. Each button is a closure over one action,
         // and host and rule buttons are wired through Host and Rule.
         lvHosts = AddTab(bar, HostsView, new[] { "Name", "Server", "Connection state", "Compliance" },
            NewButton("Refresh", RefreshAll), Host("Backup configuration", h => BackupConfiguration(h)), Host("Test compliance", TestCompliance),
            Host("Repair", RepairCompliance), Host("Answer template", AnswerTemplate));
         lvRules = AddTab(bar, RulesView, new[] { "Name", "Server", "Active", "Patterns", "Items" },
            NewButton("Refresh", RefreshAll), NewButton("New", NewRule), Rule("Edit", EditRule), Rule("Copy", CopyRule),
            Rule("Activate", ActivateRule), Rule("Deactivate", DeactivateRule), Rule("Delete", DeleteRule));
         lvProfiles = AddTab(bar, ProfilesView, new[] { "Name", "Vendor", "Acceptance level", "Read-only", "Packages" },
            cbServer, txtDepotUrl, NewButton("Connect depot", () => ConnectDepot(txtDepotUrl.Text)),
            NewButton("Add VIBs", () => { if (lvProfiles.SelectedItems.Count > 0) AddVibs((ImageProfile)lvProfiles.SelectedItems[0].Tag); }));
         Controls.Add(bar);
         // All tab views fill the same area, so the one brought to the front is the one seen. The
         // Hosts tab starts visible.
         tabs[0].View.BringToFront();
         // Servers load their hosts on pool threads after answering, so the list catches up with them here.
         syncTimer.Tick += delegate { Run(delegate { if (AllHosts().Count != lvHosts.Items.Count) RefreshHosts(); }); };
         syncTimer.Start();
         // The handle is made on the thread that loads the plug-in, so that updates from the servers' pool threads
         // go through Run to that thread even before the host shows the view.
         CreateHandle();
      }

      /// <summary>
      /// Creates one tab: a list whose Name column is 200 wide and whose other columns are 120,
      /// plus a button panel. It returns the list for the caller's field.
      /// </summary>
      ListView AddTab(FlowLayoutPanel bar, ViewID id, string[] columns, params Control[] buttons)
      {
         ViewEx view = new ViewEx { Dock = DockStyle.Fill };
         // MultiSelect is off, so the buttons' SelectedItems[0] is the single selected row.
         ListView list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false };
         foreach (string column in columns)
            list.Columns.Add(column, column == "Name" ? 200 : 120);
         FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
         panel.Controls.AddRange(buttons);
         view.Controls.Add(list);
         // The panel is added after the list, so it is docked first and the list fills the space
         // below it.
         view.Controls.Add(panel);
         Controls.Add(view);
         TabData tab = new TabData(new TabButton(id.Name, id) { AutoSize = true }, view);
         bar.Controls.Add(tab.Button);
         tabs.Add(tab);
         return list;
      }

      static Button NewButton(string text, Action action)
      {
         Button button = new Button { Text = text, AutoSize = true };
         // The action is called directly. The actions wrap their own work in Run.
         button.Click += delegate { action(); };
         return button;
      }

      Button Host(string text, Action<pxeHostSystem> action)
      {
         // Without a selection the click does nothing. The row's Tag is cast to the host set by
         // SetHostRow.
         return NewButton(text, () => { if (lvHosts.SelectedItems.Count > 0) action((pxeHostSystem)lvHosts.SelectedItems[0].Tag); });
      }

      Button Rule(string text, Action<DeployRule> action)
      {
         return NewButton(text, () => { if (lvRules.SelectedItems.Count > 0) action((DeployRule)lvRules.SelectedItems[0].Tag); });
      }

      /// <summary>
      /// Runs an action on the view's thread; an error is logged and shown to the user.
      /// </summary>
      void Run(Action action)
      {
         // From another thread, Run re-enters itself synchronously on the view's thread. The inner
         // call already catches the action's errors, so this catch only sees failures of Invoke
         // itself, which are logged at debug level.
         if (InvokeRequired)
         {
            try
            {
               Invoke(new Action(() => Run(action)));
            }
            catch (Exception e)
            {
               Globals.LogDebugException(e);
            }
            return;
         }
         // Actions may nest Run calls. On the view's thread each inner Run catches its own error,
         // so an inner failure is shown and the outer action continues.
         try
         {
            action();
         }
         catch (Exception e)
         {
            Globals.LogException(e);
            Dialogs.ShowException(e, "Error");
         }
      }

      static VCenter Server(pxeHostSystem host)
      {
         // Hosts are found by the server UUID of their host system, which is the key the plug-in
         // used when it stored the server.
         return Globals.vCenter[host.hostSystem.ServerUuid];
      }

      static VCenter Server(DeployRule rule)
      {
         // Finds the server whose rbdClient is the rule's client. When none matches it throws, and
         // the surrounding Run shows the error.
         foreach (VCenter vc in Globals.vCenter.Values)
            if (vc.rbdClient == rule.rbdClient)
               return vc;
         throw new DeployAutomationError("No server for the rule " + rule.Name);
      }

      static void SetRow(ListViewItem item, object tag, params string[] row)
      {
         // A new ListViewItem has one subitem, its text, so a four-value row reuses it and adds
         // three. On reuse, subitems past the row's length are left as they were.
         item.Tag = tag;
         item.Text = row[0];
         for (int i = 1; i < row.Length; i++)
            if (i < item.SubItems.Count)
               item.SubItems[i].Text = row[i];
            else
               item.SubItems.Add(row[i]);
      }

      #region Hosts

      /// <summary>
      /// The PXE hosts of every server (a snapshot: pool threads may still be adding to the servers' lists).
      /// </summary>
      public static List<pxeHostSystem> AllHosts()
      {
         List<pxeHostSystem> all = new List<pxeHostSystem>();
         foreach (VCenter vc in Globals.vCenter.Values)
            all.AddRange(vc.hosts.ToArray());
         return all;
      }

      void SetHostRow(ListViewItem item, pxeHostSystem host)
      {
         // Three states: no test yet, a Compliant status, or any other status.
         string compliance = host.testResult == null ? "Not tested" : host.testResult.Status == DeployRuleCheckStatus.Compliant ? "Compliant" : "Not compliant";
         SetRow(item, host, host.GetName(), Server(host).InstanceName, host.hostSystem.GetRuntime().ConnectionState.ToString(), compliance);
      }

      ListViewItem FindHost(pxeHostSystem host)
      {
         foreach (ListViewItem item in lvHosts.Items)
         {
            pxeHostSystem other = (pxeHostSystem)item.Tag;
            // Rows match on the server UUID and the host Id together, so the same Id on two
            // servers gives two rows.
            if (other.hostSystem.ServerUuid == host.hostSystem.ServerUuid && other.Id == host.Id)
               return item;
         }
         return null;
      }

      public void RefreshHosts()
      {
         Run(delegate
         {
            lvHosts.BeginUpdate();
            // The list is rebuilt from scratch. The nested addHost calls run at once on this
            // thread, and an error on one host skips only that host.
            lvHosts.Items.Clear();
            foreach (pxeHostSystem host in AllHosts())
               addHost(host);
            lvHosts.EndUpdate();
         });
      }

      public void addHost(pxeHostSystem host)
      {
         Run(delegate
         {
            // Updates the existing row when the host is already listed, so repeated adds never
            // duplicate a row.
            ListViewItem item = FindHost(host) ?? lvHosts.Items.Add(new ListViewItem());
            SetHostRow(item, host);
         });
      }

      public void removeHost(pxeHostSystem host)
      {
         Run(delegate
         {
            ListViewItem item = FindHost(host);
            if (item != null)
               lvHosts.Items.Remove(item);
         });
      }

      public void refreshHost(pxeHostSystem host)
      {
         Run(delegate
         {
            ListViewItem item = FindHost(host);
            if (item != null)
               SetHostRow(item, host);
         });
      }

      /// <summary>
      /// Backs up the host's configuration and shows the result; returns it (null on error).
      /// </summary>
      public string BackupConfiguration(pxeHostSystem host)
      {
         // Stays null when the download throws, because Run swallows the error after showing it.
         string result = null;
         Run(delegate
         {
            result = Server(host).DownloadFirmware(host.hostSystem.ConfigManager);
            using (FormMessage form = new FormMessage { Text = "Backup configuration of " + host.GetName(), message = result })
               ShowDialog(form);
         });
         return result;
      }

      public void TestCompliance(pxeHostSystem host)
      {
         Run(delegate
         {
            RbdClient client = Server(host).rbdClient;
            // The new result is stored on the host before it is saved, so both the row and a later
            // repair use it.
            host.testResult = client.TestDeployRuleSetCompliance(host.hostSystem);
            client.saveTestResult(host);
            // Already on the view's thread, so the nested Run updates the row at once.
            refreshHost(host);
         });
      }

      /// <summary>
      /// Repairs the host from its last test result, then tests it again so the list shows the outcome.
      /// </summary>
      public void RepairCompliance(pxeHostSystem host)
      {
         Run(delegate
         {
            // Repair works from a stored test result, so a host never tested is refused with a
            // message.
            if (host.testResult == null)
               throw new DeployAutomationError("Test the compliance of " + host.GetName() + " before repairing it");
            Server(host).rbdClient.RepairDeployRuleSetCompliance(host.testResult);
            // The retest has its own Run, so a failed retest is shown separately and does not undo
            // the repair.
            TestCompliance(host);
         });
      }

      /// <summary>
      /// Opens the answer-template wizard for the host profile of the host's saved template, else for the
      /// host profile of its first matching rule that has one.
      /// </summary>
      public void AnswerTemplate(pxeHostSystem host)
      {
         Run(delegate
         {
            VCenter vc = Server(host);
            Profile profile = null;
            HostProfileAnswerTemplate template;
            // Only a saved template with paths is used. The chosen profile is the first host
            // profile whose AnswerPaths contain every saved policy-and-path pair.
            if (vc.hostProfileAnswerTemplates.TryGetValue(host.Id, out template) && template.profilePaths.Count > 0)
               profile = vc.getHostProfilesList().Find(p => template.profilePaths.TrueForAll(path => p.AnswerPaths.Exists(a => a.PolicyId == path.policyId && a.Path == path.profilePath)));
            if (profile == null)
               foreach (DeployRule rule in vc.rbdClient.GetVMHostMatchingRules(host.hostSystem))
                  if ((profile = Array.Find(rule.ItemList, item => item is Profile) as Profile) != null)
                     break;
            if (profile == null)
            {
               Dialogs.ShowWarning("No host profile applies to " + host.GetName(), "Answer template");
               return;
            }
            using (FormAddProfileTemplate form = new FormAddProfileTemplate(vc, host, profile))
               ShowDialog(form);
         });
      }

      #endregion

      #region Rules

      static string ItemName(object item)
      {
         if (item is Vmomi.ManagedEntity)
            return ((Vmomi.ManagedEntity)item).Name;
         if (item is Profile)
            return ((Profile)item).Name;
         if (item is ImageProfile)
            return ((ImageProfile)item).Name;
         // Other items show as their ToString text. A null item gives an empty string.
         return Convert.ToString(item);
      }

      public void RefreshRules()
      {
         Run(delegate
         {
            lvRules.BeginUpdate();
            lvRules.Items.Clear();
            // Rows come from each server's cached deployRules, which the rule actions reload
            // before calling here.
            foreach (VCenter vc in Globals.vCenter.Values)
               foreach (DeployRule rule in vc.deployRules)
                  SetRow(lvRules.Items.Add(new ListViewItem()), rule, rule.Name, vc.InstanceName, rule.active ? "Yes" : "No",
                     rule.PatternListToString(), String.Join(", ", Array.ConvertAll(rule.ItemList, ItemName)));
            lvRules.EndUpdate();
         });
      }

      public void NewRule()
      {
         // A null rule tells RuleWizard to create a rule instead of editing or copying one.
         RuleWizard(new FormAddRules(), null, false);
      }

      public void EditRule(DeployRule rule)
      {
         RuleWizard(new FormAddRules(rule, true), rule, true);
      }

      public void CopyRule(DeployRule rule)
      {
         RuleWizard(new FormAddRules(rule, false), rule, false);
      }

      /// <summary>
      /// On OK makes (rule null), edits or copies the rule on the server of the folder chosen in the wizard.
      /// </summary>
      void RuleWizard(FormAddRules form, DeployRule rule, bool edit)
      {
         Run(delegate
         {
            using (form)
            {
               // The folder tree may lose its selection once the dialog is closed, so the choice is taken while it closes.
               wizardFolders folder = null;
               // Runs while the dialog closes, before the tree can lose its selection.
               form.FormClosing += delegate { folder = form.wizardFolder; };
               if (ShowDialog(form) != DialogResult.OK)
                  return;
               // Falls back to the current selection when the closing handler did not set one. A
               // null folder makes the next line throw, and Run shows the error.
               folder = folder ?? form.wizardFolder;
               VCenter vc = folder.vCenter;
               if (rule == null)
                  vc.rbdClient.NewDeployRule(form.RuleName, form.remoteImageProfile, folder.folder, form.hostProfile, form.getPattern());
               else if (edit)
                  vc.rbdClient.EditDeployRule(rule, form.remoteImageProfile, folder.folder, form.hostProfile, form.getPattern());
               else
                  vc.rbdClient.CopyDeployRule(rule, form.RuleName, form.remoteImageProfile, folder.folder, form.hostProfile, form.getPattern());
               // Reloads the server's cached rules so that the RefreshRules call after Run shows
               // the change.
               vc.refreshDeployRules();
            }
         });
         // Runs after Run returns, so the list is rebuilt whether the wizard succeeded, was
         // cancelled or failed.
         RefreshRules();
      }

      public void ActivateRule(DeployRule rule)
      {
         RuleSetAction(rule, (client, rules) => client.ActivateDeployRule(rules));
      }

      public void DeactivateRule(DeployRule rule)
      {
         RuleSetAction(rule, (client, rules) => client.DeactivateDeployRule(rules));
      }

      public void DeleteRule(DeployRule rule)
      {
         RuleSetAction(rule, (client, rules) => client.DeleteDeployRule(rules));
      }

      void RuleSetAction(DeployRule rule, Func<RbdClient, DeployRuleWrapper[], DeployRuleSet> action)
      {
         Run(delegate
         {
            VCenter vc = Server(rule);
            // The rule is passed as a one-element array. The returned rule set is not used; the
            // rules are reloaded instead.
            action(vc.rbdClient, new DeployRuleWrapper[] { rule });
            vc.refreshDeployRules();
         });
         RefreshRules();
      }

      #endregion

      #region Image profiles

      public void RefreshProfiles()
      {
         Run(delegate
         {
            lvProfiles.BeginUpdate();
            lvProfiles.Items.Clear();
            // Skipped while no image builder exists, which leaves the list empty.
            if (Globals.imageBuilder != null)
               foreach (ImageProfile profile in Globals.imageBuilder.GetProfiles())
                  SetRow(lvProfiles.Items.Add(new ListViewItem()), profile, profile.Name, profile.Vendor, profile.AcceptanceLevel.ToString(),
                     profile.ReadOnly ? "Yes" : "No", (profile.VibList == null ? 0 : profile.VibList.Length).ToString());
            lvProfiles.EndUpdate();
         });
      }

      /// <summary>
      /// Connects the depot on the server chosen in the tab (the first server when none is chosen).
      /// </summary>
      public void ConnectDepot(string url)
      {
         Run(delegate
         {
            // Falls back to the first server in the table. With no servers at all vc stays null,
            // the call below throws, and Run shows the error.
            VCenter vc = cbServer.SelectedItem as VCenter;
            if (vc == null)
               foreach (VCenter first in Globals.vCenter.Values)
               {
                  vc = first;
                  break;
               }
            Globals.imageBuilder.ConnectDepot(vc.GUID, url);
         });
         RefreshProfiles();
      }

      public void AddVibs(ImageProfile profile)
      {
         Run(delegate
         {
            // The dialog result is ignored; the profiles list is rebuilt after Run either way.
            using (FormAddVibs form = new FormAddVibs(profile))
               ShowDialog(form);
         });
         RefreshProfiles();
      }

      #endregion

      /// <summary>
      /// Fills every tab from the servers' current data.
      /// </summary>
      public void RefreshView()
      {
         Run(delegate
         {
            // The server choice is rebuilt from the current table, and the first server is
            // selected.
            cbServer.Items.Clear();
            foreach (VCenter vc in Globals.vCenter.Values)
               cbServer.Items.Add(vc);
            if (cbServer.Items.Count > 0)
               cbServer.SelectedIndex = 0;
         });
         // Each refresh has its own Run, so a failure in one does not stop the others.
         RefreshHosts();
         RefreshRules();
         RefreshProfiles();
      }

      /// <summary>
      /// Reloads hosts and rules from every server, then the tabs.
      /// </summary>
      public void RefreshAll()
      {
         Run(delegate
         {
            // One Run covers the whole loop, so an error from one server skips the servers after
            // it, but the tabs are still refilled.
            foreach (VCenter vc in Globals.vCenter.Values)
               vc.refresh();
         });
         RefreshView();
      }

      protected override void Dispose(bool disposing)
      {
         // Disposing the timer stops its ticks, so they no longer rebuild the hosts list after the
         // view is disposed.
         if (disposing)
            syncTimer.Dispose();
         base.Dispose(disposing);
      }
   }
}
