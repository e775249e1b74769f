/*
 * Wraps one automation connection to a server and exposes rule-based deployment operations:
 * creating, editing, cloning, ordering, activating and removing deploy rules, checking and
 * repairing host compliance, associating image profiles with hosts, and reading or writing deploy
 * options. Construction registers task types, event types and English task labels with the
 * connection's server extension. Many operations then create a server task, move it through
 * running and progress steps, and end it as success or error, wrapping failures in
 * DeployAutomationError. Rule-list changes read the working rule set from RuleManager, rebuild its
 * list of references and write it back through UpdateWorkingRuleSet, while individual rules are
 * changed through the web service of RbdConnectivityService. Compliance test and repair calls
 * share one lock per client, and test results can be kept per host in a dictionary saved to a file
 * named after the server GUID.
 */
namespace EvteTo.net.RBDAutomation
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using Vmomi;
    using Vmomi.Extension;
    using Vmomi.Option;
    using Vmomi.Profile;
    using EvteTo.net.ImageBuilder.Types;
    using EvteTo.net.RBDAutomation.Interop;
    using EvteTo.net.RBDAutomation.Types;
    using EvteTo.net.RBDAutomation.Utility;
    using EvteTo.VIClient.Plugins2;
    using System.IO;
    using EvteTo.net.RBDAutomation.Exceptions;
    using RbdApi = EvteTo.net.ImageBuilder.Rbd;


    /// <summary>
    /// Each instance holds one automation connection and creates its managers with a reference back
    /// to itself, so this class and the managers reach the server through the same connection.
    /// </summary>
    public class RbdClient
    {

        /// <summary>
        /// Task type identifiers. Each also appears in TaskID and has category, label and
        /// fullFormat resource keys built from the same text in setExtension, so renaming one means
        /// changing all three places.
        /// </summary>
        public const string com_evteto_rbd_CreateRule = "com.evteto.rbd.createRule";
        public const string com_evteto_rbd_RemoveRule = "com.evteto.rbd.removeRule";
        public const string com_evteto_rbd_EditRule = "com.evteto.rbd.editRule";
        public const string com_evteto_rbd_CloneRule = "com.evteto.rbd.cloneRule";
        public const string com_evteto_rbd_ActivateRuleSet = "com.evteto.rbd.activateRuleSet";
        public const string com_evteto_rbd_DeactivateRuleSet = "com.evteto.rbd.deactivateRuleSet";
        public const string com_evteto_rbd_TestDeployRuleSetCompliance = "com.evteto.rbd.testDeployRuleSetCompliance";
        public const string com_evteto_rbd_RepairDeployRuleSetCompliance = "com.evteto.rbd.repairDeployRuleSetCompliance";
        public const string com_evteto_rbd_InjectIntoCache = "com.evteto.rbd.injectIntoCache";
        public const string com_evteto_rbd_ApplyESXImageProfile = "com.evteto.rbd.ApplyESXImageProfile";
        public const string com_evteto_rbd_DownloadLogs = "com.evteto.rbd.DownloadLogs";
        public const string com_evteto_rbd_DownloadTftpBoot = "com.evteto.rbd.DownloadTftpBoot";
        public const string com_evteto_rbd_RepairDeployImageCache = "com.evteto.rbd.RepairDeployImageCache";
        public const string com_evteto_rbd_ApplyHostProfileAnswerTemplate = "com.evteto.rbd.ApplyHostProfileAnswerTemplate";
        public const string com_evteto_rbd_CheckHostProfileAnswerTemplate = "com.evteto.rbd.CheckHostProfileAnswerTemplate";

        /// <summary>
        /// Managed object type names that NormalizedManagedObjectType reports as the single kind
        /// "container".
        /// </summary>
        private static string[] _containerClassNames = new string[] { "ClusterComputeResource", "Datacenter", "Folder" };
        
        /// <summary>
        /// Set first in the constructor, because VimClient and setExtension read it during
        /// construction.
        /// </summary>
        private readonly VIAutomation _vimAutomationClient;
        public readonly RbdConnectivityService RbdConnectivityService;
        /// <summary>
        /// Protected, unlike the other managers; the rule operations below reach the working and
        /// live rule sets only through it.
        /// </summary>
        protected readonly RuleManager RuleManager;
        public readonly PxeProfileManager PxeProfileManager;
        public readonly WaiterManager WaiterManager;
        public readonly ConfigurationManager configurationManager;
        /// <summary>
        /// Latest TestResult per host, keyed by pxeHostSystem.Id. It is never null after
        /// construction, because every path through loadTestResult ends with a dictionary in place.
        /// </summary>
        public Dictionary<string, TestResult> savedTestResult;
        /// <summary>
        /// Read once from the server settings in the constructor and left null when no
        /// VirtualCenter.InstanceName option is present.
        /// </summary>
        private string _instanceName;
        public static UploadMessageEventHandler uploadMessage;
        /// <summary>
        /// All 20 task type IDs this client registers, five of them as literals without a matching
        /// constant. setExtension and createTaskInfo compare this array's length with the count of
        /// registered tasks, so adding an ID here triggers a new registration, and three matching
        /// resource keys must then be added in setExtension.
        /// </summary>
        private string[] TaskID = new string[] {  com_evteto_rbd_CreateRule,com_evteto_rbd_RemoveRule,com_evteto_rbd_EditRule
                                                  ,com_evteto_rbd_ApplyESXImageProfile
                                                  ,com_evteto_rbd_CloneRule,com_evteto_rbd_ActivateRuleSet,com_evteto_rbd_DeactivateRuleSet
                                                  ,com_evteto_rbd_InjectIntoCache,com_evteto_rbd_RepairDeployRuleSetCompliance
                                                  ,com_evteto_rbd_TestDeployRuleSetCompliance,com_evteto_rbd_DownloadLogs,
                                                  com_evteto_rbd_DownloadTftpBoot,"com.evteto.rbd.commitBundle","com.evteto.rbd.exportBundleIso","com.evteto.rbd.exportBundleZip"
                                                  ,"com.evteto.rbd.connectDepot","com.evteto.rbd.disconnectDepot",
                                                  com_evteto_rbd_RepairDeployImageCache
                                                  ,com_evteto_rbd_ApplyHostProfileAnswerTemplate
                                                  ,com_evteto_rbd_CheckHostProfileAnswerTemplate
                                                 };

        /// <summary>
        /// Builds the client and registers its task types before any task can be created. A null
        /// savePath turns off saving of test results; otherwise results go to a file under savePath
        /// named by the server GUID.
        /// </summary>
        public RbdClient(VIAutomation vimClient, string savePath)
        {
            if (vimClient == null)
            {
                throw new ArgumentNullException("VIAutomation");
            }
            _vimAutomationClient = vimClient;
            RbdConnectivityService = new RbdConnectivityService(this);
            RuleManager = new RuleManager(this);
            PxeProfileManager = new PxeProfileManager(this);
            WaiterManager = new WaiterManager(this);
            configurationManager = new ConfigurationManager(this);
            // Registration runs here; createTaskInfo repeats it only when the registered task list
            // is missing or its count no longer equals TaskID.Length.
            setExtension();
            // fileName must be set before loadTestResult, which checks it through SaveTestResult.
            if (savePath != null) fileName = Path.Combine(savePath, vimClient.vCenterGuid);
            loadTestResult();
            // Scans the server settings for the instance name and stops at the first match.
            foreach (OptionValue option in _vimAutomationClient.serviceInstanceContent.Setting.GetSetting())
            {
                if (option.Key == "VirtualCenter.InstanceName")
                {
                    _instanceName = option.Value.ToString();
                    break;
                }
            }
            
        }
        
        public string InstanceName
        {
            get { return _instanceName; }
        }

        private string fileName=null;
        /// <summary>
        /// True only when a save path was given to the constructor.
        /// </summary>
        public bool SaveTestResult { get { return !( fileName == null); } }
        /// <summary>
        /// Restores saved results from fileName when saving is on and the file exists. Any
        /// exception while reading is swallowed; a null or unreadable result, a missing file or
        /// disabled saving all end with a new empty dictionary.
        /// </summary>
        public void loadTestResult()
        {
            if (SaveTestResult)
            {
                if (File.Exists(fileName))
                {
                    try
                    {
                        savedTestResult = (Dictionary<string, TestResult>)FileObject.FileToObject(fileName);
                    }
                    catch
                    {
 
                    }
                    if (savedTestResult != null)
                    {
                        return;
                    }
                }
            }
            savedTestResult = new Dictionary<string, TestResult>();
        }
        /// <summary>
        /// Stores the host's current testResult under its Id, replacing any earlier entry, and when
        /// saving is on rewrites the whole dictionary to fileName on every call. Exceptions from
        /// writing the file are not caught here.
        /// </summary>
        public void saveTestResult(pxeHostSystem hostSystem)
        {
            if (savedTestResult.ContainsKey(hostSystem.Id)) savedTestResult[hostSystem.Id] = hostSystem.testResult;
            else savedTestResult.Add(hostSystem.Id, hostSystem.testResult);
            if (SaveTestResult)
            {
                FileObject.ObjectToFile(savedTestResult, fileName);
            }
        }

        /// <summary>
        /// Maps ClusterComputeResource, Datacenter and Folder to "container" and passes any other
        /// name through; "Datacenter" gives "container", while "HostProfile" stays "HostProfile".
        /// The match is exact and case-sensitive.
        /// </summary>
        private string NormalizedManagedObjectType(string typeName)
        {
            if (((IList<string>)_containerClassNames).Contains(typeName))
            {
                return "container";
            }
            return typeName;
        }

        /// <summary>
        /// Pass-through properties exposing values of the wrapped connection.
        /// </summary>
        public string userName
        {
            get
            {
                return _vimAutomationClient.userName;
            }
        }
        public VIApp ConnectivityService
        {
            get
            {
                return _vimAutomationClient.ConnectivityService;
            }
        }
        public string vCenterGuid
        {
            get
            {
                return _vimAutomationClient.vCenterGuid;
            }
        }
        public string ConnectionId
        {
            get
            {
                return _vimAutomationClient.ConnectionId;
            }

        }
        public VIAutomation VimClient
        {
            get
            {
                return _vimAutomationClient;
            }
        }
        /// <summary>
        /// Downloads the server's log bundle to the local path fileName under a DownloadLogs task
        /// on the root folder. The connection's session key is sent as the vimSessionKey query
        /// parameter of the address RbdConnectivityService returns for "logs". Only a WebException
        /// marks the task as an error and is rethrown wrapped in DeployAutomationError.
        /// </summary>
        public void downloadLog(string fileName)
        {
            TaskInfo taskInfo = createTaskInfo(VimClient, com_evteto_rbd_DownloadLogs);
            taskInfo.Task.SetState(TaskInfo.State.running, null, null);
            try
            {
                using (WebClient client = new WebClient())
                {
                    taskInfo.Task.UpdateProgress(10);
                    string logsAddr = String.Format("{0}?vimSessionKey={1}", RbdConnectivityService.FindServerAddress("logs"), VimClient.key);
                    client.DownloadFile(logsAddr, fileName);
                    taskInfo.Task.UpdateProgress(100);
                    taskInfo.Task.SetState(TaskInfo.State.success, null, null);
                }
            }
            catch (WebException webEx)
            {
                taskInfo.Task.SetState(TaskInfo.State.error, null, null);
                throw new DeployAutomationError(webEx);
            }
        }

        /// <summary>
        /// Same flow as downloadLog, but fetches rbd/deploy-tftp.zip from the address found for
        /// "www" and sends no session key. The relative path is appended with no separator, so that
        /// address has to end in a slash for the URL to be well formed.
        /// </summary>
        public void downloadTftpBoot(string fileName)
        {
            TaskInfo taskInfo = createTaskInfo(VimClient, com_evteto_rbd_DownloadTftpBoot);
            taskInfo.Task.SetState(TaskInfo.State.running, null, null);
            try
            {
                using (WebClient client = new WebClient())
                {
                    taskInfo.Task.UpdateProgress(10);
                    string tftp = RbdConnectivityService.FindServerAddress("www") + "rbd/deploy-tftp.zip";
                    client.DownloadFile(tftp, fileName);
                    taskInfo.Task.UpdateProgress(100);
                    taskInfo.Task.SetState(TaskInfo.State.success, null, null);
                }
            }
            catch (WebException webEx)
            {
                taskInfo.Task.SetState(TaskInfo.State.error, null, null);
                throw new DeployAutomationError(webEx);
            }
        }
        /// <summary>
        /// Creates a server task of type taskTypeId on the root folder, owned by the connection's
        /// user. Task types are registered again first when the registered list is missing or its
        /// count differs from TaskID.Length. The check reads this client's own extension, while the
        /// task is created through the vimClient argument.
        /// </summary>
        public TaskInfo createTaskInfo(VIAutomation vimClient, String taskTypeId)
        {
            if (VimClient.srvExtension.TaskList == null ||   VimClient.srvExtension.TaskList.Count != TaskID.Length)  setExtension();
            return vimClient.serviceInstanceContent.TaskManager.CreateTask(vimClient.serviceInstanceContent.RootFolder, taskTypeId, vimClient.userName, true);
        }
        /// <summary>
        /// Overload that attaches the task to the given host instead of the root folder, as the
        /// compliance and image profile operations below do.
        /// </summary>
        public TaskInfo createTaskInfo(VIAutomation vimClient, HostSystem hostSystem, String taskTypeId)
        {
            if (VimClient.srvExtension.TaskList == null ||  VimClient.srvExtension.TaskList.Count != TaskID.Length)  setExtension();
            return vimClient.serviceInstanceContent.TaskManager.CreateTask(hostSystem, taskTypeId, vimClient.userName, true);
        }

        /// <summary>
        /// Registers this client's task types, ten event types and English task labels with the
        /// server extension, then sends the extension with UpdateExtension. Nothing happens when
        /// the registered task count already equals TaskID.Length, so repeated calls cost only that
        /// check. The task list is replaced outright, while event and resource entries are appended
        /// to the lists already present.
        /// </summary>
        public void setExtension()
        {
            if (VimClient.srvExtension.TaskList == null ||  VimClient.srvExtension.TaskList.Count != TaskID.Length)
            {
                // The local array only holds the entries while they are appended; the server
                // receives them through TaskList.
                TaskTypeInfo[] task = new TaskTypeInfo[TaskID.Length];
                VimClient.srvExtension.TaskList = new TaskTypeInfoArray();
                for (int i = 0; i < TaskID.Length; i++)
                {
                    task[i] = new TaskTypeInfo();
                    task[i].TaskID = TaskID[i];
                    VimClient.srvExtension.TaskList.Append(task[i]);
                }
                // Event types, each with an XML schema declaring one string argument called name.
                // Ten of the twenty task IDs get an event type here; the rest get none.
                EventTypeInfo rObj = new EventTypeInfo();
                rObj.EventID = RbdClient.com_evteto_rbd_CreateRule;
                rObj.EventTypeSchema = "<EventType>" +
                    "   <eventTypeID>createRule</eventTypeID>" +
                    "   <description>Create Rule</description>" +
                    "   <arguments>" +
                    "       <argument>" +
                    "           <name>name</name>" +
                    "<type>string</type>" +
                    "       </argument>" +
                    "   </arguments>" +
                    "</EventType>";
                VimClient.srvExtension.EventList.Append(rObj);
                rObj = new EventTypeInfo();
                rObj.EventID = RbdClient.com_evteto_rbd_EditRule;
                rObj.EventTypeSchema = "<EventType>" +
                    "   <eventTypeID>editRule</eventTypeID>" +
                    "   <description>Edit Rule</description>" +
                    "   <arguments>" +
                    "       <argument>" +
                    "           <name>name</name>" +
                    "<type>string</type>" +
                    "       </argument>" +
                    "   </arguments>" +
                    "</EventType>";
                VimClient.srvExtension.EventList.Append(rObj);
                rObj = new EventTypeInfo();
                rObj.EventID = RbdClient.com_evteto_rbd_ApplyESXImageProfile;
                rObj.EventTypeSchema = "<EventType>" +
                    "   <eventTypeID>ApplyESXImageProfile</eventTypeID>" +
                    "   <description>Apply ESX  Image profile</description>" +
                    "   <arguments>" +
                    "       <argument>" +
                    "           <name>name</name>" +
                    "<type>string</type>" +
                    "       </argument>" +
                    "   </arguments>" +
                    "</EventType>";
                VimClient.srvExtension.EventList.Append(rObj);
                rObj = new EventTypeInfo();
                rObj.EventID = RbdClient.com_evteto_rbd_RemoveRule;
                rObj.EventTypeSchema = "<EventType>" +
                    "   <eventTypeID>removeRule</eventTypeID>" +
                    "   <description>Remove Rule</description>" +
                    "   <arguments>" +
                    "       <argument>" +
                    "           <name>name</name>" +
                    "<type>string</type>" +
                    "       </argument>" +
                    "   </arguments>" +
                    "</EventType>";
                VimClient.srvExtension.EventList.Append(rObj);
                rObj = new EventTypeInfo();
                rObj.EventID = RbdClient.com_evteto_rbd_CloneRule;
                rObj.EventTypeSchema = "<EventType>" +
                    "   <eventTypeID>cloneRule</eventTypeID>" +
                    "   <description>Clone Rule</description>" +
                    "   <arguments>" +
                    "       <argument>" +
                    "           <name>name</name>" +
                    "<type>string</type>" +
                    "       </argument>" +
                    "   </arguments>" +
                    "</EventType>";
                VimClient.srvExtension.EventList.Append(rObj);
                rObj = new EventTypeInfo();
                rObj.EventID = RbdClient.com_evteto_rbd_DeactivateRuleSet;
                rObj.EventTypeSchema = "<EventType>" +
                    "   <eventTypeID>deactivateRuleSet</eventTypeID>" +
                    "   <description>Deactivate Rule Set</description>" +
                    "   <arguments>" +
                    "       <argument>" +
                    "           <name>name</name>" +
                    "<type>string</type>" +
                    "       </argument>" +
                    "   </arguments>" +
                    "</EventType>";
                VimClient.srvExtension.EventList.Append(rObj);
                rObj = new EventTypeInfo();
                rObj.EventID = RbdClient.com_evteto_rbd_TestDeployRuleSetCompliance;
                rObj.EventTypeSchema = "<EventType>" +
                    "   <eventTypeID>TestDeployRuleSetCompliance</eventTypeID>" +
                    "   <description>Test Rule Set</description>" +
                    "   <arguments>" +
                    "       <argument>" +
                    "           <name>name</name>" +
                    "<type>string</type>" +
                    "       </argument>" +
                    "   </arguments>" +
                    "</EventType>";
                VimClient.srvExtension.EventList.Append(rObj);
                rObj = new EventTypeInfo();
                rObj.EventID = RbdClient.com_evteto_rbd_RepairDeployRuleSetCompliance;
                rObj.EventTypeSchema = "<EventType>" +
                    "   <eventTypeID>RepairDeployRuleSetCompliance</eventTypeID>" +
                    "   <description>Test Rule Set</description>" +
                    "   <arguments>" +
                    "       <argument>" +
                    "           <name>name</name>" +
                    "<type>string</type>" +
                    "       </argument>" +
                    "   </arguments>" +
                    "</EventType>";
                VimClient.srvExtension.EventList.Append(rObj);
                rObj = new EventTypeInfo();
                rObj.EventID = RbdClient.com_evteto_rbd_DownloadLogs;
                rObj.EventTypeSchema = "<EventType>" +
                    "   <eventTypeID>DownloadLogs</eventTypeID>" +
                    "   <description>Download AutoDeploy Logs</description>" +
                    "   <arguments>" +
                    "       <argument>" +
                    "           <name>name</name>" +
                    "<type>string</type>" +
                    "       </argument>" +
                    "   </arguments>" +
                    "</EventType>";
                VimClient.srvExtension.EventList.Append(rObj);
                rObj = new EventTypeInfo();
                rObj.EventID = RbdClient.com_evteto_rbd_DownloadTftpBoot;
                rObj.EventTypeSchema = "<EventType>" +
                    "   <eventTypeID>DownloadTftpBoot</eventTypeID>" +
                    "   <description>Download TFTP Boot files</description>" +
                    "   <arguments>" +
                    "       <argument>" +
                    "           <name>name</name>" +
                    "<type>string</type>" +
                    "       </argument>" +
                    "   </arguments>" +
                    "</EventType>";
                VimClient.srvExtension.EventList.Append(rObj);



                // Localized text for the task types: for each of the 20 IDs in TaskID there is a
                // category, a label and a fullFormat entry, 60 in all. Each key is the task ID
                // plus ".category", ".label" or ".fullFormat", and the prefix must match the ID
                // exactly, including case, as with ApplyESXImageProfile next to createRule.
                ResourceInfo resObj = new ResourceInfo();
                resObj.Locale = "en";
                resObj.Module = "task";
                resObj.Data = new KeyValueArray();
                KeyValue kvpair1 = new KeyValue();
                kvpair1.Key = "com.evteto.rbd.createRule.category";
                kvpair1.Value = "info";
                KeyValue kvpair2 = new KeyValue();
                kvpair2.Key = "com.evteto.rbd.createRule.label";
                kvpair2.Value = "Creates a new rule";
                KeyValue kvpair3 = new KeyValue();
                kvpair3.Key = "com.evteto.rbd.createRule.fullFormat";
                // Only this fullFormat text carries a {name} placeholder; the others are plain
                // text.
                kvpair3.Value = "Creates a new rule with the specified items and patterns. {name}";
                KeyValue kvpair4 = new KeyValue();
                kvpair4.Key = "com.evteto.rbd.removeRule.category";
                kvpair4.Value = "info";
                KeyValue kvpair5 = new KeyValue();
                kvpair5.Key = "com.evteto.rbd.removeRule.label";
                kvpair5.Value = "Removes a rule";
                KeyValue kvpair6 = new KeyValue();
                kvpair6.Key = "com.evteto.rbd.removeRule.fullFormat";
                kvpair6.Value = "Removes a rule from the working rule set";
                KeyValue kvpair7 = new KeyValue();
                kvpair7.Key = "com.evteto.rbd.editRule.category";
                kvpair7.Value = "info";
                KeyValue kvpair8 = new KeyValue();
                kvpair8.Key = "com.evteto.rbd.editRule.label";
                kvpair8.Value = "Edits an existing rule";
                KeyValue kvpair9 = new KeyValue();
                kvpair9.Key = "com.evteto.rbd.editRule.fullFormat";
                kvpair9.Value = "Edits an existing rule";
                KeyValue kvpair10 = new KeyValue();
                kvpair10.Key = "com.evteto.rbd.cloneRule.category";
                kvpair10.Value = "info";
                KeyValue kvpair11 = new KeyValue();
                kvpair11.Key = "com.evteto.rbd.cloneRule.label";
                kvpair11.Value = "Clones an existing rule";
                KeyValue kvpair12 = new KeyValue();
                kvpair12.Key = "com.evteto.rbd.cloneRule.fullFormat";
                kvpair12.Value = "Clones an existing rule";
                KeyValue kvpair13 = new KeyValue();
                kvpair13.Key = "com.evteto.rbd.activateRuleSet.category";
                kvpair13.Value = "info";
                KeyValue kvpair14 = new KeyValue();
                kvpair14.Key = "com.evteto.rbd.activateRuleSet.label";
                kvpair14.Value = "Activates rule";
                KeyValue kvpair15 = new KeyValue();
                kvpair15.Key = "com.evteto.rbd.activateRuleSet.fullFormat";
                kvpair15.Value = "Activates rule from the working rule set";
                KeyValue kvpair16 = new KeyValue();
                kvpair16.Key = "com.evteto.rbd.deactivateRuleSet.category";
                kvpair16.Value = "info";
                KeyValue kvpair17 = new KeyValue();
                kvpair17.Key = "com.evteto.rbd.deactivateRuleSet.label";
                kvpair17.Value = "Deactivates rule";
                KeyValue kvpair18 = new KeyValue();
                kvpair18.Key = "com.evteto.rbd.deactivateRuleSet.fullFormat";
                kvpair18.Value = "Removes rule from the active rule set";
                KeyValue kvpair19 = new KeyValue();
                kvpair19.Key = "com.evteto.rbd.injectIntoCache.category";
                kvpair19.Value = "info";
                KeyValue kvpair20 = new KeyValue();
                kvpair20.Key = "com.evteto.rbd.injectIntoCache.label";
                kvpair20.Value = "Injects Vib into cache";
                KeyValue kvpair21 = new KeyValue();
                kvpair21.Key = "com.evteto.rbd.injectIntoCache.fullFormat";
                kvpair21.Value = "Injects Vib into cache server";
                KeyValue kvpair22 = new KeyValue();
                kvpair22.Key = "com.evteto.rbd.testDeployRuleSetCompliance.category";
                kvpair22.Value = "info";
                KeyValue kvpair23 = new KeyValue();
                kvpair23.Key = "com.evteto.rbd.testDeployRuleSetCompliance.label";
                kvpair23.Value = "Check host compliance";
                KeyValue kvpair24 = new KeyValue();
                kvpair24.Key = "com.evteto.rbd.testDeployRuleSetCompliance.fullFormat";
                kvpair24.Value = "Checks whether host is compliant with rules";
                KeyValue kvpair25 = new KeyValue();
                kvpair25.Key = "com.evteto.rbd.repairDeployRuleSetCompliance.category";
                kvpair25.Value = "info";
                KeyValue kvpair26 = new KeyValue();
                kvpair26.Key = "com.evteto.rbd.repairDeployRuleSetCompliance.label";
                kvpair26.Value = "Remediate any non-compliant associations";
                KeyValue kvpair27 = new KeyValue();
                kvpair27.Key = "com.evteto.rbd.repairDeployRuleSetCompliance.fullFormat";
                kvpair27.Value = "Remediate any non-compliant associations";
                KeyValue kvpair28 = new KeyValue();
                kvpair28.Key = "com.evteto.rbd.ApplyESXImageProfile.category";
                kvpair28.Value = "info";
                KeyValue kvpair29 = new KeyValue();
                kvpair29.Key = "com.evteto.rbd.ApplyESXImageProfile.label";
                kvpair29.Value = "Associates a new image profile";
                KeyValue kvpair30 = new KeyValue();
                kvpair30.Key = "com.evteto.rbd.ApplyESXImageProfile.fullFormat";
                kvpair30.Value = "Associates the specified image profile with the specified ESXi system";
                KeyValue kvpair31 = new KeyValue();
                kvpair31.Key = "com.evteto.rbd.DownloadLogs.category";
                kvpair31.Value = "info";
                KeyValue kvpair32 = new KeyValue();
                kvpair32.Key = "com.evteto.rbd.DownloadLogs.label";
                kvpair32.Value = "Download AutoDeploy logs";
                KeyValue kvpair33 = new KeyValue();
                kvpair33.Key = "com.evteto.rbd.DownloadLogs.fullFormat";
                kvpair33.Value = "Download AutoDeploy logs zip format file";
                KeyValue kvpair34 = new KeyValue();
                kvpair34.Key = "com.evteto.rbd.DownloadTftpBoot.category";
                kvpair34.Value = "info";
                KeyValue kvpair35 = new KeyValue();
                kvpair35.Key = "com.evteto.rbd.DownloadTftpBoot.label";
                kvpair35.Value = "Download Tftp boot files";
                KeyValue kvpair36 = new KeyValue();
                kvpair36.Key = "com.evteto.rbd.DownloadTftpBoot.fullFormat";
                kvpair36.Value = "Download Tftp boot files";
                KeyValue kvpair37 = new KeyValue();
                kvpair37.Key = "com.evteto.rbd.commitBundle.category";
                kvpair37.Value = "info";
                KeyValue kvpair38 = new KeyValue();
                kvpair38.Key = "com.evteto.rbd.commitBundle.label";
                kvpair38.Value = "Commit bundle change";
                KeyValue kvpair39 = new KeyValue();
                kvpair39.Key = "com.evteto.rbd.commitBundle.fullFormat";
                kvpair39.Value = "Commit bundle change";
                KeyValue kvpair40 = new KeyValue();
                kvpair40.Key = "com.evteto.rbd.connectDepot.category";
                kvpair40.Value = "info";
                KeyValue kvpair41 = new KeyValue();
                kvpair41.Key = "com.evteto.rbd.connectDepot.label";
                kvpair41.Value = "Connects to a new depot";
                KeyValue kvpair42 = new KeyValue();
                kvpair42.Key = "com.evteto.rbd.connectDepot.fullFormat";
                kvpair42.Value = "Connects to a new depot";
                KeyValue kvpair43 = new KeyValue();
                kvpair43.Key = "com.evteto.rbd.disconnectDepot.category";
                kvpair43.Value = "info";
                KeyValue kvpair44 = new KeyValue();
                kvpair44.Key = "com.evteto.rbd.disconnectDepot.label";
                kvpair44.Value = "Disconnects a depot";
                KeyValue kvpair45 = new KeyValue();
                kvpair45.Key = "com.evteto.rbd.disconnectDepot.fullFormat";
                kvpair45.Value = "Disconnects a depot";
                KeyValue kvpair46 = new KeyValue();
                kvpair46.Key = "com.evteto.rbd.exportBundleIso.category";
                kvpair46.Value = "info";
                KeyValue kvpair47 = new KeyValue();
                kvpair47.Key = "com.evteto.rbd.exportBundleIso.label";
                kvpair47.Value = "Exports bundle to Iso file";
                KeyValue kvpair48 = new KeyValue();
                kvpair48.Key = "com.evteto.rbd.exportBundleIso.fullFormat";
                kvpair48.Value = "Exports bundle to Iso file";
                KeyValue kvpair49 = new KeyValue();
                kvpair49.Key = "com.evteto.rbd.exportBundleZip.category";
                kvpair49.Value = "info";
                KeyValue kvpair50 = new KeyValue();
                kvpair50.Key = "com.evteto.rbd.exportBundleZip.label";
                kvpair50.Value = "Exports bundle to Zip file";
                KeyValue kvpair51 = new KeyValue();
                kvpair51.Key = "com.evteto.rbd.exportBundleZip.fullFormat";
                kvpair51.Value = "Exports bundle to Zip file";
                //rbd.RepairDeployImageCache
                KeyValue kvpair52 = new KeyValue();
                kvpair52.Key = "com.evteto.rbd.RepairDeployImageCache.category";
                kvpair52.Value = "info";
                KeyValue kvpair53 = new KeyValue();
                kvpair53.Key = "com.evteto.rbd.RepairDeployImageCache.label";
                kvpair53.Value = "Repairs deploy image cache";
                KeyValue kvpair54 = new KeyValue();
                kvpair54.Key = "com.evteto.rbd.RepairDeployImageCache.fullFormat";
                kvpair54.Value = "Repairs deploy image cache";
                //rbd.CheckHostProfileAnswerTemplate
                KeyValue kvpair55 = new KeyValue();
                kvpair55.Key = "com.evteto.rbd.CheckHostProfileAnswerTemplate.category";
                kvpair55.Value = "info";
                KeyValue kvpair56 = new KeyValue();
                kvpair56.Key = "com.evteto.rbd.CheckHostProfileAnswerTemplate.label";
                kvpair56.Value = "Checks host profile answer template applicability";
                KeyValue kvpair57 = new KeyValue();
                kvpair57.Key = "com.evteto.rbd.CheckHostProfileAnswerTemplate.fullFormat";
                kvpair57.Value = "Checks host profile answer template applicability";
                //rbd.ApplyHostProfileAnswerTemplate
                KeyValue kvpair58 = new KeyValue();
                kvpair58.Key = "com.evteto.rbd.ApplyHostProfileAnswerTemplate.category";
                kvpair58.Value = "info";
                KeyValue kvpair59 = new KeyValue();
                kvpair59.Key = "com.evteto.rbd.ApplyHostProfileAnswerTemplate.label";
                kvpair59.Value = "Applies host profile answer template";
                KeyValue kvpair60 = new KeyValue();
                kvpair60.Key = "com.evteto.rbd.ApplyHostProfileAnswerTemplate.fullFormat";
                kvpair60.Value = "Applies host profile answer template";                

                // Entries are appended in pair order, giving category, label and fullFormat for
                // each task in turn.
                resObj.Data.Append(kvpair1);
                resObj.Data.Append(kvpair2);
                resObj.Data.Append(kvpair3);
                resObj.Data.Append(kvpair4);
                resObj.Data.Append(kvpair5);
                resObj.Data.Append(kvpair6);
                resObj.Data.Append(kvpair7);
                resObj.Data.Append(kvpair8);
                resObj.Data.Append(kvpair9);
                resObj.Data.Append(kvpair10);
                resObj.Data.Append(kvpair11);
                resObj.Data.Append(kvpair12);
                resObj.Data.Append(kvpair13);
                resObj.Data.Append(kvpair14);
                resObj.Data.Append(kvpair15);
                resObj.Data.Append(kvpair16);
                resObj.Data.Append(kvpair17);
                resObj.Data.Append(kvpair18);
                resObj.Data.Append(kvpair19);
                resObj.Data.Append(kvpair20);
                resObj.Data.Append(kvpair21);
                resObj.Data.Append(kvpair22);
                resObj.Data.Append(kvpair23);
                resObj.Data.Append(kvpair24);
                resObj.Data.Append(kvpair25);
                resObj.Data.Append(kvpair26);
                resObj.Data.Append(kvpair27);
                resObj.Data.Append(kvpair28);
                resObj.Data.Append(kvpair29);
                resObj.Data.Append(kvpair30);
                resObj.Data.Append(kvpair31);
                resObj.Data.Append(kvpair32);
                resObj.Data.Append(kvpair33);
                resObj.Data.Append(kvpair34);
                resObj.Data.Append(kvpair35);
                resObj.Data.Append(kvpair36);
                resObj.Data.Append(kvpair37);
                resObj.Data.Append(kvpair38);
                resObj.Data.Append(kvpair39);
                resObj.Data.Append(kvpair40);
                resObj.Data.Append(kvpair41);
                resObj.Data.Append(kvpair42);
                resObj.Data.Append(kvpair43);
                resObj.Data.Append(kvpair44);
                resObj.Data.Append(kvpair45);
                resObj.Data.Append(kvpair46);
                resObj.Data.Append(kvpair47);
                resObj.Data.Append(kvpair48);
                resObj.Data.Append(kvpair49);
                resObj.Data.Append(kvpair50);
                resObj.Data.Append(kvpair51);
                resObj.Data.Append(kvpair52);
                resObj.Data.Append(kvpair53);
                resObj.Data.Append(kvpair54);
                resObj.Data.Append(kvpair55);
                resObj.Data.Append(kvpair56);
                resObj.Data.Append(kvpair57);
                resObj.Data.Append(kvpair58);
                resObj.Data.Append(kvpair59);
                resObj.Data.Append(kvpair60);


                // UpdateExtension comes last because it sends the extension object as it stands,
                // so the task, event and resource lists must be complete by this point.
                VimClient.srvExtension.ResourceList.Append(resObj);
                VimClient.serviceInstanceContent.ExtensionManager.UpdateExtension(VimClient.srvExtension);
            }
        }

        /// <summary>
        /// Activates the supplied rule.  If more than one rule is supplied, then they will be activated in the order that they are in the array.
        /// </summary>
        public DeployRuleSet ActivateDeployRule(DeployRuleWrapper[] _rule)
        {
            // Appends the rules at the end of the working set, with activation not suppressed.
            return AddDeployRule(_rule, null, false, com_evteto_rbd_ActivateRuleSet);
        }
        /// <summary>
        /// Adds no rules; _at still goes through the range check in AddDeployRule, so a value above
        /// the rule count fails the task.
        /// </summary>
        public DeployRuleSet ActivateDeployRule(uint _at)
        {
            return AddDeployRule(null, _at, false, com_evteto_rbd_ActivateRuleSet);
        }

        /// <summary>
        /// Inserts the resolved references of _rule into the working rule set's list and writes the
        /// set back through RuleManager, under a task of type taskTypeId. With _at null the rules
        /// are appended; otherwise they go in from zero-based position _at. With three existing
        /// rules, _at = 3 appends after them, _at = 0 puts the new rules first, and _at = 4 fails
        /// the task with IndexOutOfRangeException.
        /// </summary>
        public DeployRuleSet AddDeployRule(DeployRuleWrapper[] _rule, uint? _at, Boolean _noActivate, string taskTypeId)
        {
            TaskInfo taskInfo = createTaskInfo(VimClient, taskTypeId);
            taskInfo.Task.SetState(TaskInfo.State.running, null, null);
            DeployRuleSet _workingSet = RuleManager.GetWorkingRuleSet();
            // The position is checked against the working set's RuleList before any rule is
            // resolved, so a bad position fails before any server lookup.
            if (_at != null && _at > _workingSet.RuleList.Length)
            {
                taskInfo.Task.SetState(TaskInfo.State.error, null, null);
                throw new IndexOutOfRangeException("Position value is invalid for the given DeployRuleSet");
            }
            RbdApi.RuleSetRuleSetSpec _spec = _workingSet.Spec;
            List<RbdApi.ManagedObjectReference> rules = new List<RbdApi.ManagedObjectReference>();
            // With no rules given (activation by position), nothing is added and the working set is activated as it is.
            RbdApi.ManagedObjectReference[] _rm = new RbdApi.ManagedObjectReference[_rule == null ? 0 : _rule.Length];
            taskInfo.Task.UpdateProgress(20);
            for (int i = 0; i < _rm.Length; i++)
            {
                try
                {
                    // A failure resolving any wrapper ends the task as an error before the working
                    // set is written.
                    DeployRule _r = _rule[i].Resolve(this);
                    _rm[i] = _r.moref;
                }
                catch (Exception ex)
                {
                    taskInfo.Task.SetState(TaskInfo.State.error, null, null);
                    throw new DeployAutomationError(ex);
                }
            }
            taskInfo.Task.UpdateProgress(50);
            // A set with no rules yet has a null ruleList, so existing references are copied only
            // when present.
            if (_spec.ruleList != null)
            {
                rules.AddRange(_spec.ruleList);
            }
            if (_at == null)
            {
                rules.AddRange(_rm);
            }
            else
            {
                // InsertRange keeps the order of _rule, so the first wrapper lands at _at and the
                // others follow it.
                rules.InsertRange((int)_at, _rm);
            }

            taskInfo.Task.UpdateProgress(70);
            _spec.ruleList = rules.ToArray();
            try
            {
                // The finally block marks the task successful after a normal return; the catch
                // clears taskInfo so the finally does not overwrite the error state with success.
                return RuleManager.UpdateWorkingRuleSet(_spec, _noActivate);
            }
            catch (Exception ex)
            {
                taskInfo.Task.SetState(TaskInfo.State.error, null, null);
                taskInfo = null;
                throw new DeployAutomationError(ex);
            }
            finally
            {
                if (taskInfo != null) taskInfo.Task.SetState(TaskInfo.State.success, null, null);
            }
        }
        /// <summary>
        /// Deletes the supplied rule.  If more than one is supplied then they are deleted in the order that they are in the array.
        /// </summary>
        public DeployRuleSet DeleteDeployRule(DeployRuleWrapper[] _rule)
        {
            // -1 means no position is used; rules are located by reference.
            return RemoveDeployRule(_rule, -1, true, false, com_evteto_rbd_RemoveRule);
        }
        public DeployRuleSet DeleteDeployRule(int _at)
        {
            // _at is a zero-based index into the working set's rule list, and the rule at it is
            // destroyed on the server.
            return RemoveDeployRule(null, _at, true, false, com_evteto_rbd_RemoveRule);
        }
        /// <summary>
        /// Deactivate  the supplied rule.  If more than one is supplied then they are deactivated in the order that they are in the array.
        /// </summary>
        public DeployRuleSet DeactivateDeployRule(DeployRuleWrapper[] _rule)
        {
            // Same as deleting but with _delete false: the rules leave the working set and remain
            // on the server.
            return RemoveDeployRule(_rule, -1, false, false, com_evteto_rbd_DeactivateRuleSet);
        }
        public DeployRuleSet DeactivateDeployRule(int _at)
        {
            return RemoveDeployRule(null, _at, false, false, com_evteto_rbd_DeactivateRuleSet);
        }
        /// <summary>
        /// Takes rules out of the working rule set, by matching reference when _rule is given or by
        /// zero-based index _at otherwise, and writes the shortened list back. With _delete true
        /// the rule objects are also destroyed on the server, which is what separates delete from
        /// deactivate. With _rule null and _at equal to -1, the list is written back unchanged.
        /// </summary>
        private DeployRuleSet RemoveDeployRule(DeployRuleWrapper[] _rule, int _at, bool _delete, Boolean _noActivate, string taskTypeId)
        {
            int progress = 10;
            TaskInfo taskInfo = createTaskInfo(VimClient, taskTypeId);
            taskInfo.Task.SetState(TaskInfo.State.running, null, null);
                DeployRuleSet _workingSet = RuleManager.GetWorkingRuleSet();
                RbdApi.RbdService ws = RbdConnectivityService.WebService;
                RbdApi.RuleSetRuleSetSpec _spec = _workingSet.Spec;
                List<RbdApi.ManagedObjectReference> rules = new List<RbdApi.ManagedObjectReference>();
                if (_spec.ruleList != null)
                {
                    rules.AddRange(_spec.ruleList);
                }
                taskInfo.Task.UpdateProgress(progress);          
                if (_rule != null)
                {
                    try
                    {
                        // A reference matches when both its type and its value equal those of a
                        // resolved wrapper. Every wrapper is resolved again for each reference in
                        // the list, so the number of resolutions is rules times wrappers.
                        rules.RemoveAll(delegate(RbdApi.ManagedObjectReference moref)
                        {
                            foreach (DeployRuleWrapper drw in _rule)
                            {
                                DeployRule rule = drw.Resolve(this);
                                if (rule.moref.type == moref.type && rule.moref.Value == moref.Value)
                                {
                                    return true;
                                }
                            }
                            return false;
                        });
                    }
                    catch (Exception ex)
                    {
                        taskInfo.Task.SetState(TaskInfo.State.error, null, null);
                        taskInfo = null;
                        throw new DeployAutomationError(ex);
                    }
                    // Rules are destroyed after leaving the in-memory list but before the new list
                    // is sent; if a destroy call fails, the working set on the server keeps its
                    // earlier list.
                    if (_delete)
                    {
                        // Spreads progress from 10 to 80 over the rules by integer division; with
                        // three rules the step is 23, so progress goes 33, 56, 79.
                        int step = (80 - progress) / _rule.Length;
                        try
                        {
                            foreach (DeployRuleWrapper drw in _rule)
                            {
                                DeployRule rule = drw.Resolve(this);
                                ws.DestroyRule(rule.moref);
                                progress += step;
                                taskInfo.Task.UpdateProgress(progress);
                            }
                        }
                        catch (Exception)
                        {
                            taskInfo.Task.SetState(TaskInfo.State.error, null, null);
                            throw;
                        }
                    }
                }
                else if (_at != -1)
                {
                    try
                    {
                        if (_delete)
                        {
                            // The moref is read by index before RemoveAt shifts the list. _at is
                            // zero-based, and an out-of-range value throws from the list, with the
                            // task marked as an error.
                            ws.DestroyRule(rules[_at]);
                        }
                        rules.RemoveAt(_at);
                    }
                    catch (Exception)
                    {
                        taskInfo.Task.SetState(TaskInfo.State.error, null, null);
                        throw;
                    }
                    progress += 20;
                    taskInfo.Task.UpdateProgress(progress);
                }
                // Progress is set to 90 before the update, and as in AddDeployRule the catch
                // clears taskInfo so the finally leaves the error state in place.
                _spec.ruleList = rules.ToArray();
                try
                {
                    taskInfo.Task.UpdateProgress(90);
                    return RuleManager.UpdateWorkingRuleSet(_spec, _noActivate);
                }
                catch (Exception ex)
                {

                    taskInfo.Task.SetState(TaskInfo.State.error, null, null);
                    taskInfo = null;
                    throw new DeployAutomationError(ex);
                }
                finally
                {
                  if (taskInfo != null)  taskInfo.Task.SetState(TaskInfo.State.success, null, null);
                }
          
        }

        /// <summary>
        /// Gets the supplied rules in this rule set
        /// </summary>
        /// <param name="_name">name of the rule(s)</param>
        public List<DeployRule> GetDeployRule(string[] _name)
        {
            return RuleManager.GetRulesByName(_name);
        }
        /// <summary>
        /// Returns the live set, as distinct from the working set that AddDeployRule and
        /// RemoveDeployRule change.
        /// </summary>
        public DeployRuleSet GetLiveRuleSet()
        {
            return RuleManager.GetLiveRuleSet();
        }

        public DeployRuleSet GetWorkingRuleSet()
        {
            return RuleManager.GetWorkingRuleSet();
        }
        /// <summary>
        /// Creates a new DeployRule
        /// </summary>
        /// <param name="_name">The name of the new DeployRule</param>
        /// <param name="_imageProfile">Optional ImageProfile</param>
        /// <param name="_folder">Optional HostSystemFolder</param>
        /// <param name="_hostProfile">Optional HostProfile</param>
        /// <param name="_pattern">Collection of patterns to match</param>
        public DeployRule NewDeployRule(string _name, RemoteImageProfile _imageProfile, ManagedEntity _folder, Profile _hostProfile, ICollection<RbdApi.RulePattern> _pattern)
        {
            return mgmDeployRule(null, _name, _imageProfile, _folder, _hostProfile, _pattern, com_evteto_rbd_CreateRule);
        }
        /// <summary>
        /// Edits an existing DeployRule
        /// </summary>
        /// <param name="_rule">The DeployRule to edit</param>
        /// <param name="_imageProfile">Optional ImageProfile</param>
        /// <param name="_folder">Optional HostSystemFolder</param>
        /// <param name="_hostProfile">Optional HostProfile</param>
        /// <param name="_pattern">Collection of patterns to match</param>
        public DeployRule EditDeployRule(DeployRuleWrapper _rule, RemoteImageProfile _imageProfile, ManagedEntity _folder, Profile _hostProfile, ICollection<RbdApi.RulePattern> _pattern)
        {
            return mgmDeployRule(_rule, null, _imageProfile, _folder, _hostProfile, _pattern, com_evteto_rbd_EditRule);
        }
        public DeployRule CopyDeployRule(DeployRuleWrapper _rule, string _name, RemoteImageProfile _imageProfile, ManagedEntity _folder, Profile _hostProfile, ICollection<RbdApi.RulePattern> _pattern)
        {
            return mgmDeployRule(_rule, _name, _imageProfile, _folder, _hostProfile, _pattern, com_evteto_rbd_CloneRule);
        }
        /// <summary>
        /// Shared body of create, edit and clone. A null _rule starts from an empty spec and
        /// metadata; otherwise the resolved rule's metadata and spec are reused, and a non-null
        /// _name replaces the name. The spec is validated on the server, and then a new rule is
        /// created with CreateRule and returned, so even an edit returns a rule with a new
        /// reference.
        /// </summary>
        private DeployRule mgmDeployRule(DeployRuleWrapper _rule, string _name, RemoteImageProfile _imageProfile, ManagedEntity _folder, Profile _hostProfile, ICollection<RbdApi.RulePattern> _pattern, string taskTypeId)
        {
               TaskInfo taskInfo = createTaskInfo(VimClient, taskTypeId);
               taskInfo.Task.SetState(TaskInfo.State.running, null, null);
                DeployRule drState = null;
                RbdApi.RuleRuleMetadata _meta = null;
                RbdApi.RuleRuleSpec _spec = null;
                RbdApi.RbdService ws = RbdConnectivityService.WebService;

                // Patterns alone are not enough; at least one of image profile, folder or host
                // profile has to be given.
                if (_imageProfile == null && _folder == null && _hostProfile == null)
                {
                    taskInfo.Task.SetState(TaskInfo.State.error, null, null);
                    throw new DeployAutomationError("one Item has to be defined");
                }
                if (_rule == null)
                {
                    _spec = new RbdApi.RuleRuleSpec();
                    _meta = new RbdApi.RuleRuleMetadata();
                }
                else
                {
                    try
                    {
                        drState = _rule.Resolve(this);
                        taskInfo.Task.UpdateProgress(10);
                    }
                    catch (Exception ex)
                    {
                        taskInfo.Task.SetState(TaskInfo.State.error, null, null);
                        throw new DeployAutomationError(ex);
                    }
                    _meta = drState.Metadata;
                    _spec = drState.Spec;
                }
                if (_name != null)
                {
                    _meta.name = _name;
                }
                // A null or empty pattern collection gives an empty pattern array rather than
                // null.
                if (_pattern == null || _pattern.Count == 0)
                {
                    _spec.patternList = new RbdApi.RulePattern[0];
                }
                else
                {
                    _spec.patternList = new RbdApi.RulePattern[_pattern.Count];
                    _pattern.CopyTo(_spec.patternList, 0);
                }
                // create collection of items in rule
                List<RbdApi.ManagedObjectReference> items = new List<RbdApi.ManagedObjectReference>();
                List<string> inventoryTypes = new List<string>();
                RbdApi.ManagedObjectReference rbdMoRef;
                // Items are added in a fixed order: folder, then host profile, then image profile.
                if (_folder != null)
                {
                    rbdMoRef = RbdHelper.ConvertToRbdMoRef(this, _folder);
                    inventoryTypes.Add(NormalizedManagedObjectType(rbdMoRef.type));
                    items.Add(rbdMoRef);
                }
                taskInfo.Task.UpdateProgress(20);
                if (_hostProfile != null)
                {
                    rbdMoRef = RbdHelper.ConvertToRbdMoRef(this, _hostProfile);
                    inventoryTypes.Add(NormalizedManagedObjectType(rbdMoRef.type));
                    items.Add(rbdMoRef);
                }
                taskInfo.Task.UpdateProgress(30);
                // A failure converting the image profile ends the task as an error and is wrapped
                // in DeployAutomationError.
                if (_imageProfile != null)
                {
                    try
                    {
                        rbdMoRef = RbdHelper.ConvertToRbdMoRef(this, _imageProfile);
                        inventoryTypes.Add(NormalizedManagedObjectType(rbdMoRef.type));
                        items.Add(rbdMoRef);
                    }
                    catch (Exception ex)
                    {
                        taskInfo.Task.SetState(TaskInfo.State.error, null, null);
                        throw new DeployAutomationError(ex);
                    }
                }
                taskInfo.Task.UpdateProgress(70);
                _spec.itemList = items.ToArray();
                try
                {
                    // Validation runs before any change is written, so an invalid spec leaves the
                    // existing rule as it was.
                    ws.ValidateRule(RuleManager.RuleManagerRef, _spec);
                }
                catch (Exception ex)
                {
                    taskInfo.Task.SetState(TaskInfo.State.error, null, null);
                    throw new DeployAutomationError(ex);
                }
                taskInfo.Task.UpdateProgress(80);
                // Edit path: the existing rule is renamed and updated before its replacement is
                // created. With the original name "web", the old rule becomes ".web-" followed by
                // a new GUID and gets the new spec, and _meta.name is set back to "web" for the
                // CreateRule call below. Create and clone skip this block because they pass a
                // name.
                if (_name == null)
                {
                    try
                    {
                        Guid guid = Guid.NewGuid();
                        string _swp = _meta.name;
                        _meta.name = "." + _meta.name + "-" + guid.ToString();
                        ws.UpdateRuleSpec(drState.moref, _spec);
                        ws.UpdateRuleMetadata(drState.moref, _meta);
                        _meta.name = _swp;
                    }
                    catch (Exception ex)
                    {
                        taskInfo.Task.SetState(TaskInfo.State.error, null, null);
                        throw new DeployAutomationError(ex);
                    }
                }
                taskInfo.Task.UpdateProgress(90);
                DeployRule mDRState;
                try
                {
                    // CreateRule receives the original name and the validated spec; the returned
                    // reference is wrapped in a new DeployRule.
                    RbdApi.ManagedObjectReference moref = ws.CreateRule(RuleManager.RuleManagerRef, _meta, _spec);
                    mDRState = new DeployRule(this, moref);
                 
                }
                catch (Exception ex)
                {
                    taskInfo.Task.SetState(TaskInfo.State.error, null, null);
                    throw new DeployAutomationError(ex);
                }
                taskInfo.Task.SetState(TaskInfo.State.success, null, null);
                return mDRState;
           
        }
        /// <summary>
        /// Sets metadata on a rule
        /// </summary>
        public DeployRule SetDeployRule(DeployRuleWrapper _rule, string _name, VIObjectCore[] _item, ICollection<RbdApi.RulePattern> _pattern, bool _allHosts)
        {
            // Changes an existing rule in place on its current reference, with no task and no
            // ValidateRule call, unlike EditDeployRule.
            RbdApi.RbdService ws = RbdConnectivityService.WebService;
            DeployRule _dr = null;
            try
            {
                _dr = _rule.Resolve(this);
            }
            catch (Exception ex)
            {
                throw new DeployAutomationError(ex);
            }
            if (_name != null)
            {
                RbdApi.RuleRuleMetadata _meta = _dr.Metadata;
                _meta.name = _name;
                try
                {
                    ws.UpdateRuleMetadata(_dr.moref, _meta);
                }
                catch (Exception ex)
                {
                    throw new DeployAutomationError(ex);
                }
            }
            RbdApi.RuleRuleSpec _spec = _dr.Spec;
            // _allHosts takes precedence over _pattern and sets the pattern list to null; a null
            // _pattern without _allHosts keeps the current patterns.
            if (_allHosts)
            {
                _spec.patternList = null;
            }
            else if (_pattern != null)
            {
                _spec.patternList = new RbdApi.RulePattern[_pattern.Count];
                _pattern.CopyTo(_spec.patternList, 0);
            }
            // A non-null _item replaces the whole item list, converted in the given order; an
            // empty array leaves the rule with no items.
            if (_item != null)
            {
                _spec.itemList = new RbdApi.ManagedObjectReference[_item.Length];
                for (int _i = 0; _i < _item.Length; _i++)
                {
                    _spec.itemList[_i] = RbdHelper.ConvertToRbdMoRef(this, _item[_i]);
                }
            }
            // The spec is sent only when patterns, items or the all-hosts flag were given, so a
            // name-only call updates just the metadata.
            if (_pattern != null || _item != null || _allHosts)
            {
                try
                {
                    ws.UpdateRuleSpec(_dr.moref, _spec);
                }
                catch (Exception ex)
                {
                    throw new DeployAutomationError(ex);
                }
            }
            // Invalidate runs on every returning path, whether or not anything was sent.
            _dr.Invalidate();
            return _dr;
        }
        /// <summary>
        /// Uses the service and RuleManager of the client argument rather than this instance. A
        /// null host returns null instead of throwing, and server errors are passed on unwrapped.
        /// </summary>
        public RbdApi.RuleManagerHostAttribute[] GetVMHostAttributes(RbdClient client, HostSystem _host)
        {
            if (_host == null) return null;
            RbdApi.RbdService ws = client.RbdConnectivityService.WebService;
            RuleManager rm = client.RuleManager;
            return ws.HostAttributeList(rm.RuleManagerRef, RbdHelper.ConvertToRbdMoRef(client, _host));
        }
       
        /// <summary>
        /// Activates _ruleSet, or the working rule set when it is null, through the client
        /// argument, and returns the reference the server gives back.
        /// </summary>
        public RbdApi.ManagedObjectReference SwitchActiveDeployRuleSet(RbdClient client, DeployRuleSet _ruleSet)
        {
            RbdApi.RbdService ws = client.RbdConnectivityService.WebService;
            RuleManager rm = client.RuleManager;
            if (_ruleSet == null)
            {
                _ruleSet = rm.GetWorkingRuleSet();
            }
            try
            {
                return ws.Activate(rm.RuleManagerRef, _ruleSet.moref);
            }
            catch (Exception ex)
            {
                throw new DeployAutomationError(ex);
            }
        }
        /// <summary>
        /// Walks every PXE profile and then every rule of the live rule set, running the conversion
        /// helpers on each image profile found, under a RepairDeployImageCache task. Profiles
        /// without an image profile are skipped, and a profile's image is converted only when the
        /// server lists entities associated with that profile. Any failure ends the task as an
        /// error, wrapped in DeployAutomationError.
        /// </summary>
        public void RepairDeployImageCache()
        {
            TaskInfo taskInfo = createTaskInfo(VimClient, com_evteto_rbd_RepairDeployImageCache);
            taskInfo.Task.SetState(TaskInfo.State.running, null, null);
            RbdApi.RbdService ws = RbdConnectivityService.WebService;
            DeployRuleSet _rs = RuleManager.GetLiveRuleSet();
            int progress = 10;
            taskInfo.Task.UpdateProgress(progress);
            ICollection<PxeProfile> profiles = null;
            try
            {
                profiles = PxeProfileManager.GetProfilesByName(null);
                if (profiles.Count > 0)
                {
                    // Profiles share 50 progress points by integer division: four profiles give a
                    // step of 12, and more than 50 profiles give 0, so progress does not move.
                    // Skipped profiles do not advance progress.
                    int step = 50 / profiles.Count;
                    foreach (PxeProfile _pxeProfile in profiles)
                    {
                        RemoteImageProfile _profile = _pxeProfile.ImageProfile;
                        if (_profile == null)
                        {
                            continue;
                        }
                        RbdApi.ManagedObjectReference[] rbdMoRefs =
                                    ws.RetrievePxeProfileEntityList(
                                            _pxeProfile.moref
                                    );
                        if (rbdMoRefs != null && rbdMoRefs.Length > 0)
                        {
                            try
                            {
                                RbdHelper.ConvertToPxeProfile(this, _profile);
                            }
                            catch (Exception ex)
                            {
                                throw new DeployAutomationError(ex);
                            }
                        }
                        progress += step;
                        taskInfo.Task.UpdateProgress(progress);
                    }
                }
                if (_rs.RuleList.Length > 0)
                {
                    // Rules share 40 points the same way; with three rules the step is 13, for at
                    // most 39 points.
                    int step = 40 / _rs.RuleList.Length;
                    foreach (DeployRule _rule in _rs.RuleList)
                    {
                        foreach (Object _o in _rule.ItemList)
                        {
                            // Only items that are image profiles are converted; folders and host
                            // profiles in a rule's items are passed over.
                            if (_o is RemoteImageProfile)
                            {
                                RemoteImageProfile _profile = (RemoteImageProfile)_o;
                                try
                                {
                                    RbdHelper.ConvertToRbdMoRef(this, _profile);
                                }
                                catch (Exception ex)
                                {
                                    throw new DeployAutomationError(ex);
                                }
                            }
                        }
                        progress += step;
                        taskInfo.Task.UpdateProgress(progress);
                    }
                }
                taskInfo.Task.SetState(TaskInfo.State.success, null, null);
            }
            catch (Exception ex)
            {
                taskInfo.Task.SetState(TaskInfo.State.error, null, null);
                taskInfo = null;
                throw new DeployAutomationError(ex);
            }
        }
         
        /// <summary>
        /// Replaces the working set's whole rule list with _rule in the given order, through the
        /// RuleManager of the client argument and with no task. An empty array leaves the working
        /// set with no rules.
        /// </summary>
        public DeployRuleSet SetDeployRuleSet(RbdClient client, DeployRuleWrapper[] _rule, bool _noActivate)
        {
            RuleManager rm = client.RuleManager;
            DeployRuleSet _rs = rm.GetWorkingRuleSet();
            RbdApi.RuleSetRuleSetSpec _spec = _rs.Spec;
            _spec.ruleList = new RbdApi.ManagedObjectReference[_rule.Length];
            for (int _i = 0; _i < _rule.Length; _i++)
            {
                try
                {
                    DeployRule rule = _rule[_i].Resolve(client);
                    _spec.ruleList[_i] = rule.moref;
                }
                catch (Exception ex)
                {
                    throw new DeployAutomationError(ex);
                }
            }
            try
            {
                return rm.UpdateWorkingRuleSet(_spec, _noActivate);
            }
            catch (Exception ex)
            {
                throw new DeployAutomationError(ex);
            }
        }
         
        /// <summary>
        /// Associates imageProfile with hostSystem under a task on that host. The profile is first
        /// turned into a PXE profile object, then the host's current PXE profile association, if
        /// any, is removed and the new one is added. Only the first associated profile returned is
        /// dissociated, and the imageProfile argument itself is returned.
        /// </summary>
        public ImageProfile ApplyESXImageProfile(HostSystem hostSystem, ImageProfile imageProfile)
        {
            TaskInfo taskInfo = createTaskInfo(VimClient, hostSystem, com_evteto_rbd_ApplyESXImageProfile);
            try
            {
                taskInfo.Task.SetState(TaskInfo.State.running, null, null);
                taskInfo.Task.UpdateProgress(10);
                VIObjectCore _imageProfile = RbdHelper.ConvertToPxeProfile(this, new RemoteImageProfile(imageProfile.ToWsdlImageProfile()));
                taskInfo.Task.UpdateProgress(30);
                RbdApi.RbdService ws = RbdConnectivityService.WebService;
                RbdApi.ManagedObjectReference rbdMoRef = RbdHelper.ConvertToRbdMoRef(this, hostSystem);
                taskInfo.Task.UpdateProgress(40);
                // Dissociate the PXE profile
                RbdApi.ManagedObjectReference[] profileRbdMoRefs =
                            ws.FindAssociatedPxeProfile(
                                    PxeProfileManager.PxeProfileManagerRef,
                                    rbdMoRef
                            );
                taskInfo.Task.UpdateProgress(50);
                // The dissociation step is skipped when the host has no associated PXE profile.
                if (profileRbdMoRefs != null && profileRbdMoRefs.Length > 0)
                {
                    ws.DissociateEntities(
                            profileRbdMoRefs[0],
                            new RbdApi.ManagedObjectReference[] { rbdMoRef }
                    );
                }
                // Associate the PXE profile
                taskInfo.Task.UpdateProgress(70);
                // The association target is the reference of the PXE profile object converted at
                // the start, not the one just dissociated.
                ws.AssociateEntities(
                        RbdHelper.ConvertToRbdMoRef(this, _imageProfile),
                        new RbdApi.ManagedObjectReference[] { rbdMoRef }
                );
                taskInfo.Task.SetState(TaskInfo.State.success, null, null);
                return imageProfile;
            }
            catch (Exception ex)
            {
                taskInfo.Task.SetState(TaskInfo.State.error, null, null);
                throw new DeployAutomationError(ex);
            }
        }

        /// <summary>
        /// Lists the rules of _ruleSet, or of the live set when it is null, that the server reports
        /// as matching the host, each wrapped as a new DeployRule in the order returned. A null
        /// host is rejected before any server call.
        /// </summary>
        public List<DeployRule> GetVMHostMatchingRules(HostSystem _host, DeployRuleSet _ruleSet = null)
        {
            if (_host == null) throw new DeployAutomationError("HostSystem is missing");
            RbdApi.RbdService ws = RbdConnectivityService.WebService;
            if (_ruleSet == null) _ruleSet = RuleManager.GetLiveRuleSet();
            try
            {
                List<DeployRule> _list = new List<DeployRule>();
                // A null array from the server fails in the loop and surfaces as a
                // DeployAutomationError.
                RbdApi.ManagedObjectReference[] _rm = ws.MatchingRulesForEntity(_ruleSet.moref, RbdHelper.ConvertToRbdMoRef(this, _host));
                foreach (RbdApi.ManagedObjectReference _moref in _rm)
                {
                    _list.Add(new DeployRule(this, _moref));
                }
                return _list;
            }
            catch (Exception ex)
            {
                throw new DeployAutomationError(ex);
            }
        }
        /// <summary>
        /// Returns the image profile for the first PXE profile the server finds associated with the
        /// host, or null when there is none; the result of ConvertToVIObject is cast to
        /// RemoteImageProfile.
        /// </summary>
        public RemoteImageProfile GetVMHostImageProfile(HostSystem _host)
        {
            if (_host == null) throw new DeployAutomationError("HostSystem is missing");
            RbdApi.RbdService ws = RbdConnectivityService.WebService;
            try
            {
                RbdApi.ManagedObjectReference[] _rm = ws.FindAssociatedPxeProfile(
                            PxeProfileManager.PxeProfileManagerRef,
                            RbdHelper.ConvertToRbdMoRef(this, _host)
                  );
                if (_rm != null && _rm.Length > 0)
                {
                    return (RemoteImageProfile)RbdHelper.ConvertToVIObject(this, _rm[0]);
                }
            }
            catch (Exception ex)
            {
                throw new DeployAutomationError(ex);
            }
            return null;
        }
        
        /// <summary>
        /// Serializes the compliance test and repair calls of one client. The counter changes only
        /// while the lock is held, so it is 0 or 1; a non-zero value seen before waiting means
        /// another call is running, and the new task is shown as queued until the lock is taken.
        /// </summary>
        private object deployRuleSetComplianceLock = new object();
        private int deployRuleSetComplianceTasks = 0;
        /// <summary>
        /// Sends the check results stored in _testResult back to the server to remediate the host,
        /// under a task on that host, and returns Compliant when the server call succeeds.
        /// </summary>
        public DeployRuleCheckStatus RepairDeployRuleSetCompliance(TestResult _testResult)
        {
            TaskInfo taskInfo = createTaskInfo(VimClient,_testResult.VMHost, com_evteto_rbd_RepairDeployRuleSetCompliance);
            if (deployRuleSetComplianceTasks > 0 ) taskInfo.Task.SetState(TaskInfo.State.queued, null, null);
            lock (deployRuleSetComplianceLock)
            {
                try
                {
                    deployRuleSetComplianceTasks++;
                    RbdApi.RbdService ws = RbdConnectivityService.WebService;
                    taskInfo.Task.SetState(TaskInfo.State.running, null, null);
                    DeployRuleSet _ruleSet = RuleManager.GetLiveRuleSet();
                    taskInfo.Task.UpdateProgress(10);                  
                    // A missing or empty ItemList fails the task; the error thrown here is caught
                    // below, which marks the task as an error and wraps it in a second
                    // DeployAutomationError.
                    if (_testResult.ItemList == null || _testResult.ItemList.Length == 0)
                    {
                        taskInfo.Task.UpdateProgress(60);
                        throw new DeployAutomationError("Missing test Result");
                    }

                    RbdApi.RuleSetCheckResult[] _result = _testResult.ItemList;
                    taskInfo.Task.UpdateProgress(30);
                    // Remediation targets the live rule set read above.
                    ws.RemediateMapping(
                            _ruleSet.moref,
                            RbdHelper.ConvertToRbdMoRef(this, _testResult.VMHost),
                            _result
                    );
                    taskInfo.Task.SetState(TaskInfo.State.success, null, null);
                    return DeployRuleCheckStatus.Compliant;
                }
                catch (Exception ex)
                {
                    taskInfo.Task.SetState(TaskInfo.State.error, null, null);
                    throw new DeployAutomationError(ex);
                }
                finally
                {
                    // Decrementing in finally keeps the counter right after success and after
                    // error.
                    deployRuleSetComplianceTasks--;
                }
            }

        }
        /// <summary>
        /// Checks the host against _ruleSet, or the live set when it is null, under a task on that
        /// host, and wraps the returned check results and the host in a TestResult. A null result
        /// from the server fails the task.
        /// </summary>
        public TestResult TestDeployRuleSetCompliance(HostSystem _host,DeployRuleSet _ruleSet = null)
        {
            // The web service is read before the task exists, so a failure here creates no task.
            RbdApi.RbdService ws = RbdConnectivityService.WebService;
            TaskInfo taskInfo = createTaskInfo(VimClient, _host,com_evteto_rbd_TestDeployRuleSetCompliance);
            if (deployRuleSetComplianceTasks > 0) taskInfo.Task.SetState(TaskInfo.State.queued, null, null);
            lock (deployRuleSetComplianceLock)
            {
                try
                {
                    deployRuleSetComplianceTasks++;
                    taskInfo.Task.SetState(TaskInfo.State.running, null, null);
                    taskInfo.Task.UpdateProgress(10);
                    if (_ruleSet == null)
                    {
                        _ruleSet = RuleManager.GetLiveRuleSet();
                        taskInfo.Task.UpdateProgress(30);
                    }
                    RbdApi.RuleSetCheckResult[] _rm = ws.MappingComplianceCheck(
                                _ruleSet.moref,
                                RbdHelper.ConvertToRbdMoRef(this, _host)
                    );
                    taskInfo.Task.UpdateProgress(80);
                    if (_rm != null)
                    {
                        taskInfo.Task.UpdateProgress(90);
                        taskInfo.Task.SetState(TaskInfo.State.success, null, null);
                        return new TestResult(this ,_host,_rm);
                    }
                    else
                    {
                        throw new DeployAutomationError("Test Result Missing");                       
                    }

                }
                catch (Exception ex)
                {
                    taskInfo.Task.SetState(TaskInfo.State.error, null, null);
                    throw new DeployAutomationError(ex);
                }
                finally
                {
                    deployRuleSetComplianceTasks--;
                }
            }


        }
        /// <summary>
        /// The VLAN ID is kept as a decimal string in the deploy option vlan_id. UInt16 cannot be
        /// negative, so only values above 4095 are rejected; 100, for example, is stored as "100".
        /// </summary>
        public void SetVlanId(UInt16 vlanID)
        {
            if (vlanID > 4095) throw new ArgumentOutOfRangeException("vlanID has to be between 0-4095");
            SetDeployOption("vlan_id", vlanID.ToString());
        }
        /// <summary>
        /// A missing or empty vlan_id reads as 0. A non-numeric value makes UInt16.Parse throw
        /// FormatException, and one above 65535 throws OverflowException.
        /// </summary>
        public UInt16 GetVlanId()
        {
            string val = GetDeployOption("vlan_id");
            if (val == string.Empty) return 0;
            return UInt16.Parse(val);
        }
        /// <summary>
        /// Fetches all options through GetDeployOptions on every call and returns an empty string
        /// for an absent key. TryGetValue sets _value to null on a miss, so the reset is what lets
        /// callers such as GetVlanId compare with string.Empty.
        /// </summary>
        public string GetDeployOption(string _key)
        {
            string _value = string.Empty;
            if (!GetDeployOptions().TryGetValue(_key, out _value)) _value = string.Empty;
            return _value;
        }
        public Dictionary<string, string> GetDeployOptions()
        {
            return configurationManager.getInfo();
        }
        /// <summary>
        /// Sends one key and value pair to the server's configuration manager; nothing is kept in
        /// this class, so reads go through GetDeployOptions again.
        /// </summary>
        public void SetDeployOption(string _key, string _value)
        {
            RbdConnectivityService.WebService.UpdateOption(configurationManager.ConfigurationManagerRef, new RbdApi.ConfigurationOption { key = _key, value = _value });
        }
    }
}
