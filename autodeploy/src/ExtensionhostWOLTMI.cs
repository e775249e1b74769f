/*
 * Provides a menu item that sends a Wake-on-LAN request for the host selected in the client. The
 * constructor stores the parent plugin and the extension whose Context holds the current
 * selection. OnClick and OnPaint both look up the first selected object against each VCenter in
 * Globals.vCenter in turn, and the first server where the lookup succeeds is used. OnClick then
 * collects the MAC addresses of that host's physical NICs that support wake on LAN and asks the
 * host to send the packet. OnPaint enables the item only when that host is not disconnected.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using EvteTo.VIClient.Plugins2;
using VirtualInfrastructure;
using Vmomi.Host;
using Vmomi;
using VpxClientCommon.Util;

namespace autodeploy
{
   public partial class ExtensionhostWOLTMI : ToolStripMenuItem
   {
      const string BASE_NAME = "Plugin MI : {0}";
      public static VIApp VI_APP;
      private autoDeployPlugin ParentPlugin;
      /// <summary>
      /// Set only through Init. Its Context.Object is read on every click and paint to find the
      /// selected host.
      /// </summary>
      private EvteTo.VIClient.Plugins2.Extension _associatedExtension;

      public ExtensionhostWOLTMI()
      {
         InitializeComponent();
      }

      public ExtensionhostWOLTMI(System.ComponentModel.IContainer container)
      {
         ///
         /// Required for Windows.Forms Class Composition Designer support
         ///
         container.Add(this);

         InitializeComponent();
      }

      /// <summary>
      /// Init must run before Name is read from the extension. Name and Text are both set to the
      /// extension's name, so the menu shows that name.
      /// </summary>
      public ExtensionhostWOLTMI(EvteTo.VIClient.Plugins2.Extension extension, autoDeployPlugin lplugin)
      {
         //
         // Required for Windows Form Designer support
         //
         InitializeComponent();

         ParentPlugin = lplugin;

         Init(extension);
         this.Name = extension.Name;
         this.Text = this.Name;
      }

      protected override void OnClick(EventArgs e)
      {
         base.OnClick(e);

         // A missing extension, context or selection is logged with the menu name, and nothing is
         // sent.
         if ((_associatedExtension == null) || (_associatedExtension.Context == null) || (_associatedExtension.Context.Object == null))
         {
            Globals.log.ErrorFormat("no associated extension on menu {0}", this.Name );
            return;
         }
         if (_associatedExtension.Context.Object is IList)
         {
            IList ContextObject = (IList)_associatedExtension.Context.Object;
            // Only the first element of the selection list is used, so a multi-host selection acts
            // on one host.
            if (ContextObject[0] is EvteTo.VIClient.Plugins2.ManagedObjectReference)
            {
                // Tries each known vCenter in turn. A reference that belongs to another server
                // fails in the conversion or the cast and falls through to the catch below.
                foreach (VCenter vCenterServer in Globals.vCenter.Values)
                {
                    try
                    {
                        VirtualInfrastructure.ManagedObject host = ManagedObjectReferenceImpl.ToManagedObject((EvteTo.VIClient.Plugins2.ManagedObjectReference)ContextObject[0], vCenterServer.Service);
                        // Throws InvalidCastException when the object is not a host, which the
                        // catch below logs before the next server is tried.
                        HostSystem hostObj = (HostSystem)host;

                        WakeOnLanConfigArray wakeOnLanArray = new WakeOnLanConfigArray();
                        WakeOnLanConfig wakeOnLan = new WakeOnLanConfig();
                        wakeOnLan.MacAddress = new StringArray();
                        // Only NICs reporting WakeOnLanSupported add their MAC, so a host with
                        // three NICs where one supports it yields one address.
                        foreach (PhysicalNic nic in hostObj.GetConfig().Network.Pnic)
                        {
                           if (nic.WakeOnLanSupported)
                           {
                              wakeOnLan.MacAddress.Append(nic.Mac);
                           }
                        }
                        wakeOnLan.BroadcastAddress = "255.255.255.255";

                        // The warning does not stop execution; the config is still appended and
                        // sent.
                        if (wakeOnLan.MacAddress.Count == 0)
                        {
                           Dialogs.ShowWarning("WOL not supported from this host", "Wake on Line");
                        }
                        wakeOnLanArray.Append(wakeOnLan);

                        hostObj.SendWakeOnLanPacket(wakeOnLanArray);

                        // Stops after the first server where the whole sequence succeeded.
                        return;
                     }
                     catch (Exception exc)
                     {
                         // Logs the failure and moves on to the next vCenter.
                         Globals.LogException(exc);
                     }
                  }
               }
         }
      }

      /// <summary>
      /// Recomputes Enabled on every paint, so the item follows the host's current connection
      /// state.
      /// </summary>
      protected override void OnPaint(PaintEventArgs e)
      {
         base.OnPaint(e);

         try
         {
             // A null extension or context throws here and lands in the outer catch, which
             // disables the item.
             if (_associatedExtension.Context.Object is IList)
             {
                 IList ContextObject = (IList)_associatedExtension.Context.Object;
                 if (ContextObject[0] is EvteTo.VIClient.Plugins2.ManagedObjectReference)
                 {
                     foreach (VCenter vCenterServer in Globals.vCenter.Values)
                     {
                        try
                        {
                            VirtualInfrastructure.ManagedObject host = ManagedObjectReferenceImpl.ToManagedObject((EvteTo.VIClient.Plugins2.ManagedObjectReference)ContextObject[0], vCenterServer.Service);
                            // Any connection state other than disconnected enables the item.
                            this.Enabled = ((HostSystem)host).GetRuntime().ConnectionState != HostSystem.ConnectionState.disconnected;
                            return;
                        }
                        catch
                        {
                        }
                     }
                 }
                 // Reached when the first element is not a managed object reference or no vCenter
                 // could resolve it.
                 this.Enabled = false;
             }
         }
         catch
         {
            // Any failure outside the per-server loop disables the item.
            this.Enabled = false;
         }
      }

      /// <summary>
      /// A null extension leaves the field unchanged.
      /// </summary>
      void Init(EvteTo.VIClient.Plugins2.Extension extension)
      {
         if (extension != null)
         {
            _associatedExtension = extension;
         }
      }
   }
}
