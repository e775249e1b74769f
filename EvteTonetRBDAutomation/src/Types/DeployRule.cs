using System;
using System.Text;
using RbdApi = EvteTo.net.ImageBuilder.Rbd;
using EvteTo.net.RBDAutomation.Exceptions;
using EvteTo.net.RBDAutomation.Interop;
using EvteTo.net.RBDAutomation.Utility;
using System.Collections.Generic;

namespace EvteTo.net.RBDAutomation.Types
{
   public class DeployRule : RbdObjectCore, NamedObject, DeployRuleWrapper
   {
      internal readonly RbdApi.ManagedObjectReference moref;
      private RbdApi.RuleRuleMetadata _metadata;
      private RbdApi.RuleRuleSpec _spec;
      private object[] _itemList;

      public bool active { get; set; }
      public bool loading { get; set; }
      public List<pxeHostSystem> hosts { get; set; }
      private bool? _editable = null;

      /// <summary>
      /// Creates a new DeployRule object.
      /// </summary>
      internal DeployRule(RbdClient client, RbdApi.ManagedObjectReference rule)
         : base(client)
      {
         _uid = DistinguishedName.AppendRdn(client.ConnectionId, "DeployRule", "Rule-" + rule.Value);
         moref = rule;
         hosts = new List<pxeHostSystem>();
         active = false;
         loading = false;
      }

      /// <summary>
      /// Check that this object belongs to the given client and return it.
      /// </summary>
      public DeployRule Resolve(RbdClient client)
      {
         RbdHelper.CheckConnection(client, this);
         return this;
      }

      /// <summary>
      /// Invalidate the local cache of data received from the server.
      /// </summary>
      internal void Invalidate()
      {
         lock (this)
         {
            _spec = null;
            _metadata = null;
            _itemList = null;
            _editable = null;
         }
      }

      /// <summary>
      /// The specification for this rule.
      /// </summary>
      internal RbdApi.RuleRuleSpec Spec
      {
         get
         {
            lock (this)
            {
               if (_spec == null)
                  _spec = RuleService.RetrieveRuleSpec(moref);
               return _spec;
            }
         }
      }

      /// <summary>
      /// Return the metadata for this rule.
      /// </summary>	
      internal RbdApi.RuleRuleMetadata Metadata
      {
         get
         {
            lock (this)
            {
               if (_metadata == null)
                  _metadata = RuleService.RetrieveRuleMetadata(moref);
               return _metadata;
            }
         }
      }

      /// <summary>
      /// Override to implement the Object.Equals interface.
      /// </summary>
      public override bool Equals(Object obj)
      {
         if (!(obj is DeployRule)) return false;
         DeployRule rule = (DeployRule)obj;
         return moref.type == rule.moref.type && moref.Value == rule.moref.Value;
      }

      /// <summary>
      /// Override to implement the Object.GetHashCode interface.
      /// </summary>
      public override int GetHashCode()
      {
         return moref.Value.GetHashCode();
      }

      /// <summary>
      /// The name of this rule.
      /// </summary>
      public String Name
      {
         get { return Metadata.name; }
      }

      /// <summary>
      /// Determine if this object can currently be modified.
      /// </summary>	
      public bool Editable
      {
         get
         {
            lock (this)
            {
               if (null == _editable)
               {
                  bool editable, accessDenied;
                  RuleService.RetrieveRuleEditable(moref, out editable, out accessDenied);
                  _editable = editable;
               }
               return _editable.Value;
            }
         }
      }

      /// <summary>
      /// Retrieve the list of items associated with this rule.
      /// </summary>
      public object[] ItemList
      {
         get
         {
            lock (this)
            {
               if (_itemList == null)
               {
                  // Kept only once every item has converted, so a failed conversion is tried again on the next read.
                  object[] itemList = new Object[Spec.itemList.Length];
                  for (int i = 0; i < itemList.Length; i++)
                     try
                     {
                        itemList[i] = RbdHelper.ConvertToVIObject(_rbdClient, Spec.itemList[i]);
                     }
                     catch (Exception e)
                     {
                        throw new DeployAutomationError(String.Format("Failed to convert ItemList to VI Object: {0}", e));
                     }
                  _itemList = itemList;
               }
               return _itemList;
            }
         }
      }

      /// <summary>
      /// Return a string representing the pattern for this rule.
      /// </summary>
      public String PatternListToString()
      {
         StringBuilder sb = new StringBuilder();
         lock (this)
         {
            try
            {
               if (Spec.patternList == null || PatternList.Length == 0) return String.Empty;
               sb.AppendFormat("{0}={1}", Spec.patternList[0].attribute, Spec.patternList[0].pattern);
               for (int i = 1; i < Spec.patternList.Length; i++)
                  sb.AppendFormat(",{0}={1}", Spec.patternList[i].attribute, Spec.patternList[i].pattern);
            }
            catch (Exception e)
            {
               throw new DeployAutomationError(e);
            }
         }
         return sb.ToString();
      }

      /// <summary>
      /// Retrieve the list of patterns associated with this rule.
      /// </summary>
      public RbdApi.RulePattern[] PatternList
      {
         get { return Spec.patternList; }
      }
   }
}
