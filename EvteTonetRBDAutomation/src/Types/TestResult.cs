using System;
using Vmomi;
using RbdApi = EvteTo.net.ImageBuilder.Rbd;

namespace EvteTo.net.RBDAutomation.Types
{
   /// <summary>
   /// The result of a host's compliance test: one check per item kind. Saved to a file without the HostSystem,
   /// which is set again when the result is loaded (see pxeHostSystem).
   /// </summary>
   [Serializable]
   public class TestResult
   {
      public readonly RbdApi.RuleSetCheckResult[] ItemList;
      [NonSerialized]
      private HostSystem _vmHost;

      public TestResult(RbdClient client, HostSystem host, RbdApi.RuleSetCheckResult[] itemList)
      {
         _vmHost = host;
         ItemList = itemList;
      }

      public HostSystem VMHost
      {
         get { return _vmHost; }
         set { _vmHost = value; }
      }

      public DeployRuleCheckStatus Status
      {
         get { return Array.TrueForAll(ItemList, item => item.compliant) ? DeployRuleCheckStatus.Compliant : DeployRuleCheckStatus.NonCompliant; }
      }
   }
}
