/*
 * Caches one RbdClient per VIAutomation in a locked dictionary. GetRbdClient creates the client on
 * first request; DisposeRbdClient removes it, so the next request creates a new one.
 */
using System.Collections.Generic;

namespace EvteTo.net.RBDAutomation
{
   /// <summary>
   /// Keeps one deploy client per management-server connection until it is disposed.
   /// </summary>
   public static class RbdClientManager
   {
      private static readonly Dictionary<VIAutomation, RbdClient> _clients = new Dictionary<VIAutomation, RbdClient>();

      public static RbdClient GetRbdClient(VIAutomation vimClient, string savePath)
      {
         lock (_clients)
         {
            RbdClient client;
            // Later calls for the same connection ignore savePath and return the first client.
            if (!_clients.TryGetValue(vimClient, out client))
               _clients[vimClient] = client = new RbdClient(vimClient, savePath);
            return client;
         }
      }

      public static void DisposeRbdClient(RbdClient client)
      {
         lock (_clients)
            _clients.Remove(client.VimClient);
      }
   }
}
