// Stand-in for the rule-based deploy server: its state in memory, and its log and TFTP-boot downloads over HTTP on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;

namespace EvteTo.net.ImageBuilder.Rbd
{
   public class RbdServer
   {
      internal static readonly string[] Attributes = { "vendor", "model", "serial", "uuid", "mac", "ipv4", "hostname", "domain", "asset", "oemstring" };
      private static readonly Dictionary<string, RbdServer> _servers = new Dictionary<string, RbdServer>();

      internal readonly VmomiSupport.Service service;
      internal readonly RbdServiceContent content = new RbdServiceContent
      {
         ruleManager = Ref("RuleManager", "ruleManager"),
         pxeProfileManager = Ref("PxeProfileManager", "pxeProfileManager"),
         configurationManager = Ref("ConfigurationManager", "configurationManager"),
      };
      internal readonly Dictionary<string, RuleRuleMetadata> ruleMetadata = new Dictionary<string, RuleRuleMetadata>();
      internal readonly Dictionary<string, RuleRuleSpec> ruleSpecs = new Dictionary<string, RuleRuleSpec>();
      internal readonly Dictionary<string, RuleSetRuleSetSpec> ruleSets = new Dictionary<string, RuleSetRuleSetSpec>
      {
         { "working", new RuleSetRuleSetSpec { ruleList = new ManagedObjectReference[0] } },
         { "active", new RuleSetRuleSetSpec { ruleList = new ManagedObjectReference[0] } },
      };
      internal readonly Dictionary<string, PxeProfileSpec> pxeProfiles = new Dictionary<string, PxeProfileSpec>();
      /// <summary>Entity -> associated item (PXE profile, host profile or container), at most one per item kind.</summary>
      internal readonly List<KeyValuePair<ManagedObjectReference, ManagedObjectReference>> associations = new List<KeyValuePair<ManagedObjectReference, ManagedObjectReference>>();
      internal readonly Dictionary<string, string> options = new Dictionary<string, string>();
      private readonly List<string> _log = new List<string>();
      private readonly HttpListener _listener = new HttpListener();
      private int _nextId;

      private RbdServer(VmomiSupport.Service service)
      {
         this.service = service;
      }

      /// <summary>
      /// Starts a deploy server bound to the inventory of this management server; returns its (server type, URL) pairs.
      /// </summary>
      public static List<KeyValuePair<string, string>> Start(VmomiSupport.Service service)
      {
         TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
         probe.Start();
         string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
         probe.Stop();
         RbdServer server = new RbdServer(service);
         server._listener.Prefixes.Add(url);
         server._listener.Start();
         new Thread(server.Serve) { IsBackground = true, Name = "RbdServer " + url }.Start();
         lock (_servers) _servers[url + "rbd/"] = server;
         server.Log("started for " + service.ServerUuid);
         return new List<KeyValuePair<string, string>>
         {
            new KeyValuePair<string, string>("rbd", url + "rbd/"),
            new KeyValuePair<string, string>("logs", url + "logs"),
            new KeyValuePair<string, string>("www", url + "www/"),
         };
      }

      internal static RbdServer Attach(string url)
      {
         lock (_servers)
         {
            RbdServer server;
            if (!_servers.TryGetValue(url, out server)) throw new WebException("No deploy server at " + url, WebExceptionStatus.ConnectFailure);
            return server;
         }
      }

      private void Serve()
      {
         while (true)
         {
            HttpListenerContext ctx = _listener.GetContext();
            byte[] body = null;
            lock (this)
            {
               Log("GET " + ctx.Request.Url.PathAndQuery);
               if (ctx.Request.Url.AbsolutePath == "/logs")
                  body = Zip("rbd.log", _log);
               else if (ctx.Request.Url.AbsolutePath == "/www/rbd/deploy-tftp.zip")
                  body = Zip("boot.cfg", pxeProfiles.Select(p => p.Value.name + ":" + string.Concat(EntitiesOf(Ref("PxeProfile", p.Key)).Select(e => " " + e.type + "-" + e.Value))));
            }
            ctx.Response.StatusCode = body == null ? 404 : 200;
            if (body != null) ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
         }
      }

