// Stand-in for the management server's service instance and its managers (tasks, sessions, settings,
// extensions) and for its faults, as its client SDK shows them.
using System;
using System.Collections.Generic;
using VirtualInfrastructure;
using VmomiSupport;
using Vmomi.Options;
using Vmomi.Profile;
using Vmomi.ServiceManagement;
using Vmomi.VpxnManagement;

namespace Vmomi
{
   public class ServiceInstance : ManagedObject
   {
      readonly ServiceInstanceContent content;

      internal ServiceInstance(Service service, Folder rootFolder) : base(service, "ServiceInstance", "ServiceInstance")
      {
         content = new ServiceInstanceContent
         {
            RootFolder = rootFolder,
            PropertyCollector = new Core.PropertyCollector(service),
            TaskManager = new TaskManager(),
            SessionManager = new SessionManager(service),
            Setting = new OptionManager(),
            ExtensionManager = new ExtensionManager(),
            HostProfileManager = new HostProfileManager()
         };
      }

      public ServiceInstanceContent RetrieveContent()
      {
         return content;
      }
   }

   public class ServiceInstanceContent
   {
      public Folder RootFolder { get; internal set; }
      public Core.PropertyCollector PropertyCollector { get; internal set; }
      public TaskManager TaskManager { get; internal set; }
      public SessionManager SessionManager { get; internal set; }
      public OptionManager Setting { get; internal set; }
      public ExtensionManager ExtensionManager { get; internal set; }
      public HostProfileManager HostProfileManager { get; internal set; }
   }

   /// <summary>
   /// A task's live record; its Task moves the state and progress.
   /// </summary>
   public class TaskInfo
   {
      public enum State { queued, running, success, error }

      public string Key { get; internal set; }
      public string DescriptionId { get; internal set; }
      public ManagedObject Entity { get; internal set; }
      public string EntityName { get; internal set; }
      public string UserName { get; internal set; }
      public bool Cancelable { get; internal set; }
      public State State_ { get; internal set; }
      public int Progress { get; internal set; }
      public object Result { get; internal set; }
      public object Error { get; internal set; }
      public DateTime QueueTime { get; internal set; }
      public DateTime? StartTime { get; internal set; }
      public DateTime? CompleteTime { get; internal set; }
      public Task Task { get; internal set; }
   }
}

namespace Vmomi.VpxnManagement
{
   using Extension = EvteTo.VIClient.Plugins2.Extension;

   public class Task
   {
      readonly TaskInfo info;

      internal Task(TaskInfo info)
      {
         this.info = info;
      }

      public void SetState(TaskInfo.State state, object result, object fault)
      {
         lock (info)
         {
            info.State_ = state;
            info.Result = result;
            info.Error = fault;
            if (state == TaskInfo.State.running)
               info.StartTime = DateTime.Now;
            else if (state != TaskInfo.State.queued)
               info.CompleteTime = DateTime.Now;
         }
      }

      public void UpdateProgress(int percentDone)
      {
         // Stores any number as given, whereas the real task manager rejects a percentage outside
         // 0 to 100 with a fault.
         lock (info)
            info.Progress = percentDone;
      }
   }

   public class TaskManager
   {
      readonly List<TaskInfo> tasks = new List<TaskInfo>();

      /// <summary>Every task created on this server, oldest first.</summary>
      public List<TaskInfo> RecentTask
      {
         // The real server lists only running tasks and those finished within the last several
         // minutes, as task references. Here every task stays in the list, and the list holds the
         // records themselves.
         get { lock (tasks) return new List<TaskInfo>(tasks); }
      }

      public TaskInfo CreateTask(ManagedObject obj, string taskTypeId, string initiatedBy, bool cancelable)
      {
         lock (tasks)
         {
            TaskInfo info = new TaskInfo
            {
               Key = "task-" + (tasks.Count + 1),
               DescriptionId = taskTypeId,
               Entity = obj,
               EntityName = obj is ManagedEntity ? ((ManagedEntity)obj).Name : obj.Id,
               UserName = initiatedBy,
               Cancelable = cancelable,
               State_ = TaskInfo.State.queued,
               QueueTime = DateTime.Now
            };
            info.Task = new Task(info);
            tasks.Add(info);
            return info;
         }
      }
   }

   /// <summary>
   /// Registered extensions by key; callers get and give copies, as over the wire.
   /// </summary>
   public class ExtensionManager
   {
      readonly Dictionary<string, Extension> extensions = new Dictionary<string, Extension>();

      public Extension FindExtension(string extensionKey)
      {
         Extension stored = Stored(extensionKey);
         return stored == null ? null : stored.Copy();
      }

      public void UpdateExtension(Extension extension)
      {
         // Adds the extension when its key is new, whereas the real manager faults on an update
         // for a key that was never registered.
         lock (extensions)
            extensions[extension.Name] = extension.Copy();
      }

      internal Extension Stored(string extensionKey)
      {
         Extension stored;
         lock (extensions)
            extensions.TryGetValue(extensionKey, out stored);
         return stored;
      }
   }
}

namespace Vmomi.ServiceManagement
{
   public class Session
   {
      public string Key { get; private set; }
      public string UserName { get; private set; }
      public DateTime LoginTime { get; private set; }

      internal Session(string key, string userName)
      {
         Key = key;
         UserName = userName;
         LoginTime = DateTime.Now;
      }
   }

   public class SessionManager
   {
      readonly Service service;

      internal SessionManager(Service service)
      {
         this.service = service;
      }

      /// <summary>The latest session opened on this server.</summary>
      public Session GetCurrentSession()
      {
         // The real manager gives the session of the connection that calls it. Here every caller
         // gets the same, most recent session.
         lock (service.Sync)
            return service.CurrentSession;
      }
   }
}

namespace Vmomi.Options
{
   public class OptionManager
   {
      internal readonly Option.OptionValueArray Settings = new Option.OptionValueArray();

      public Option.OptionValueArray GetSetting()
      {
         lock (Settings)
            return Settings.CopyAs<Option.OptionValueArray>();
      }
   }
}

namespace Vmomi.Extension
{
   public class ExtensionServerInfo
   {
      public string Type { get; set; }
      public string Url { get; set; }
   }

   public class TaskTypeInfo
   {
      public string TaskID { get; set; }
   }

   public class EventTypeInfo
   {
      public string EventID { get; set; }
      public string EventTypeSchema { get; set; }
   }

   public class KeyValue
   {
      public string Key { get; set; }
      public string Value { get; set; }
   }

   public class ResourceInfo
   {
      public string Locale { get; set; }
      public string Module { get; set; }
      public KeyValueArray Data { get; set; }
   }

   public class ExtensionServerInfoArray : DataArray<ExtensionServerInfo> { }
   public class TaskTypeInfoArray : DataArray<TaskTypeInfo> { }
   public class EventTypeInfoArray : DataArray<EventTypeInfo> { }
   public class KeyValueArray : DataArray<KeyValue> { }
   public class ResourceInfoArray : DataArray<ResourceInfo> { }
}

namespace Vmomi.Fault
{
   public class RequestCanceled : Core.Fault
   {
      public RequestCanceled() : base("The request was canceled") { }
   }
}
