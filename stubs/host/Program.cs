// Stand-in for the desktop client: loads the inventory, logs in to every server, starts the plug-in and shows
// its views beside a host list of its own, whose context menu holds the plug-in's host menu items.
// Usage: AutodeployHost.exe [inventory.xml] [--screenshot file.png --exit-after seconds]
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using EvteTo.VIClient.Plugins2;
using Vmomi;
using VmomiSupport;

namespace AutodeployHost
{
   static class Program
   {
      [STAThread]
      static void Main(string[] args)
      {
         string inventory = null, screenshot = null;
         int exitAfter = 0;
         for (int i = 0; i < args.Length; i++)
            if (args[i] == "--screenshot")
               screenshot = args[++i];
            else if (args[i] == "--exit-after")
               exitAfter = int.Parse(args[++i]);
            else
               inventory = args[i];

         ServiceManager.LoadInventory(inventory);
         VIApp app = new VIApp();
         app.Servers.AddRange(ServiceManager.LoginAll());
         Plugin plugin = new autodeploy.autoDeployPlugin();
         plugin.Load(app);
         Application.Run(new HostForm(app, screenshot, exitAfter));
         plugin.Unload();
      }
   }

   class HostForm : Form
   {
      readonly VIApp app;
      readonly ListView hosts = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };

      public HostForm(VIApp app, string screenshot, int exitAfter)
      {
         this.app = app;
         Text = "Client";
         Size = new Size(1100, 600);
         hosts.Columns.Add("Host", 160);
         hosts.Columns.Add("Server", 160);
         // The list is filled once, so hosts added or removed later are not shown, unlike the
         // client's own inventory.
         foreach (Service service in ServiceManager.Services.Values)
            foreach (VirtualInfrastructure.ManagedObject mo in new List<VirtualInfrastructure.ManagedObject>(service.ManagedObjects.Values))
               if (mo is HostSystem)
                  hosts.Items.Add(new ListViewItem(new[] { ((HostSystem)mo).Name, new Uri(service.Url).Host }) { Tag = mo });
         hosts.MouseUp += ShowHostMenu;

         TabControl views = new TabControl { Dock = DockStyle.Fill };
         foreach (KeyValuePair<string, Control> view in app.Views)
         {
            TabPage page = new TabPage(view.Key);
            page.Controls.Add(view.Value);
            views.TabPages.Add(page);
         }
         SplitContainer split = new SplitContainer { Dock = DockStyle.Fill };
         split.Panel1.Controls.Add(hosts);
         split.Panel2.Controls.Add(views);
         Controls.Add(split);
         split.SplitterDistance = 330;

         if (exitAfter > 0)
         {
            Timer timer = new Timer { Interval = exitAfter * 1000 };
            timer.Tick += delegate
            {
               timer.Stop();
               if (screenshot != null)
                  using (Bitmap bitmap = new Bitmap(Width, Height))
                  {
                     using (Graphics graphics = Graphics.FromImage(bitmap))
                        graphics.CopyFromScreen(Location, Point.Empty, Size);
                     bitmap.Save(screenshot, ImageFormat.Png);
                  }
               Close();
            };
            timer.Start();
         }
      }

      void ShowHostMenu(object sender, MouseEventArgs e)
      {
         ListViewItem item = hosts.GetItemAt(e.X, e.Y);
         if (e.Button != MouseButtons.Right || item == null)
            return;
         ContextMenuStrip menu = new ContextMenuStrip();
         menu.Items.AddRange(app.CreateHostMenu((HostSystem)item.Tag).ToArray());
         menu.Show(hosts, e.Location);
      }
   }
}