      private static byte[] Zip(string entry, IEnumerable<string> lines)
      {
         MemoryStream ms = new MemoryStream();
         using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
         using (StreamWriter writer = new StreamWriter(zip.CreateEntry(entry).Open()))
            foreach (string line in lines) writer.WriteLine(line);
         return ms.ToArray();
      }

      internal void Log(string line)
      {
         _log.Add(DateTime.Now.ToString("s") + " " + line);
      }

      internal ManagedObjectReference NewRef(string type)
      {
         return Ref(type, type.ToLowerInvariant() + "-" + ++_nextId);
      }

      internal static ManagedObjectReference Ref(string type, string value)
      {
         return new ManagedObjectReference { type = type, Value = value };
      }

      /// <summary>Deep copy, as a message crossing the wire.</summary>
      internal static T Copy<T>(T obj)
      {
         if (obj == null) return obj;
         MemoryStream ms = new MemoryStream();
         new BinaryFormatter().Serialize(ms, obj);
         ms.Position = 0;
         return (T)new BinaryFormatter().Deserialize(ms);
      }

      internal static T Find<T>(Dictionary<string, T> store, ManagedObjectReference moref)
      {
         T value;
         if (moref == null || !store.TryGetValue(moref.Value, out value)) throw new ArgumentException("Unknown object " + (moref == null ? "null" : moref.type + "-" + moref.Value));
         return value;
      }

      internal static void Replace<T>(Dictionary<string, T> store, ManagedObjectReference moref, T value)
      {
         Find(store, moref);
         store[moref.Value] = Copy(value);
      }

      /// <summary>Item kind: PXE profile, host profile, or a container (folder, cluster, datacenter) the host goes to.</summary>
      internal static string Kind(string type)
      {
         return type == "PxeProfile" || type == "HostProfile" ? type : "container";
      }

      internal bool Resolves(ManagedObjectReference item)
      {
         return item.type == "PxeProfile" ? pxeProfiles.ContainsKey(item.Value) : service.Find(item.type, item.Value) != null;
      }

      internal Dictionary<string, string> HostAttributes(ManagedObjectReference host)
      {
         Vmomi.HostSystem obj = (Vmomi.HostSystem)service.Find("HostSystem", host.Value);
         if (obj == null) throw new ArgumentException("Unknown host " + host.Value);
         return obj.Attributes;
      }

      /// <summary>A rule matches when each of its patterns matches the host's attribute; no patterns match every host.</summary>
      internal bool Matches(RuleRuleSpec spec, Dictionary<string, string> attributes)
      {
         string value;
         return spec.patternList == null || spec.patternList.All(p => attributes.TryGetValue(p.attribute, out value) && PatternMatches(p, value));
      }

      private static bool PatternMatches(RulePattern p, string value)
      {
         int dash = p.pattern.IndexOf('-');
         if (p.attribute == "ipv4" && dash > 0)
            return Ip(p.pattern.Substring(0, dash)) <= Ip(value) && Ip(value) <= Ip(p.pattern.Substring(dash + 1));
         return string.Equals(p.pattern, value, StringComparison.OrdinalIgnoreCase);
      }

      private static uint Ip(string address)
      {
         byte[] b = IPAddress.Parse(address.Trim()).GetAddressBytes();
         return (uint)(b[0] << 24 | b[1] << 16 | b[2] << 8 | b[3]);
      }

      internal IEnumerable<ManagedObjectReference> EntitiesOf(ManagedObjectReference item)
      {
         return associations.Where(a => a.Value.Equals(item)).Select(a => a.Key);
      }

      internal ManagedObjectReference Associated(ManagedObjectReference entity, string kind)
      {
         return associations.Where(a => a.Key.Equals(entity) && Kind(a.Value.type) == kind).Select(a => a.Value).FirstOrDefault();
      }

      /// <summary>Replaces the entity's item of that kind (none when item is null).</summary>
      internal void Associate(ManagedObjectReference entity, string kind, ManagedObjectReference item)
      {
         associations.RemoveAll(a => a.Key.Equals(entity) && Kind(a.Value.type) == kind);
         if (item != null) associations.Add(new KeyValuePair<ManagedObjectReference, ManagedObjectReference>(Copy(entity), Copy(item)));
      }
   }
}
