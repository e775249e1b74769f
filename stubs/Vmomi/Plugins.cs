// Stand-in for the desktop client's plug-in API: what the client hands a plug-in (servers it is logged in
// to, extensions with their context) and what a plug-in gives the client (main views, host menu items).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using VirtualInfrastructure;

namespace EvteTo.VIClient.Plugins2
{
   public interface ManagedObjectReference
   {
      string Id { get; set; }
      string ServerUuid { get; set; }
      string WsdlTypeName { get; set; }
   }

   internal class MoRef : ManagedObjectReference
   {
      public string Id { get; set; }
      public string ServerUuid { get; set; }
      public string WsdlTypeName { get; set; }

      public MoRef(ManagedObject mo)
      {
         Id = mo.Id;
         ServerUuid = mo.ServerUuid;
         WsdlTypeName = mo.WsdlTypeName;
      }
   }

   public class UserSession
   {
      public string SessionCookie { get; set; }
      public string UserName { get; set; }
   }

   public class ServerInfo
   {
      public string ServiceUrl { get; set; }
      public ManagedObjectReference ServiceInstance { get; set; }
      public UserSession UserSession { get; set; }
   }

   public class ExtensionContext
   {
      public object Object { get; set; }
   }

   /// <summary>
   /// An extension: as registered on a server (Name is its key; servers, task, event and resource lists)
   /// and as handed to a plug-in's menu item (Name is the item's name, Context the selected objects).
   /// </summary>
   public class Extension
   {
      public string Name { get; set; }
      public ExtensionContext Context { get; set; }
      public Vmomi.Extension.ExtensionServerInfoArray Server { get; set; }
      public Vmomi.Extension.TaskTypeInfoArray TaskList { get; set; }
      public Vmomi.Extension.EventTypeInfoArray EventList { get; set; }
      public Vmomi.Extension.ResourceInfoArray ResourceList { get; set; }

      public Extension()
      {
         Server = new Vmomi.Extension.ExtensionServerInfoArray();
         EventList = new Vmomi.Extension.EventTypeInfoArray();
         ResourceList = new Vmomi.Extension.ResourceInfoArray();
      }

      internal Extension Copy()
      {
         Extension copy = (Extension)MemberwiseClone();
         copy.Server = Server.CopyAs<Vmomi.Extension.ExtensionServerInfoArray>();
         copy.TaskList = TaskList == null ? null : TaskList.CopyAs<Vmomi.Extension.TaskTypeInfoArray>();
         copy.EventList = EventList.CopyAs<Vmomi.Extension.EventTypeInfoArray>();
         copy.ResourceList = ResourceList.CopyAs<Vmomi.Extension.ResourceInfoArray>();
         return copy;
      }
   }

   /// <summary>
   /// What the client calls on a plug-in: Load when it starts the plug-in, Unload when it stops it.
   /// </summary>
   public interface Plugin
   {
      void Load(VIApp app);
      void Unload();
   }

   /// <summary>
   /// The client as a plug-in sees it. The plug-in adds its main views (title, control) and host
   /// context-menu item factories (item name, factory); the client shows the views and, for a host,
   /// builds the items with CreateHostMenu.
   /// </summary>
   public class VIApp
   {
      public readonly List<ServerInfo> Servers = new List<ServerInfo>();
      public readonly List<KeyValuePair<string, Control>> Views = new List<KeyValuePair<string, Control>>();
      public readonly List<KeyValuePair<string, Func<Extension, ToolStripMenuItem>>> HostMenuItems = new List<KeyValuePair<string, Func<Extension, ToolStripMenuItem>>>();

      /// <summary>
      /// One item per registered factory, each given an extension whose context is the list holding a
      /// reference to the host.
      /// </summary>
      public List<ToolStripMenuItem> CreateHostMenu(ManagedObject host)
      {
         List<ToolStripMenuItem> items = new List<ToolStripMenuItem>();
         foreach (KeyValuePair<string, Func<Extension, ToolStripMenuItem>> item in HostMenuItems)
            items.Add(item.Value(new Extension { Name = item.Key, Context = new ExtensionContext { Object = new ArrayList { new MoRef(host) } } }));
         return items;
      }
   }
}
