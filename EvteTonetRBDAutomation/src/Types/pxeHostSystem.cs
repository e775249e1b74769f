using System;
using Vmomi;

namespace EvteTo.net.RBDAutomation.Types
{
   /// <summary>
   /// A host that boots from the network, with its last compliance test result (loaded from the client's saved results).
   /// </summary>
   public class pxeHostSystem
   {
      public readonly HostSystem hostSystem;
      public TestResult testResult;

      public pxeHostSystem(HostSystem host, RbdClient client)
      {
         hostSystem = host;
         if (client.savedTestResult.TryGetValue(host.Id, out testResult))
            testResult.VMHost = host;
      }

      public String Id
      {
         get { return hostSystem.Id; }
      }

      public String Suid
      {
         get { return hostSystem.Suid; }
      }

      public String WsdlTypeName
      {
         get { return hostSystem.WsdlTypeName; }
      }

      public String GetName()
      {
         return hostSystem.Name;
      }
   }
}
