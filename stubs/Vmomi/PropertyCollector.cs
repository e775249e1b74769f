// Stand-in for the management server's property collector: walks traversal specs over the in-memory
// inventory and reports, per filter, objects entering, leaving or changing since its last report.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using VirtualInfrastructure;
using VmomiSupport;

namespace Vmomi.Core
{
   public class Fault : Exception
   {
      public Fault(string message) : base(message) { }
   }

   public class PropertyPath
   {
      public Type Type { get; set; }
      public string Value { get; set; }

      public PropertyPath(Type type, string value)
      {
         Type = type;
         Value = value;
      }
   }

   public class PropertyPathArray : DataArray<PropertyPath> { }

   public class PropertyCollector
   {
      public class SelectionSpec
      {
         public string Name { get; set; }
      }

      public class TraversalSpec : SelectionSpec
      {
         public Type Type { get; set; }
         public PropertyPath Path { get; set; }
         public SelectionSpec[] SelectSet { get; set; }

         public static TraversalSpec NewInstance()
         {
            return new TraversalSpec();
         }
      }

      public class ObjectSpec
      {
         public ManagedObject Obj { get; set; }
         public SelectionSpec[] SelectSet { get; set; }

         public static ObjectSpec NewInstance()
         {
            return new ObjectSpec();
         }
      }

      public class PropertySpec
      {
         public Type Type { get; set; }
         public bool All { get; set; }
         public PropertyPathArray PathSet { get; set; }

         public static PropertySpec NewInstance()
         {
            return new PropertySpec();
         }
      }

      public class FilterSpec
      {
         public PropertySpec[] PropSet { get; set; }
         public ObjectSpec[] ObjectSet { get; set; }
      }

      public class ObjectContent
      {
         public ManagedObject Obj { get; internal set; }
      }

      public class Change
      {
         public enum Op { add, remove, assign, indirectRemove }

         public PropertyPath Name { get; internal set; }
         public Op Op_ { get; internal set; }
         public object Val { get; internal set; }
      }

      public class ObjectUpdate
      {
         public enum Kind { modify, enter, leave }

         public ManagedObject Obj { get; internal set; }
         public Kind Kind_ { get; internal set; }
         public ChangeArray ChangeSet { get; internal set; }
      }

      public class FilterUpdate
      {
         public Filter Filter { get; internal set; }
         public ObjectUpdateArray ObjectSet { get; internal set; }
      }

      public class UpdateSet
      {
         public string Version { get; internal set; }
         public FilterUpdateArray FilterSet { get; internal set; }
      }

      public class ObjectContentArray : DataArray<ObjectContent> { }
      public class ChangeArray : DataArray<Change> { }
      public class ObjectUpdateArray : DataArray<ObjectUpdate> { }
      public class FilterUpdateArray : DataArray<FilterUpdate> { }

      /// <summary>
      /// A filter remembers the objects (and their requested property values) it last reported.
      /// </summary>
      public class Filter
      {
         public FilterSpec Spec { get; private set; }
         public bool PartialUpdates { get; private set; }
         internal Dictionary<ManagedObject, Dictionary<string, string>> Reported;

         internal Filter(FilterSpec spec, bool partialUpdates)
         {
            Spec = spec;
            PartialUpdates = partialUpdates;
         }

         internal FilterUpdate Update(Dictionary<ManagedObject, Dictionary<string, string>> now)
         {
            ObjectUpdateArray updates = new ObjectUpdateArray();
            foreach (KeyValuePair<ManagedObject, Dictionary<string, string>> o in now)
            {
               Dictionary<string, string> before;
               bool enter = !Reported.TryGetValue(o.Key, out before);
               ChangeArray changes = new ChangeArray();
               foreach (KeyValuePair<string, string> p in o.Value)
                  if (enter || before[p.Key] != p.Value)
                     changes.Append(new Change { Name = new PropertyPath(o.Key.GetType(), p.Key), Op_ = Change.Op.assign, Val = p.Value });
               if (enter || changes.Count > 0)
                  updates.Append(new ObjectUpdate { Obj = o.Key, Kind_ = enter ? ObjectUpdate.Kind.enter : ObjectUpdate.Kind.modify, ChangeSet = changes });
            }
            foreach (ManagedObject gone in Reported.Keys.Where(o => !now.ContainsKey(o)))
               updates.Append(new ObjectUpdate { Obj = gone, Kind_ = ObjectUpdate.Kind.leave, ChangeSet = new ChangeArray() });
            Reported = now;
            return updates.Count == 0 ? null : new FilterUpdate { Filter = this, ObjectSet = updates };
         }
      }

      readonly Service service;
      readonly List<Filter> filters = new List<Filter>();
      bool destroyed;

      internal PropertyCollector(Service service)
      {
         this.service = service;
      }

      public PropertyCollector CreatePropertyCollector()
      {
         return new PropertyCollector(service);
      }

