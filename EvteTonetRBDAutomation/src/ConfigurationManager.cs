using System.Collections.Generic;
using RbdApi = EvteTo.net.ImageBuilder.Rbd;

namespace EvteTo.net.RBDAutomation
{
   /// <summary>
   /// The deploy server's configuration: its deploy options.
   /// </summary>
   public class ConfigurationManager : RbdBaseManager
   {
      public ConfigurationManager(RbdClient client)
         : base(client) { }

      public RbdApi.ManagedObjectReference ConfigurationManagerRef
      {
         get { return _rbdClient.RbdConnectivityService.ServiceContent.configurationManager; }
      }

      /// <summary>
      /// Reads the deploy options from the server, by key.
      /// </summary>
      public Dictionary<string, string> getInfo()
      {
         Dictionary<string, string> info = new Dictionary<string, string>();
         foreach (RbdApi.ConfigurationOption option in _rbdClient.RbdConnectivityService.WebService.RetrieveOptions(ConfigurationManagerRef))
            info[option.key] = option.value;
         return info;
      }
   }
}
