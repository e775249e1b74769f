/*
 * Runs one pass through the image-profile and deploy-rule client APIs against the first service of
 * an inventory, printing each result to the console. The first half connects a depot, clones a
 * profile with one extra package and exports it as a bundle. The second half builds a deploy-rule
 * client, activates rules that use the cloned profile, then tests and repairs a host's compliance.
 * Files go to one temporary folder, which is shared by the bundle export, the rule client and the
 * log download.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvteTo.net.ImageBuilder;
using EvteTo.net.ImageBuilder.Types;
using EvteTo.net.RBDAutomation;
using EvteTo.net.RBDAutomation.Types;
using EvteTo.VIClient.Plugins2;
using Vmomi;
using VmomiSupport;
using RbdApi = EvteTo.net.ImageBuilder.Rbd;

namespace LibraryExample
{
   /// <summary>
   /// Calls the two libraries the way the plug-in does, against the stand-in servers of stubs/inventory.xml.
   /// </summary>
   class Program
   {
      static void Main(string[] args)
      {
         // The inventory path is taken from the first argument when one is given, otherwise null
         // is passed; only the first service in the list is used.
         Service service = ServiceManager.LoadInventory(args.Length > 0 ? args[0] : null)[0];
         ServerInfo server = ServiceManager.Login(service);
         ServiceInstanceContent content = service.ServiceInstance.RetrieveContent();
         // Directory.CreateDirectory does nothing when the folder already exists, so repeated runs
         // reuse it and overwrite the files written there.
         string output = Path.Combine(Path.GetTempPath(), "autodeploy-example");
         Directory.CreateDirectory(output);

         // Image profiles (002)
         ImageBuilder builder = new ImageBuilder(new Dictionary<string, ServiceInstanceContent> { { service.ServerUuid, content } });
         // The depot index is resolved from the executable's base directory, so depot/index.xml
         // must be present next to the built program; AbsoluteUri turns the path into a file: URI.
         string depot = new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "depot", "index.xml")).AbsoluteUri;
         Console.WriteLine("Depots: " + string.Join(", ", builder.ConnectDepot(service.ServerUuid, depot).Select(d => d.DepotUrl)));
         foreach (ImageProfile p in builder.GetProfiles())
            Console.WriteLine("Profile {0} ({1}, {2}{3}): {4} packages", p.Name, p.Vendor, p.AcceptanceLevel, p.ReadOnly ? ", read-only" : "", p.VibList.Length);
         foreach (SoftwarePackage p in builder.GetPackages())
            Console.WriteLine("Package {0} {1} {2} {3}", p.Name, p.Version, p.Vendor, p.AcceptanceLevel);
         // Only the names filter is set, and the first profile returned is the one cloned.
         ImageProfile standard = builder.GetProfiles(new[] { "standard" }, null, null, null)[0];
         ImageProfile mine = builder.CloneProfile(standard, AcceptanceLevels.partner, "standard-storage", "Example", "standard with the storage agent", null, false);
         SoftwarePackage agent = builder.GetPackages(new[] { "storage-agent" }, null, null, true, null, null)[0];
         // The package is added to the clone, leaving the standard profile unchanged, which is why
         // the next line lists the clone's packages.
         builder.AddProfilePackage(mine, new[] { agent }, false);
         Console.WriteLine("Cloned {0}: {1}", mine.Name, string.Join(", ", mine.VibList.Select(p => p.Name)));
         string bundle = Path.Combine(output, "standard-storage.zip");
         builder.BundleExport(service.ServerUuid, mine, bundle, false, false, false);
         Console.WriteLine("Exported to " + bundle);

         // Deploy rules (003)
         VIAutomation vi = new VIAutomation(new VIApp(), service, content, server, content.ExtensionManager.FindExtension("com.evteto.rbd"));
         // The client is given the output folder and is released by DisposeRbdClient at the end.
         RbdClient client = RbdClientManager.GetRbdClient(vi, output);
         Console.WriteLine("Deploy server of " + client.InstanceName);
         HostSystem host1 = (HostSystem)service.Find("HostSystem", "host-21");
         Vmomi.Profile.Profile hostProfile = content.HostProfileManager.GetProfile()[0];
         RemoteImageProfile image = new RemoteImageProfile(mine.ToWsdlImageProfile());
         // The first rule carries the image and host profile and applies only where the oemstring
         // attribute equals rack-a; the second has no pattern and only places hosts in the folder.
         DeployRule rack = client.NewDeployRule("rack-a", image, null, hostProfile, new[] { new RbdApi.RulePattern { attribute = "oemstring", type = "none", pattern = "rack-a" } });
         DeployRule all = client.NewDeployRule("all-hosts", null, (ManagedEntity)service.Find("Folder", "group-h10"), null, null);
         client.ActivateDeployRule(new DeployRuleWrapper[] { rack, all });
         Console.WriteLine("Active rules: " + string.Join(", ", client.GetLiveRuleSet().RuleList.Select(r => r.Name + " [" + r.PatternListToString() + "]")));
         Console.WriteLine("Rules matching {0}: {1}", host1.Name, string.Join(", ", client.GetVMHostMatchingRules(host1).Select(r => r.Name)));
         // Testing, repairing from that same result, then testing again shows the status before
         // and after the repair.
         TestResult result = client.TestDeployRuleSetCompliance(host1);
         Console.WriteLine("Compliance: " + result.Status);
         client.RepairDeployRuleSetCompliance(result);
         Console.WriteLine("After repair: " + client.TestDeployRuleSetCompliance(host1).Status + ", image profile " + client.GetVMHostImageProfile(host1));
         client.SetVlanId(42);
         Console.WriteLine("VLAN id: " + client.GetVlanId());
         string logs = Path.Combine(output, "logs.zip");
         client.downloadLog(logs);
         // FileInfo.Length throws if downloadLog left no file at that path.
         Console.WriteLine("Logs: {0} ({1} bytes)", logs, new FileInfo(logs).Length);
         RbdClientManager.DisposeRbdClient(client);
      }
   }
}
