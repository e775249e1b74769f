using System;
using System.IO;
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
      static Support()
      {
         VpxClientCommon.Util.Dialogs.Silent = true;
      }

      public static Service LoadServer()
      {
         return ServiceManager.LoadInventory()[0];
      }

      public static RbdClient Client(Service service, string savePath = null)
      {
         ServerInfo server = ServiceManager.Login(service);
         ServiceInstanceContent content = service.ServiceInstance.RetrieveContent();
         VIAutomation vi = new VIAutomation(new VIApp(), service, content, server, content.ExtensionManager.FindExtension("com.evteto.rbd"));
         return RbdClientManager.GetRbdClient(vi, savePath);
      }

      public static string TempDir()
      {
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
         return new RemoteImageProfile(new RbdApi.ImagefactoryPkgImageProfile
         {
            name = name, vendor = "Example", profileId = name + "-id", acceptanceLevel = "partner",
            viblist = new[] { new RbdApi.ImagefactoryPkgVibPackageSpec { guid = "g1", name = "base", vendor = "Example", version = "1.0" } }
         });
      }

      public static RbdApi.RulePattern[] Pattern(string attribute, string pattern)
      {
         return new[] { new RbdApi.RulePattern { attribute = attribute, type = "none", pattern = pattern } };
      }
   }
}
