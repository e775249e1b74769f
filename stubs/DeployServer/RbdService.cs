// Stand-in for the deploy server's web-service proxy: attaches to the in-process server that RbdServer.Start made for the URL.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace EvteTo.net.ImageBuilder.Rbd
{
   public class RbdService
   {
      private static readonly string[] _kinds = { "PxeProfile", "HostProfile", "container" };
      private readonly RbdServer _s;

      public RbdService(string url)
      {
         _s = RbdServer.Attach(url);
      }

      /// <summary>Runs one request on the server; the answer is copied as if it had crossed the wire.</summary>
      private T Call<T>(Func<T> request, [CallerMemberName] string operation = null)
      {
         lock (_s)
         {
            _s.Log(operation);
            return RbdServer.Copy(request());
         }
      }

      private void Do(Action request, [CallerMemberName] string operation = null)
      {
         Call<object>(() => { request(); return null; }, operation);
      }

      public RbdServiceContent RetrieveServiceContent()
      {
         return Call(() => _s.content);
      }

      public void ValidateRule(ManagedObjectReference ruleManager, RuleRuleSpec spec)
      {
         Do(() => Validate(spec));
      }

      /// <summary>Refuses a spec the server could not use: no item, an item it cannot resolve, an unknown attribute.</summary>
      private void Validate(RuleRuleSpec spec)
      {
         if (spec.itemList == null || spec.itemList.Length == 0) throw new ArgumentException("A rule needs at least one item");
         foreach (ManagedObjectReference item in spec.itemList)
            if (item == null || !_s.Resolves(item)) throw new ArgumentException("Unknown item " + (item == null ? "null" : item.type + "-" + item.Value));
         foreach (RulePattern pattern in spec.patternList ?? new RulePattern[0])
            if (!RbdServer.Attributes.Contains(pattern.attribute)) throw new ArgumentException("Unknown attribute " + pattern.attribute);
      }

      public ManagedObjectReference CreateRule(ManagedObjectReference ruleManager, RuleRuleMetadata metadata, RuleRuleSpec spec)
      {
         return Call(() =>
         {
            Validate(spec);
            ManagedObjectReference rule = _s.NewRef("Rule");
            _s.ruleMetadata[rule.Value] = RbdServer.Copy(metadata);
            _s.ruleSpecs[rule.Value] = RbdServer.Copy(spec);
            return rule;
         });
      }

      /// <summary>Destroys the rule and drops it from every rule set.</summary>
      public void DestroyRule(ManagedObjectReference rule)
      {
         Do(() =>
         {
            RbdServer.Find(_s.ruleSpecs, rule);
            _s.ruleSpecs.Remove(rule.Value);
            _s.ruleMetadata.Remove(rule.Value);
            foreach (RuleSetRuleSetSpec set in _s.ruleSets.Values)
               set.ruleList = set.ruleList.Where(r => !r.Equals(rule)).ToArray();
         });
      }

      public void UpdateRuleSpec(ManagedObjectReference rule, RuleRuleSpec spec)
      {
         Do(() =>
         {
            Validate(spec);
            RbdServer.Replace(_s.ruleSpecs, rule, spec);
         });
      }

      public void UpdateRuleMetadata(ManagedObjectReference rule, RuleRuleMetadata metadata)
      {
         Do(() => RbdServer.Replace(_s.ruleMetadata, rule, metadata));
      }

      public RuleRuleSpec RetrieveRuleSpec(ManagedObjectReference rule)
      {
         return Call(() => RbdServer.Find(_s.ruleSpecs, rule));
      }

      public RuleRuleMetadata RetrieveRuleMetadata(ManagedObjectReference rule)
      {
         return Call(() => RbdServer.Find(_s.ruleMetadata, rule));
      }

      /// <summary>A rule hidden by an edit (its name starts with ".") may not be edited.</summary>
      public void RetrieveRuleEditable(ManagedObjectReference rule, out bool editable, out bool accessDenied)
      {
         editable = !RetrieveRuleMetadata(rule).name.StartsWith(".");
         accessDenied = false;
      }

      public ManagedObjectReference[] RetrieveRuleList(ManagedObjectReference ruleManager)
      {
         return Call(() => _s.ruleSpecs.Keys.Select(v => RbdServer.Ref("Rule", v)).ToArray());
      }

      public ManagedObjectReference RetrieveWorkingRuleSet(ManagedObjectReference ruleManager)
      {
         return Call(() => RbdServer.Ref("RuleSet", "working"));
      }

      public ManagedObjectReference RetrieveActiveRuleSet(ManagedObjectReference ruleManager)
      {
         return Call(() => RbdServer.Ref("RuleSet", "active"));
      }

      public RuleSetRuleSetSpec RetrieveRuleSetSpec(ManagedObjectReference ruleSet)
      {
         return Call(() => RbdServer.Find(_s.ruleSets, ruleSet));
      }

      public void UpdateRuleSetSpec(ManagedObjectReference ruleSet, RuleSetRuleSetSpec spec)
      {
         Do(() => RbdServer.Replace(_s.ruleSets, ruleSet, spec));
      }

      /// <summary>Makes a copy of the given rule set the active one.</summary>
      public ManagedObjectReference Activate(ManagedObjectReference ruleManager, ManagedObjectReference ruleSet)
      {
         return Call(() =>
         {
            _s.ruleSets["active"] = RbdServer.Copy(RbdServer.Find(_s.ruleSets, ruleSet));
            return RbdServer.Ref("RuleSet", "active");
         });
      }

      public ManagedObjectReference[] MatchingRulesForEntity(ManagedObjectReference ruleSet, ManagedObjectReference entity)
      {
         return Call(() => MatchingRules(ruleSet, entity).ToArray());
      }

      private IEnumerable<ManagedObjectReference> MatchingRules(ManagedObjectReference ruleSet, ManagedObjectReference host)
      {
         Dictionary<string, string> attributes = _s.HostAttributes(host);
         return RbdServer.Find(_s.ruleSets, ruleSet).ruleList.Where(r => _s.Matches(RbdServer.Find(_s.ruleSpecs, r), attributes)).ToList();
      }

      /// <summary>Per item kind, compares the host's association with the item of the first matching rule that has one.</summary>
      public RuleSetCheckResult[] MappingComplianceCheck(ManagedObjectReference ruleSet, ManagedObjectReference entity)
      {
         return Call(() =>
         {
            Dictionary<string, ManagedObjectReference> expected = new Dictionary<string, ManagedObjectReference>();
            foreach (ManagedObjectReference rule in MatchingRules(ruleSet, entity))
               foreach (ManagedObjectReference item in _s.ruleSpecs[rule.Value].itemList)
                  if (!expected.ContainsKey(RbdServer.Kind(item.type))) expected[RbdServer.Kind(item.type)] = item;
            List<RuleSetCheckResult> results = new List<RuleSetCheckResult>();
            foreach (string kind in _kinds)
            {
               ManagedObjectReference current = _s.Associated(entity, kind), wanted;
               expected.TryGetValue(kind, out wanted);
               if (current != null || wanted != null)
                  results.Add(new RuleSetCheckResult { kind = kind, current = current, expected = wanted, compliant = Equals(current, wanted) });
            }
            return results.ToArray();
         });
      }

      public void RemediateMapping(ManagedObjectReference ruleSet, ManagedObjectReference entity, RuleSetCheckResult[] results)
      {
         Do(() =>
         {
            foreach (RuleSetCheckResult result in results)
               if (!result.compliant) _s.Associate(entity, result.kind, result.expected);
         });
      }

      public RuleManagerHostAttribute[] HostAttributeList(ManagedObjectReference ruleManager, ManagedObjectReference host)
      {
         return Call(() => _s.HostAttributes(host).Select(a => new RuleManagerHostAttribute { attribute = a.Key, value = a.Value }).ToArray());
      }

      public ManagedObjectReference CreatePxeProfile(ManagedObjectReference pxeProfileManager, PxeProfileSpec spec)
      {
         return Call(() =>
         {
            ManagedObjectReference profile = _s.NewRef("PxeProfile");
            _s.pxeProfiles[profile.Value] = RbdServer.Copy(spec);
            return profile;
         });
      }

      public ManagedObjectReference[] RetrievePxeProfileList(ManagedObjectReference pxeProfileManager)
      {
         return Call(() => _s.pxeProfiles.Keys.Select(v => RbdServer.Ref("PxeProfile", v)).ToArray());
      }

      public PxeProfileSpec RetrievePxeProfileSpec(ManagedObjectReference pxeProfile)
      {
         return Call(() => RbdServer.Find(_s.pxeProfiles, pxeProfile));
      }

      public void AssociateEntities(ManagedObjectReference pxeProfile, ManagedObjectReference[] entities)
      {
         Do(() =>
         {
            RbdServer.Find(_s.pxeProfiles, pxeProfile);
            foreach (ManagedObjectReference entity in entities) _s.Associate(entity, "PxeProfile", pxeProfile);
         });
      }

      public void DissociateEntities(ManagedObjectReference pxeProfile, ManagedObjectReference[] entities)
      {
         Do(() => _s.associations.RemoveAll(a => a.Value.Equals(pxeProfile) && entities.Contains(a.Key)));
      }

      public ManagedObjectReference[] FindAssociatedPxeProfile(ManagedObjectReference pxeProfileManager, ManagedObjectReference entity)
      {
         return Call(() => new[] { _s.Associated(entity, "PxeProfile") }.Where(p => p != null).ToArray());
      }

      public ManagedObjectReference[] RetrievePxeProfileEntityList(ManagedObjectReference pxeProfile)
      {
         return Call(() => _s.EntitiesOf(pxeProfile).ToArray());
      }

      public ConfigurationOption[] RetrieveOptions(ManagedObjectReference configurationManager)
      {
         return Call(() => _s.options.Select(o => new ConfigurationOption { key = o.Key, value = o.Value }).ToArray());
      }

      public void UpdateOption(ManagedObjectReference configurationManager, ConfigurationOption option)
      {
         Do(() => _s.options[option.key] = option.value);
      }
   }
}
