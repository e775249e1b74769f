using System;
using RbdApi = EvteTo.net.ImageBuilder.Rbd;

namespace EvteTo.net.RBDAutomation.Types
{
   /// <summary>
   /// A rule set of the deploy server (working or live): its rules in order.
   /// </summary>
   public class DeployRuleSet : RbdObjectCore
   {
      internal readonly RbdApi.ManagedObjectReference moref;
      private RbdApi.RuleSetRuleSetSpec _spec;
      private DeployRule[] _ruleList;

      internal DeployRuleSet(RbdClient client, RbdApi.ManagedObjectReference ruleSet)
         : base(client)
      {
         _uid = DistinguishedName.AppendRdn(client.ConnectionId, "DeployRuleSet", "RuleSet-" + ruleSet.Value);
         moref = ruleSet;
      }

      /// <summary>
      /// The spec as read from the server when first asked for.
      /// </summary>
      internal RbdApi.RuleSetRuleSetSpec Spec
      {
         get
         {
            lock (this)
            {
               if (_spec == null)
                  _spec = RuleService.RetrieveRuleSetSpec(moref);
               return _spec;
            }
         }
      }

      public DeployRule[] RuleList
      {
         get
         {
            lock (this)
            {
               if (_ruleList == null)
                  _ruleList = Array.ConvertAll(Spec.ruleList, rule => new DeployRule(_rbdClient, rule));
               return _ruleList;
            }
         }
      }
   }
}
