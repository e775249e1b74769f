// Stand-in for the message types of the rule-based deploy server's web service.
using System;

namespace EvteTo.net.ImageBuilder.Rbd
{
   [Serializable]
   public class ManagedObjectReference
   {
      public string type;
      public string Value;

      public override bool Equals(object obj)
      {
         ManagedObjectReference other = obj as ManagedObjectReference;
         return other != null && other.type == type && other.Value == Value;
      }

      public override int GetHashCode()
      {
         return (type + ":" + Value).GetHashCode();
      }
   }

   [Serializable]
   public class RbdServiceContent
   {
      public ManagedObjectReference ruleManager;
      public ManagedObjectReference pxeProfileManager;
      public ManagedObjectReference configurationManager;
   }

   [Serializable]
   public class RuleRuleMetadata
   {
      public string name;
   }

   [Serializable]
   public class RulePattern
   {
      public string attribute;
      public string type;
      public string pattern;
   }

   [Serializable]
   public class RuleRuleSpec
   {
      public ManagedObjectReference[] itemList;
      public RulePattern[] patternList;
   }

   [Serializable]
   public class RuleSetRuleSetSpec
   {
      public ManagedObjectReference[] ruleList;
   }

   /// <summary>
   /// One item kind ("PxeProfile", "HostProfile" or "container") of a host: what it has and what its rules give it.
   /// </summary>
   [Serializable]
   public class RuleSetCheckResult
   {
      public string kind;
      public ManagedObjectReference current;
      public ManagedObjectReference expected;
      public bool compliant;
   }

   [Serializable]
   public class RuleManagerHostAttribute
   {
      public string attribute;
      public string value;
   }

   [Serializable]
   public class PxeProfileSpec
   {
      public string name;
      public ImagefactoryPkgImageProfile imageProfile;
   }

   [Serializable]
   public class ConfigurationOption
   {
      public string key;
      public string value;
   }
}
