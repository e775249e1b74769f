/*
 * The client's plug-in entry point. Load prepares a settings folder and file logging, then tries
 * every server the client is logged in to. Servers that have the deploy extension are kept in
 * Globals.vCenter by GUID, and one ImageBuilder is built over their service contents. It then
 * starts each server's property monitor, fills the main view, and registers the view and a host
 * menu item. Unload disconnects the kept servers and empties the table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using EvteTo.VIClient.Plugins2;
using EvteTo.net.ImageBuilder;

namespace autodeploy
{
   /// <summary>
   /// The plug-in the client starts: connects to every server the client is logged in to that has the
   /// deploy extension, and gives the client the main view and the host menu item.
   /// </summary>
   public class autoDeployPlugin : Plugin
   {
      pvMainPXE pvMain;

      public void Load(VIApp app)
      {
         // Stored before any menu item exists, because the menu items are created later through
         // the lambda registered at the end.
         ExtensionhostWOLTMI.VI_APP = app;
         // A folder already chosen earlier is kept; only an unset one defaults to an autodeploy
         // folder under the user's application data.
         if (Settings.cfgDir == null)
            Settings.cfgDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "autodeploy");
         // CreateDirectory does nothing when the folder already exists, so a repeated Load is
         // harmless here.
         Directory.CreateDirectory(Settings.cfgDir);
         // Appenders are added only when nothing has configured this assembly's repository, so a
         // second Load does not write every line twice.
         if (!LogManager.GetRepository(typeof(autoDeployPlugin).Assembly).Configured)
         {
            PatternLayout layout = new PatternLayout("%date [%thread] %-5level %message%newline");
            FileAppender file = new FileAppender { File = Path.Combine(Settings.cfgDir, "autodeploy.log"), Layout = layout };
            // A log4net FileAppender opens its file only after ActivateOptions.
            file.ActivateOptions();
            BasicConfigurator.Configure(LogManager.GetRepository(typeof(autoDeployPlugin).Assembly), new ConsoleAppender { Layout = layout }, file);
         }
         Globals.log = LogManager.GetLogger(typeof(autoDeployPlugin));

         pvMain = new pvMainPXE();
         Dictionary<string, Vmomi.ServiceInstanceContent> contents = new Dictionary<string, Vmomi.ServiceInstanceContent>();
         // The index is passed along with the server, so each VCenter knows its position in
         // app.Servers.
         for (int i = 0; i < app.Servers.Count; i++)
         {
            try
            {
               VCenter vc = new VCenter(i, app, app.Servers[i], pvMain);
               if (!vc.valid)
               {
                  Globals.log.InfoFormat("{0} left out: no deploy extension", app.Servers[i].ServiceUrl);
                  continue;
               }
               // A server that reports a GUID already in the table replaces the earlier entry.
               Globals.vCenter[vc.GUID] = vc;
               contents[vc.GUID] = vc.serviceInstanceContent;
            }
            catch (Exception e)
            {
               // A failing server is logged and skipped, so one bad connection does not stop the
               // others from loading.
               Globals.log.ErrorFormat("{0} left out: {1}", app.Servers[i].ServiceUrl, e.Message);
            }
         }
         // Built after the loop so it sees every kept server; with no servers it gets an empty
         // table.
         Globals.imageBuilder = new ImageBuilder(contents);
         foreach (VCenter vc in Globals.vCenter.Values)
            vc.startVCenterPropMonitor();
         pvMain.RefreshView();

         app.Views.Add(new KeyValuePair<string, Control>("Auto Deploy", pvMain));
         // The lambda makes a fresh menu item for each extension the client passes in.
         app.HostMenuItems.Add(new KeyValuePair<string, Func<Extension, ToolStripMenuItem>>("Wake on LAN", extension => new ExtensionhostWOLTMI(extension, this)));
      }

      public void Unload()
      {
         foreach (VCenter vc in Globals.vCenter.Values)
            vc.Disconnect();
         Globals.vCenter.Clear();
      }
   }
}
