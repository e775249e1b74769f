// Stand-in for the management server's client SDK core (VmomiSupport, VirtualInfrastructure): the service
// registry, login, the in-memory inventory loaded from the data file, and the methods that change it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using EvteTo.VIClient.Plugins2;
using Vmomi;
using Vmomi.Host;
using Vmomi.Option;
using VirtualInfrastructure;

namespace VirtualInfrastructure
{
   /// <summary>
   /// Any object living on a server; its guid (server uuid, type name, id) keys Service.ManagedObjects and is also
   /// its Suid, the id that tells it apart from every other object of any server.
   /// </summary>
   public class ManagedObject
   {
      public readonly VmomiSupport.Service Service;
      public string Id { get; private set; }
      public string ServerUuid { get; private set; }
      public string Suid { get { return ToGuid(ServerUuid, WsdlTypeName, Id); } }
      public string WsdlTypeName { get; private set; }

      public ManagedObject(VmomiSupport.Service service, string wsdlTypeName, string id)
      {
         Service = service;
         ServerUuid = service.ServerUuid;
         WsdlTypeName = wsdlTypeName;
         Id = id;
      }

      public static string ToGuid(string serverUuid, string wsdlTypeName, string id)
      {
         return serverUuid + "/" + wsdlTypeName + "/" + id;
      }
   }
}

namespace VirtualInfrastructure.Exceptions
{
   public class RequestTimedOut : Exception
   {
      public RequestTimedOut() : base("The request timed out") { }
   }
}

namespace VmomiSupport
{
   /// <summary>
   /// Kept for the shared update manager a client may switch on; the stand-in only records its settings.
   /// </summary>
   public class UpdatesManager
   {
      public Vmomi.Core.PropertyCollector PropertyCollector { get; set; }
      public bool Enabled { get; set; }
   }

   /// <summary>
   /// One management server: its inventory and its sessions. Inventory changes go through AddHost,
   /// RemoveHost and ChangeHost, which wake every blocked WaitForUpdates.
   /// </summary>
   public class Service
   {
      public string Url { get; private set; }
      public string ServerUuid { get; private set; }
      /// <summary>User named in the data file; Login uses it when no user is given.</summary>
      public string UserName { get; private set; }
      public readonly Dictionary<string, ManagedObject> ManagedObjects = new Dictionary<string, ManagedObject>();
      public readonly UpdatesManager UpdatesManager = new UpdatesManager();
      public ServiceInstance ServiceInstance { get; private set; }
      /// <summary>Milliseconds a WaitForUpdates may block before RequestTimedOut; negative waits forever.</summary>
      public int RequestTimeout = Timeout.Infinite;
      /// <summary>Raised by every inventory change.</summary>
      public long Version { get; private set; }
      internal readonly object Sync = new object();
      internal readonly Dictionary<string, string> Sessions = new Dictionary<string, string>();
      internal Vmomi.ServiceManagement.Session CurrentSession;

      internal Service(XElement x)
      {
         Url = new Uri((string)x.Attribute("url")).AbsoluteUri;
         ServerUuid = (string)x.Attribute("uuid");
         UserName = (string)x.Attribute("user");
         ServiceInstance = new ServiceInstance(this, (Folder)Parse(x.Element("rootFolder"), null));
         Register(ServiceInstance);
         ServiceInstanceContent c = ServiceInstance.RetrieveContent();
         foreach (XElement s in x.Elements("setting"))
            c.Setting.Settings.Append(new OptionValue { Key = (string)s.Attribute("key"), Value = (string)s.Attribute("value") });
         foreach (XElement e in x.Elements("extension"))
            c.ExtensionManager.UpdateExtension(new Extension { Name = (string)e.Attribute("key") });
         foreach (XElement p in x.Elements("hostProfile"))
         {
            Vmomi.Profile.Profile profile = new Vmomi.Profile.Profile(this, (string)p.Attribute("id"), (string)p.Attribute("name"));
            foreach (XElement a in p.Elements("answer"))
               profile.AnswerPaths.Add(new Vmomi.Profile.AnswerPath
               {
                  Path = (string)a.Attribute("path"),
                  PolicyId = (string)a.Attribute("policyId"),
                  Mandatory = (bool?)a.Attribute("mandatory") ?? false,
                  Kind = (string)a.Attribute("kind")
               });
            c.HostProfileManager.Profiles.Add(profile);
            Register(profile);
         }
      }

