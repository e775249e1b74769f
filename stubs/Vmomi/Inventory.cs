// Stand-in for the management server's inventory objects (folders, datacenters, compute resources, hosts,
// host options, NICs, firmware backup, host profiles) as its client SDK shows them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VirtualInfrastructure;
using VmomiSupport;
using Vmomi.Host;
using Vmomi.Option;

namespace Vmomi
{
   public class DataArray<T> : List<T>
   {
      public void Append(T item)
      {
         Add(item);
      }

      internal A CopyAs<A>() where A : DataArray<T>, new()
      {
         A copy = new A();
         copy.AddRange(this);
         return copy;
      }
   }

   public class StringArray : DataArray<string> { }
   public class ManagedEntityArray : DataArray<ManagedEntity> { }
   public class HostSystemArray : DataArray<HostSystem> { }

   /// <summary>
   /// An inventory object with a name and a place in the tree; Children holds what its traversal
   /// property (ChildProperty) leads to.
   /// </summary>
   public class ManagedEntity : ManagedObject
   {
      public string Name { get; set; }
      public ManagedEntity Parent { get; internal set; }
      internal readonly List<ManagedEntity> Children = new List<ManagedEntity>();

      public ManagedEntity(Service service, string wsdlTypeName, string id, string name)
         : base(service, wsdlTypeName, id)
      {
         Name = name;
      }

      internal virtual string ChildProperty { get { return null; } }

      internal List<ManagedEntity> Related(string property)
      {
         // Only the single property named by ChildProperty leads anywhere. Any other path, such as
         // a datacenter's other folders, yields an empty list here, whereas the real server
         // follows whichever reference property a traversal spec names.
         lock (Service.Sync)
            return property == ChildProperty ? Children.ToList() : new List<ManagedEntity>();
      }

      /// <summary>A property's value as text, compared by the property collector to see changes.</summary>
      internal virtual string PropertyText(string property)
      {
         // Only name has a value on a plain entity, and on a host so do runtime and config. Every
         // other property reads as null here, so a property collector reports it as null where the
         // real server would give the property's value.
         return property == "name" ? Name : null;
      }
   }

   public class Folder : ManagedEntity
   {
      public Folder(Service service, string id, string name) : base(service, "Folder", id, name) { }

      internal override string ChildProperty { get { return "childEntity"; } }

      public ManagedEntityArray GetChildEntity()
      {
         ManagedEntityArray children = new ManagedEntityArray();
         children.AddRange(Related(ChildProperty));
         return children;
      }
   }

   public class Datacenter : ManagedEntity
   {
      public Datacenter(Service service, string id, string name) : base(service, "Datacenter", id, name) { }

      internal override string ChildProperty { get { return "hostFolder"; } }

      public Folder GetHostFolder()
      {
         return (Folder)Related(ChildProperty).FirstOrDefault();
      }
   }

   public class ComputeResource : ManagedEntity
   {
      public ComputeResource(Service service, string wsdlTypeName, string id, string name) : base(service, wsdlTypeName, id, name) { }

      internal override string ChildProperty { get { return "host"; } }

      public HostSystemArray GetHost()
      {
         HostSystemArray hosts = new HostSystemArray();
         hosts.AddRange(Related(ChildProperty).Cast<HostSystem>());
         return hosts;
      }
   }

   public class ClusterComputeResource : ComputeResource
   {
      public ClusterComputeResource(Service service, string id, string name) : base(service, "ClusterComputeResource", id, name) { }
   }

   /// <summary>
   /// A host. Change it through Service.ChangeHost so that property collectors see the change.
   /// </summary>
   public class HostSystem : ManagedEntity
   {
      public enum ConnectionState { connected, disconnected, notResponding }

      public ConnectionState State;
      /// <summary>vendor, model, serial, uuid, mac, ipv4, hostname, domain, asset, oemstring.</summary>
      public readonly Dictionary<string, string> Attributes = new Dictionary<string, string>();
      public readonly OptionValueArray Options = new OptionValueArray();
      public readonly PhysicalNicArray Nics = new PhysicalNicArray();
      /// <summary>Every wake-on-LAN request this host was asked to send, in order.</summary>
      public readonly List<WakeOnLanConfig> WakeOnLanSent = new List<WakeOnLanConfig>();
      public readonly ConfigManager ConfigManager;
      /// <summary>True for a host that reports no configuration yet: GetConfig gives null.</summary>
      public bool ConfigUnset;

      public HostSystem(Service service, string id, string name)
         : base(service, "HostSystem", id, name)
      {
         ConfigManager = new ConfigManager(this);
      }

      public ConfigInfo GetConfig()
      {
         lock (Service.Sync)
            return ConfigUnset ? null : new ConfigInfo { Option = Options.CopyAs<OptionValueArray>(), Network = new NetworkInfo { Pnic = Nics.CopyAs<PhysicalNicArray>() } };
      }

