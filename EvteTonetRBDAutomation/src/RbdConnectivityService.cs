using System;
using EvteTo.net.RBDAutomation.Exceptions;
using RbdApi = EvteTo.net.ImageBuilder.Rbd;

namespace EvteTo.net.RBDAutomation
{
   /// <summary>
   /// Finds the deploy server's addresses in the server list of the management server's extension, and holds
   /// the web service attached to its "rbd" address.
   /// </summary>
   public class RbdConnectivityService : RbdBaseManager
   {
      private RbdApi.RbdService _webService;
      private RbdApi.RbdServiceContent _serviceContent;

      public RbdConnectivityService(RbdClient client)
         : base(client) { }

      public RbdApi.RbdService WebService
      {
         get
         {
            lock (this)
            {
               if (_webService == null)
                  _webService = new RbdApi.RbdService(FindServerAddress("rbd"));
               return _webService;
            }
         }
      }

      /// <summary>
      /// The references of the deploy server's managers, read once.
      /// </summary>
      public RbdApi.RbdServiceContent ServiceContent
      {
         get
         {
            lock (this)
            {
               if (_serviceContent == null)
                  _serviceContent = WebService.RetrieveServiceContent();
               return _serviceContent;
            }
         }
      }

      /// <summary>
      /// The URL of the first server of the given type ("rbd", "logs", "www") that the extension lists.
      /// </summary>
      public String FindServerAddress(String type)
      {
         foreach (Vmomi.Extension.ExtensionServerInfo server in _rbdClient.VimClient.srvExtension.Server)
            if (server.Type == type)
               return server.Url;
         throw new DeployAutomationError(StringResources.NoRuleServerRegisteredWithVC);
      }
   }
}