      public Filter CreateFilter(FilterSpec spec, bool partialUpdates)
      {
         Filter filter = new Filter(spec, partialUpdates);
         lock (service.Sync)
         {
            // The filter starts out having already reported everything it matches now, so those
            // objects never come back as entering. On the real server, the first wait after a
            // filter is made returns each of them as entering, with its requested values.
            filter.Reported = Collect(spec);
            filters.Add(filter);
         }
         return filter;
      }

      public ObjectContentArray RetrieveContents(FilterSpec[] specSet)
      {
         ObjectContentArray contents = new ObjectContentArray();
         lock (service.Sync)
            foreach (FilterSpec spec in specSet)
               contents.AddRange(Collect(spec).Keys.Select(o => new ObjectContent { Obj = o }));
         return contents;
      }

      /// <summary>
      /// Blocks until an object of this collector's filters enters, leaves or changes a requested
      /// property. The empty version starts over from the inventory as it is now.
      /// </summary>
      public UpdateSet WaitForUpdates(string version)
      {
         DateTime start = DateTime.UtcNow;
         lock (service.Sync)
         {
            // An empty version only re-baselines the filters here, whereas the real server answers
            // it with the full current contents of every filter.
            if (string.IsNullOrEmpty(version))
               foreach (Filter f in filters)
                  f.Reported = Collect(f.Spec);
            while (true)
            {
               if (destroyed)
                  throw new Vmomi.Fault.RequestCanceled();
               FilterUpdateArray set = new FilterUpdateArray();
               set.AddRange(filters.Select(f => f.Update(Collect(f.Spec))).Where(u => u != null));
               if (set.Count > 0)
                  return new UpdateSet { Version = service.Version.ToString(), FilterSet = set };
               int wait = service.RequestTimeout < 0 ? Timeout.Infinite : Math.Max(0, service.RequestTimeout - (int)(DateTime.UtcNow - start).TotalMilliseconds);
               if (!Monitor.Wait(service.Sync, wait))
                  throw new VirtualInfrastructure.Exceptions.RequestTimedOut();
            }
         }
      }

      public void Destroy()
      {
         lock (service.Sync)
         {
            destroyed = true;
            filters.Clear();
            Monitor.PulseAll(service.Sync);
         }
      }

      /// <summary>
      /// Objects reached from the spec's object set through its traversal specs (a selection spec names
      /// a traversal spec), with the text of the properties asked for their type.
      /// </summary>
      Dictionary<ManagedObject, Dictionary<string, string>> Collect(FilterSpec spec)
      {
         Dictionary<string, TraversalSpec> named = new Dictionary<string, TraversalSpec>();
         HashSet<TraversalSpec> indexed = new HashSet<TraversalSpec>();
         foreach (ObjectSpec os in spec.ObjectSet)
            Index(os.SelectSet, named, indexed);
         Dictionary<ManagedObject, Dictionary<string, string>> found = new Dictionary<ManagedObject, Dictionary<string, string>>();
         HashSet<Tuple<ManagedObject, TraversalSpec>> walked = new HashSet<Tuple<ManagedObject, TraversalSpec>>();
         foreach (ObjectSpec os in spec.ObjectSet)
            Visit(os.Obj, os.SelectSet, spec, named, walked, found);
         return found;
      }

      static void Index(SelectionSpec[] selectSet, Dictionary<string, TraversalSpec> named, HashSet<TraversalSpec> indexed)
      {
         foreach (TraversalSpec t in (selectSet ?? new SelectionSpec[0]).OfType<TraversalSpec>().Where(indexed.Add))
         {
            if (t.Name != null)
               named[t.Name] = t;
            Index(t.SelectSet, named, indexed);
         }
      }

      static void Visit(ManagedObject obj, SelectionSpec[] selectSet, FilterSpec spec, Dictionary<string, TraversalSpec> named,
         HashSet<Tuple<ManagedObject, TraversalSpec>> walked, Dictionary<ManagedObject, Dictionary<string, string>> found)
      {
         ManagedEntity entity = obj as ManagedEntity;
         PropertySpec ps = spec.PropSet.FirstOrDefault(p => p.Type.IsInstanceOfType(obj));
         if (entity != null && ps != null && !found.ContainsKey(obj))
            found[obj] = (ps.PathSet ?? new PropertyPathArray()).ToDictionary(p => p.Value, p => entity.PropertyText(p.Value));
         foreach (SelectionSpec s in selectSet ?? new SelectionSpec[0])
         {
            TraversalSpec t = s as TraversalSpec ?? named[s.Name];
            if (entity != null && t.Type.IsInstanceOfType(obj) && walked.Add(Tuple.Create(obj, t)))
               foreach (ManagedEntity child in entity.Related(t.Path.Value))
                  Visit(child, t.SelectSet, spec, named, walked, found);
         }
      }
   }
}
