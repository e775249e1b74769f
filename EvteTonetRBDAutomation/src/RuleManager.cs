using System;
using System.Collections.Generic;
using EvteTo.net.RBDAutomation.Types;
using RbdApi = EvteTo.net.ImageBuilder.Rbd;

namespace EvteTo.net.RBDAutomation
{
   /// <summary>
   /// Rules and the two rule sets of the deploy server: the working one, which is edited, and the live (active) one.
   /// </summary>
   public class RuleManager : RbdBaseManager
   {
      public RuleManager(RbdClient client)
         : base(client) { }

      private RbdApi.RbdService RuleService
      {
         get { return _rbdClient.RbdConnectivityService.WebService; }
      }

      public RbdApi.ManagedObjectReference RuleManagerRef
      {
         get { return _rbdClient.RbdConnectivityService.ServiceContent.ruleManager; }
      }

      public DeployRuleSet GetWorkingRuleSet()
      {
         return new DeployRuleSet(_rbdClient, RuleService.RetrieveWorkingRuleSet(RuleManagerRef));
      }

      public DeployRuleSet GetLiveRuleSet()
      {
         return new DeployRuleSet(_rbdClient, RuleService.RetrieveActiveRuleSet(RuleManagerRef));
      }

      /// <summary>
      /// The rules with the given names; with no names, every rule that an edit has not hidden (name starting with ".").
      /// </summary>
      public List<DeployRule> GetRulesByName(string[] names)
      {
         List<DeployRule> rules = new List<DeployRule>();
         foreach (RbdApi.ManagedObjectReference moref in RuleService.RetrieveRuleList(RuleManagerRef))
         {
            DeployRule rule = new DeployRule(_rbdClient, moref);
            if (names == null ? !rule.Name.StartsWith(".") : Array.IndexOf(names, rule.Name) >= 0)
               rules.Add(rule);
         }
         return rules;
      }

      /// <summary>
      /// Replaces the working rule set's spec and, unless noActivate, makes the working set the live one.
      /// </summary>
      public DeployRuleSet UpdateWorkingRuleSet(RbdApi.RuleSetRuleSetSpec spec, bool noActivate)
      {
         DeployRuleSet working = GetWorkingRuleSet();
         RuleService.UpdateRuleSetSpec(working.moref, spec);
         if (!noActivate)
            RuleService.Activate(RuleManagerRef, working.moref);
         return working;
      }
   }
}
