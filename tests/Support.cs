/*
 * Helpers used by every test class: polling with a message pump, driving modal forms, searching
 * control trees, and building servers, image builders, deploy clients, image profiles and patterns
 * from the sample inventory and depot. The same file holds SilentDialogs, the base of the test
 * classes, and PluginRun, which loads the whole plug-in and unloads it on Dispose. The assembly
 * attribute runs tests one at a time because they share static state such as Globals.vCenter,
 * Settings.cfgDir and Dialogs.Shown.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using EvteTo.net.RBDAutomation;
using EvteTo.net.RBDAutomation.Types;
using EvteTo.VIClient.Plugins2;
using Vmomi;
using VmomiSupport;
using RbdApi = EvteTo.net.ImageBuilder.Rbd;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
   /// <summary>
   /// What the tests share: a fresh copy of the sample inventory and a deploy client on its first server.
   /// </summary>
   static class Support
   {

      public static void WaitFor(Func<bool> condition, int seconds = 20)
      {
         // Polls every 50 ms up to seconds × 20 times, so the default of 20 s gives 400 polls;
         // DoEvents lets UI events and timers on this thread run between polls.
         for (int i = 0; i < seconds * 20 && !condition(); i++)
         {
            System.Windows.Forms.Application.DoEvents();
            Thread.Sleep(50);
         }
         // The condition is checked once more, so a timeout fails the test instead of returning
         // quietly.
         Xunit.Assert.True(condition());
      }

      /// <summary>
      /// Shows a form modally and runs the steps once it is up (as a user would click through it).
      /// </summary>
      public static Func<System.Windows.Forms.Form, System.Windows.Forms.DialogResult> Drive<T>(Action<T> steps) where T : System.Windows.Forms.Form
      {
         // The returned delegate fits View.ShowDialog; an exception from the steps is kept rather
         // than thrown inside the modal loop, then rethrown with the form's name once ShowDialog
         // returns.
         return form =>
         {
            Exception error = null;
            form.Shown += delegate
            {
               try { steps((T)form); }
               catch (Exception e) { error = e; }
               // If the steps already closed the form, for example through Finish, it is not
               // closed again; otherwise closing it here lets ShowDialog return.
               if (form.Visible) form.Close();
            };
            System.Windows.Forms.DialogResult result = form.ShowDialog();
            if (error != null) throw new Exception("driving " + form.Name, error);
            return result;
         };
      }

      public static T Find<T>(System.Windows.Forms.Control control) where T : System.Windows.Forms.Control
      {
         // Depth-first search that can return the starting control itself, returns the first
         // match, and gives null when nothing matches.
         if (control is T) return (T)control;
         foreach (System.Windows.Forms.Control child in control.Controls)
         {
            T found = Find<T>(child);
            if (found != null) return found;
         }
         return null;
      }

      public static System.Collections.Generic.List<T> FindAll<T>(System.Windows.Forms.Control control) where T : System.Windows.Forms.Control
      {
         // Unlike Find, the starting control is never included, and every nested match is
         // collected in pre-order.
         System.Collections.Generic.List<T> found = new System.Collections.Generic.List<T>();
         foreach (System.Windows.Forms.Control child in control.Controls)
         {
            if (child is T) found.Add((T)child);
            found.AddRange(FindAll<T>(child));
         }
         return found;
      }

      public static string DepotUrl(string file = "index.xml")
      {
         // The sample depot lies in a "depot" folder beside the test binaries and is passed on as
         // a file URI.
         return new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "depot", file)).AbsoluteUri;
      }

      public static Service LoadServer()
      {
         // Returns the first server of a newly loaded inventory.
         return ServiceManager.LoadInventory()[0];
      }

      /// <summary>
      /// An image builder on the server, with the sample depot connected.
      /// </summary>
      public static EvteTo.net.ImageBuilder.ImageBuilder Builder(Service service)
      {
         // The server is logged in before its content is read, and the builder is keyed by the
         // server's uuid.
         ServiceManager.Login(service);
         EvteTo.net.ImageBuilder.ImageBuilder builder = new EvteTo.net.ImageBuilder.ImageBuilder(
            new System.Collections.Generic.Dictionary<string, ServiceInstanceContent> { { service.ServerUuid, service.ServiceInstance.RetrieveContent() } });
         builder.ConnectDepot(service.ServerUuid, DepotUrl());
         return builder;
      }

      public static RbdClient Client(Service service, string savePath = null)
      {
         ServerInfo server = ServiceManager.Login(service);
         ServiceInstanceContent content = service.ServiceInstance.RetrieveContent();
         // The client is built on the deploy extension as registered on the server; savePath is
         // where it keeps test results.
         VIAutomation vi = new VIAutomation(new VIApp(), service, content, server, content.ExtensionManager.FindExtension("com.evteto.rbd"));
         return RbdClientManager.GetRbdClient(vi, savePath);
      }

      public static string TempDir()
      {
         // A GUID makes each directory unique, so tests never share saved files.
         string dir = Path.Combine(Path.GetTempPath(), "autodeploy-tests-" + Guid.NewGuid().ToString("N"));
         Directory.CreateDirectory(dir);
         return dir;
      }

      public static HostSystem Host(Service service, string id)
      {
         return (HostSystem)service.Find("HostSystem", id);
      }

      public static Vmomi.Profile.Profile HostProfile(Service service, int index)
      {
         return service.ServiceInstance.RetrieveContent().HostProfileManager.GetProfile()[index];
      }

      public static RemoteImageProfile ImageProfile(string name)
      {
         // Vendor and VIB list are fixed, so two profiles made with the same name carry the same
         // data and the same Uid.
         return new RemoteImageProfile(new RbdApi.ImagefactoryPkgImageProfile
         {
            name = name, vendor = "Example", profileId = name + "-id", acceptanceLevel = "partner",
            viblist = new[] { new RbdApi.ImagefactoryPkgVibPackageSpec { guid = "g1", name = "base", vendor = "Example", version = "1.0" } }
         });
      }

      public static RbdApi.RulePattern[] Pattern(string attribute, string pattern)
      {
         // A one-element pattern list of type "none".
         return new[] { new RbdApi.RulePattern { attribute = attribute, type = "none", pattern = pattern } };
      }
   }
}

namespace Tests
{
   /// <summary>
   /// The base of every test class: whichever test runs first, messages are recorded in Dialogs.Shown, not shown.
   /// </summary>
   public abstract class SilentDialogs
   {
      static SilentDialogs()
      {
         VpxClientCommon.Util.Dialogs.Silent = true;
      }
   }

   /// <summary>
   /// The plug-in loaded the way the host stand-in loads it: every server of a fresh inventory logged in.
   /// </summary>
   sealed class PluginRun : IDisposable
   {
      public readonly Service Service;
      public readonly VIApp App = new VIApp();
      public readonly autodeploy.autoDeployPlugin Plugin = new autodeploy.autoDeployPlugin();
      public readonly autodeploy.pvMainPXE View;
      public readonly string CfgDir;

      /// <summary>
      /// The config directory is set before Load so the plug-in uses it; the constructor then waits
      /// until the three PXE hosts are loaded and refreshes the list so the rows exist.
      /// </summary>
      public PluginRun(string cfgDir = null)
      {
         Service = Support.LoadServer();
         App.Servers.AddRange(ServiceManager.LoginAll());
         CfgDir = autodeploy.Settings.cfgDir = cfgDir ?? Support.TempDir();
         Plugin.Load(App);
         View = (autodeploy.pvMainPXE)App.Views[0].Value;
         Support.WaitFor(() => VCenter.hosts.Count == 3);
         View.RefreshHosts();
      }

      public autodeploy.VCenter VCenter
      {
         // Read from Globals on each access, so it is always the plug-in's current object for this
         // server.
         get { return autodeploy.Globals.vCenter[Service.ServerUuid]; }
      }

      public pxeHostSystem Host(string name)
      {
         // Gives null when no host has that name.
         return VCenter.hosts.Find(h => h.GetName() == name);
      }

      public string[] HostRows()
      {
         // Each row becomes its name plus the state column, sorted so comparisons do not depend on
         // list order.
         return View.lvHosts.Items.Cast<System.Windows.Forms.ListViewItem>().Select(i => i.Text + " " + i.SubItems[2].Text).OrderBy(s => s).ToArray();
      }

      public void Dispose()
      {
         Plugin.Unload();
      }
   }
}