      /// <summary>
      /// Builds an entity from its element; child elements that carry an id are entities too.
      /// </summary>
      ManagedEntity Parse(XElement e, ManagedEntity parent)
      {
         string id = (string)e.Attribute("id"), name = (string)e.Attribute("name");
         ManagedEntity me;
         switch (e.Name.LocalName)
         {
            case "host":
               HostSystem h = new HostSystem(this, id, name);
               h.State = (HostSystem.ConnectionState)Enum.Parse(typeof(HostSystem.ConnectionState), (string)e.Attribute("state") ?? "connected");
               foreach (XElement o in e.Elements("option"))
                  h.Options.Append(new OptionValue { Key = (string)o.Attribute("key"), Value = (string)o.Attribute("value") });
               foreach (XElement n in e.Elements("nic"))
                  h.Nics.Append(new PhysicalNic { Device = (string)n.Attribute("device"), Mac = (string)n.Attribute("mac"), WakeOnLanSupported = (bool?)n.Attribute("wol") ?? false });
               foreach (XAttribute a in e.Elements("attributes").Attributes())
                  h.Attributes[a.Name.LocalName] = a.Value;
               me = h;
               break;
            case "datacenter": me = new Datacenter(this, id, name); break;
            case "cluster": me = new ClusterComputeResource(this, id, name); break;
            case "computeResource": me = new ComputeResource(this, "ComputeResource", id, name); break;
            default: me = new Folder(this, id, name); break;
         }
         me.Parent = parent;
         Register(me);
         foreach (XElement c in e.Elements().Where(c => c.Attribute("id") != null))
            me.Children.Add(Parse(c, me));
         return me;
      }

      void Register(ManagedObject mo)
      {
         ManagedObjects[ManagedObject.ToGuid(mo.ServerUuid, mo.WsdlTypeName, mo.Id)] = mo;
      }

      /// <summary>Looks an object up by type name and id, null when there is none.</summary>
      public ManagedObject Find(string wsdlTypeName, string id)
      {
         ManagedObject mo;
         lock (Sync)
            ManagedObjects.TryGetValue(ManagedObject.ToGuid(ServerUuid, wsdlTypeName, id), out mo);
         return mo;
      }

      /// <summary>Adds a host (built with new HostSystem(service, id, name)) to a folder or compute resource.</summary>
      public void AddHost(ManagedEntity parent, HostSystem host)
      {
         Change(delegate
         {
            parent.Children.Add(host);
            host.Parent = parent;
            Register(host);
         });
      }

      public void RemoveHost(HostSystem host)
      {
         Change(delegate
         {
            host.Parent.Children.Remove(host);
            host.Parent = null;
            ManagedObjects.Remove(ManagedObject.ToGuid(ServerUuid, host.WsdlTypeName, host.Id));
         });
      }

      /// <summary>Applies a change to a host (state, name, options, NICs, attributes) as one inventory change.</summary>
      public void ChangeHost(HostSystem host, Action<HostSystem> change)
      {
         Change(delegate { change(host); });
      }

      void Change(Action change)
      {
         lock (Sync)
         {
            change();
            Version++;
            Monitor.PulseAll(Sync);
         }
      }
   }

   /// <summary>
   /// The servers loaded from the data file, login, and the lookup a logged-in client uses.
   /// </summary>
   public static class ServiceManager
   {
      /// <summary>Loaded servers keyed by URL (e.g. https://vc1.example.test/sdk).</summary>
      public static readonly Dictionary<string, Service> Services = new Dictionary<string, Service>();

      /// <summary>
      /// Loads every server of the data file (default inventory.xml beside Stubs.dll), replacing servers of the
      /// same URL, and starts a deploy server for each server that has the extension com.evteto.rbd.
      /// </summary>
      public static List<Service> LoadInventory(string path = null)
      {
         if (path == null)
            path = Path.Combine(Path.GetDirectoryName(typeof(ServiceManager).Assembly.Location), "inventory.xml");
         List<Service> loaded = new List<Service>();
         foreach (XElement x in XDocument.Load(path).Root.Elements("server"))
         {
            Service service = new Service(x);
            lock (Services)
               Services[service.Url] = service;
            loaded.Add(service);
            Extension rbd = service.ServiceInstance.RetrieveContent().ExtensionManager.Stored("com.evteto.rbd");
            if (rbd != null)
               foreach (KeyValuePair<string, string> server in EvteTo.net.ImageBuilder.Rbd.RbdServer.Start(service))
                  rbd.Server.Append(new Vmomi.Extension.ExtensionServerInfo { Type = server.Key, Url = server.Value });
         }
         return loaded;
      }

      /// <summary>Opens a session on a loaded server, as the data file's user when none is given.</summary>
      public static ServerInfo Login(Service service, string userName = null)
      {
         string cookie = System.Guid.NewGuid().ToString();
         userName = userName ?? service.UserName;
         lock (service.Sync)
         {
            service.Sessions[cookie] = userName;
            service.CurrentSession = new Vmomi.ServiceManagement.Session(cookie, userName);
         }
         return new ServerInfo
         {
            ServiceUrl = service.Url,
            ServiceInstance = new MoRef(service.ServiceInstance),
            UserSession = new UserSession { SessionCookie = cookie, UserName = userName }
         };
      }

      /// <summary>Logs in to every loaded server, in load order.</summary>
      public static List<ServerInfo> LoginAll()
      {
         lock (Services)
            return Services.Values.Select(s => Login(s)).ToList();
      }

      public static Service GetService(Uri url, string sessionCookie)
      {
         Service service;
         lock (Services)
            service = Services[url.AbsoluteUri];
         lock (service.Sync)
            if (!service.Sessions.ContainsKey(sessionCookie))
               throw new UnauthorizedAccessException("No session " + sessionCookie + " on " + url);
         return service;
      }
   }
}