      public RuntimeInfo GetRuntime()
      {
         return new RuntimeInfo { ConnectionState = State };
      }

      public void SendWakeOnLanPacket(WakeOnLanConfigArray wakeOnLanConfig)
      {
         lock (WakeOnLanSent)
            WakeOnLanSent.AddRange(wakeOnLanConfig);
      }

      internal override string PropertyText(string property)
      {
         switch (property)
         {
            case "runtime":
               return State.ToString();
            case "config":
               lock (Service.Sync)
                  return string.Join(Environment.NewLine, Options.Select(o => "option " + o.Key + "=" + o.Value)
                     .Concat(Nics.Select(n => "nic " + n.Device + " " + n.Mac + " wol=" + n.WakeOnLanSupported)));
            default:
               return base.PropertyText(property);
         }
      }
   }
}

namespace Vmomi.Option
{
   public class OptionValue
   {
      public string Key { get; set; }
      public object Value { get; set; }
   }

   public class OptionValueArray : DataArray<OptionValue> { }
}

namespace Vmomi.Host
{
   public class PhysicalNic
   {
      public string Device { get; set; }
      public string Mac { get; set; }
      public bool WakeOnLanSupported { get; set; }
   }

   public class PhysicalNicArray : DataArray<PhysicalNic> { }

   public class NetworkInfo
   {
      public PhysicalNicArray Pnic { get; set; }
   }

   public class ConfigInfo
   {
      public OptionValueArray Option { get; set; }
      public NetworkInfo Network { get; set; }
   }

   public class RuntimeInfo
   {
      public HostSystem.ConnectionState ConnectionState { get; set; }
   }

   public class WakeOnLanConfig
   {
      public StringArray MacAddress { get; set; }
      public string BroadcastAddress { get; set; }
   }

   public class WakeOnLanConfigArray : DataArray<WakeOnLanConfig> { }

   public class ConfigManager
   {
      readonly HostSystem host;
      readonly FirmwareSystem firmwareSystem;

      internal ConfigManager(HostSystem host)
      {
         this.host = host;
         firmwareSystem = new FirmwareSystem(host);
      }

      /// <summary>Only a connected host offers its firmware system.</summary>
      public FirmwareSystem FirmwareSystem
      {
         get { return host.State == HostSystem.ConnectionState.connected ? firmwareSystem : null; }
      }
   }

   public class FirmwareSystem
   {
      readonly HostSystem host;

      internal FirmwareSystem(HostSystem host)
      {
         this.host = host;
      }

      /// <summary>
      /// Writes the host's configuration bundle (options, NICs, attributes) under the temp folder and
      /// returns the bundle's file URL.
      /// </summary>
      public string BackupConfiguration()
      {
         // Writes a plain-text summary to a local temp file and returns its file URL. The real
         // firmware system instead has the host produce a configuration bundle archive and returns
         // an HTTP URL from which to download it.
         string dir = Path.Combine(Path.GetTempPath(), "configBundles", host.ServerUuid);
         Directory.CreateDirectory(dir);
         string file = Path.Combine(dir, "configBundle-" + host.Name + ".txt");
         List<string> lines = new List<string> { "host " + host.Name + " " + host.Id, "runtime " + host.PropertyText("runtime"), host.PropertyText("config") };
         lock (host.Service.Sync)
            lines.AddRange(host.Attributes.Select(a => "attribute " + a.Key + "=" + a.Value));
         File.WriteAllLines(file, lines);
         return new Uri(file).AbsoluteUri;
      }
   }
}

namespace Vmomi.Profile
{
   /// <summary>
   /// One answer a host profile needs per host: Kind "ip" (address and subnet mask) or "mac".
   /// </summary>
   public class AnswerPath
   {
      public string Path { get; set; }
      public string PolicyId { get; set; }
      public bool Mandatory { get; set; }
      public string Kind { get; set; }
   }

   public class Profile : ManagedObject
   {
      public string Name { get; set; }
      public readonly List<AnswerPath> AnswerPaths = new List<AnswerPath>();

      public Profile(Service service, string id, string name) : base(service, "HostProfile", id)
      {
         Name = name;
      }

      public string Guid
      {
         get { return ToGuid(ServerUuid, WsdlTypeName, Id); }
      }
   }

   public class ProfileArray : DataArray<Profile> { }

   public class HostProfileManager
   {
      internal readonly List<Profile> Profiles = new List<Profile>();

      public ProfileArray GetProfile()
      {
         ProfileArray profiles = new ProfileArray();
         lock (Profiles)
            profiles.AddRange(Profiles);
         return profiles;
      }
   }
}
