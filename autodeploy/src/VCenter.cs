/*
 * Wraps one vCenter connection for this client. The constructor opens the service from the session
 * cookie and checks that the RBD server extension is registered. It then builds a private property
 * collector and an RBD client, and loads the host-profile answer templates saved under the config
 * directory. The host list is filled lazily by getHostsData: it asks the collector for every host
 * reachable from the root folder and keeps those exposing the UserVars.PXEBootEnabled option,
 * building each pxeHostSystem on a pool thread. After startVCenterPropMonitor, a background thread
 * waits on the same collector and keeps that list and pvMain in step as hosts enter, leave or
 * change, with lockedHostList guarding the adds and the removal made from these threads.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using Vmomi.Core;
using Vmomi.ServiceManagement;
using VirtualInfrastructure;
using EvteTo.net.RBDAutomation;
using EvteTo.net.RBDAutomation.Types;
using EvteTo.VIClient.Plugins2;
using VpxClientCommon.Util;
using Vmomi;
using Vmomi.VpxnManagement;
using Vmomi.Option;
using Vmomi.Options;
using System.Net;
using Vmomi.Host;
using Vmomi.Profile;
using EvteTo.net.RBDAutomation.Utility;
using VmomiSupport;
using Fault = Vmomi.Core.Fault;

namespace autodeploy
{
   public class VCenter
   {
      /// <summary>
      /// True only while getHostsData is building the list; the monitor thread ignores entering
      /// hosts while it is set, so the initial load is not raced by property-collector additions.
      /// </summary>
      public bool loadingHosts { get; protected set; }
      public bool valid { get; protected set; }
      public int index { get; protected set; }

      /// <summary>
      /// Monitor thread created by startVCenterPropMonitor and aborted by Disconnect.
      /// </summary>
      private Thread thCheckVC;
      /// <summary>
      /// Lock object shared by the monitor thread, the pool workers that add hosts and the loaders,
      /// since all of them mutate or walk _hosts concurrently.
      /// </summary>
      private object lockedHostList = new object();

      public Service Service;
      public ServiceInstanceContent serviceInstanceContent;
      public ManagedObjectReference serviceInstance;

      /// <summary>
      /// Keyed answer templates persisted to fileName; after the constructor reaches
      /// loadAnswerTemplate this is never null, at worst empty.
      /// </summary>
      public Dictionary<string, HostProfileAnswerTemplate> hostProfileAnswerTemplates;

      private string hostName;
      public RbdClient rbdClient { get; set; }
      /// <summary>
      /// Private collector and filter spec built once in the constructor; the same pfspec serves
      /// the one-shot RetrieveContents in getHostsData and the update filter waited on by
      /// vcenterUpdate.
      /// </summary>
      Vmomi.Core.PropertyCollector propertyCollector;
      Vmomi.Core.PropertyCollector.FilterSpec pfspec;

      Extension srvExtension;
      public String InstanceName
      {
         get { return (rbdClient.InstanceName); }
      }
      public String GUID
      {
         get { return (serviceInstance.ServerUuid); }
      }
      public String HostName
      {
         get { return (hostName); }
         set { hostName = value; }
      }

      public String vSphereHAdepot
      {
         get { return (String.Format("http://{0}/vSphere-HA-depot",hostName)); }
      }


      List<DeployRule> _deployRules;
      /// <summary>
      /// Loaded on first read and then cached; only refreshDeployRules or refresh replaces the
      /// list.
      /// </summary>
      public  List<DeployRule> deployRules
      {
         get
         {
            if (_deployRules == null)
            {
               _deployRules = getDeployRules();
            }
            return _deployRules;
         }
      }

      List<pxeHostSystem> _hosts;
      /// <summary>
      /// First read triggers a full load. If serviceInstanceContent or rbdClient is null,
      /// getHostsData leaves _hosts unset and this returns null.
      /// </summary>
      public List<pxeHostSystem> hosts
      {
         get
         {
            if (_hosts == null)
            {
               getHostsData();
            }
            return _hosts;
         }
      }

      String _ID;
      public String ID
      {
         get { return _ID; }
         set { _ID = value; }
      }

      pvMainPXE pvMain;

      /// <summary>
      /// Connection order matters: the service is opened from the existing session cookie, the
      /// ServiceInstance is found by its managed-object key, and only its content yields the
      /// extension manager and property collector used below. Any exception is logged, marks the
      /// instance invalid and is rethrown to the caller.
      /// </summary>
      public VCenter(int _index, VIApp VIApplication, ServerInfo srv, pvMainPXE _pvMain)
      {
         String guid = String.Empty;
         try
         {
            index = _index;
            pvMain = _pvMain;
            HostName = new Uri(srv.ServiceUrl).Host;
            serviceInstance = srv.ServiceInstance;
            Service = ServiceManager.GetService(new Uri(srv.ServiceUrl), srv.UserSession.SessionCookie);
            // Builds the key under which the service's managed-object table stores the
            // ServiceInstance, from the server UUID, WSDL type name and object id.
            guid = ManagedObject.ToGuid(serviceInstance.ServerUuid, serviceInstance.WsdlTypeName, serviceInstance.Id);
            serviceInstanceContent = ((Vmomi.ServiceInstance)Service.ManagedObjects[guid]).RetrieveContent();
            srvExtension = serviceInstanceContent.ExtensionManager.FindExtension("com.evteto.rbd");
            // Without the RBD extension or any server registered for it, construction stops here
            // with valid false, so rbdClient, propertyCollector and the answer templates stay
            // unset and callers must not use this instance.
            if (srvExtension == null || srvExtension.Server.Count == 0)
            {
               valid = false;
               return;
            }

            // Points the service's update machinery at the server's main collector, which is
            // separate from the private collector created next.
            Service.UpdatesManager.PropertyCollector = serviceInstanceContent.PropertyCollector;
            Service.UpdatesManager.Enabled = true;

            propertyCollector = createPropertyCollector(out pfspec);

            VIAutomation viPXE = new VIAutomation(VIApplication, Service, serviceInstanceContent, srv, srvExtension);
            rbdClient = RbdClientManager.GetRbdClient(viPXE, Settings.cfgDir); 
            // The configuration info is fetched on a pool thread so connecting does not wait on
            // it; a failure there is logged.
            ThreadPool.QueueUserWorkItem(delegate(object state)
            {
               try { rbdClient.configurationManager.getInfo(); Globals.log.InfoFormat("vCenter:{0} Get RBD Configuration Manager ", InstanceName); }
               catch (Exception ex) { Globals.LogException(ex); }
            });
            // With no config directory, fileName stays null; File.Exists then returns false, so
            // loadAnswerTemplate starts from an empty dictionary.
            if (Settings.cfgDir != null)
               fileName = Path.Combine(Settings.cfgDir, "Answer-" + GUID);
            loadAnswerTemplate();
            Globals.log.InfoFormat("vCenter:{0} URL:{1} Loading Hosts", InstanceName, srv.ServiceUrl);

            valid = true;
         }
         catch (Exception err)
         {
            Globals.LogException(err);
            valid = false;
            throw err;
         }
      }

      string fileName;
      #region vcenter_property_monitor

      /// <summary>
      /// Requires a constructor that completed with valid true, since the loop uses
      /// propertyCollector; the thread is background, so it does not keep the process alive on
      /// exit.
      /// </summary>
      public void startVCenterPropMonitor()
      {

         thCheckVC = new Thread(vcenterUpdate);
         thCheckVC.Name = "VCenterPropMonitor";
         thCheckVC.IsBackground = true;
         thCheckVC.Start();
         Globals.log.InfoFormat("vCenter {0} Monitor Properties started",InstanceName);
      }

      /// <summary>
      /// Reads the serialized dictionary if the file exists; an unreadable file or a null result is
      /// swallowed and replaced by an empty dictionary rather than failing the connection.
      /// </summary>
      public void loadAnswerTemplate()
      {
         if (File.Exists(fileName)) 
         {
            try
            {
               hostProfileAnswerTemplates = (Dictionary<string, HostProfileAnswerTemplate>)FileObject.FileToObject(fileName);
               Globals.log.InfoFormat("vCenter:{0} Load Answer templates ", InstanceName);
            }
            catch { }
            if (hostProfileAnswerTemplates != null)
               return;
         }
         hostProfileAnswerTemplates = new Dictionary<string, HostProfileAnswerTemplate>();
      }

      /// <summary>
      /// Writes the whole dictionary back to the same per-vCenter file that loadAnswerTemplate
      /// reads.
      /// </summary>
      public void saveAnswerTemplate()
      {
         FileObject.ObjectToFile(hostProfileAnswerTemplates, fileName);
      }

      #endregion

      /// <summary>
      /// Builds a traversal that starts at the root folder, recurses through folders, steps from
      /// datacenters into their host folder and from compute resources to their hosts, and reports
      /// only name and runtime of each HostSystem reached. The filter is registered on a new
      /// collector so its waits do not disturb the server's main collector.
      /// </summary>
      private Vmomi.Core.PropertyCollector createPropertyCollector(out Vmomi.Core.PropertyCollector.FilterSpec pfspec)
      {

         string[] propertyName = new string[] { "name", "runtime" };

         #region createPropertyCollector
         // Datacenter to hostFolder; its single selection refers back by name to traverseChild, so
         // the host folder is walked like any other folder.
         PropertyCollector.TraversalSpec rp2dc_traversal = PropertyCollector.TraversalSpec.NewInstance();
         rp2dc_traversal.Path = new PropertyPath(typeof(Datacenter), "hostFolder");
         rp2dc_traversal.Type = typeof(Datacenter);
         rp2dc_traversal.SelectSet = new PropertyCollector.SelectionSpec[] { new PropertyCollector.SelectionSpec() };
         rp2dc_traversal.SelectSet[0].Name = "traverseChild";

         // create compute resource to host traversal spec
         PropertyCollector.TraversalSpec cr2h_traversal = PropertyCollector.TraversalSpec.NewInstance();
         cr2h_traversal.Path = new PropertyPath(typeof(ComputeResource), "host");
         cr2h_traversal.Type = typeof(ComputeResource);

         // create folder to child traversal spec
         PropertyCollector.TraversalSpec f2c_traversal = PropertyCollector.TraversalSpec.NewInstance();
         // The named folder traversal is the recursion point: its first selection points at itself
         // by name, and the other two hand datacenters and compute resources to the specs above.
         f2c_traversal.Type = typeof(Folder);
         f2c_traversal.Name = "traverseChild";
         f2c_traversal.Path = new PropertyPath(typeof(Folder), "childEntity");
         f2c_traversal.SelectSet = new PropertyCollector.SelectionSpec[] {
            new PropertyCollector.SelectionSpec(),
            rp2dc_traversal,
            cr2h_traversal
         };
         // Naming the selection after this spec is what makes the traversal re-enter nested
         // folders to any depth.
         f2c_traversal.SelectSet[0].Name = f2c_traversal.Name;

         // create object spec using root folder
         PropertyCollector.ObjectSpec oSpec = PropertyCollector.ObjectSpec.NewInstance();
         oSpec.Obj = serviceInstanceContent.RootFolder;
         oSpec.SelectSet = new PropertyCollector.SelectionSpec[] { f2c_traversal };

         // create a propertyspec that asks to return these properties
         PropertyCollector.PropertySpec pSpec = PropertyCollector.PropertySpec.NewInstance();
         pSpec.Type = typeof(HostSystem);
         // Only name and runtime are collected, so modify updates fire just for changes to those
         // two properties.
         pSpec.All = false;
         pSpec.PathSet = new PropertyPathArray();
         pSpec.PathSet.Append(new PropertyPath(typeof(HostSystem), propertyName[0]));
         pSpec.PathSet.Append(new PropertyPath(typeof(HostSystem), propertyName[1]));
         #endregion


         //
         // create a PropertyCollector to wait for updates
         //
         pfspec = new Vmomi.Core.PropertyCollector.FilterSpec();
         pfspec.PropSet = new PropertyCollector.PropertySpec[] { pSpec };
         pfspec.ObjectSet = new PropertyCollector.ObjectSpec[] { oSpec };
         PropertyCollector propertyCollector = serviceInstanceContent.PropertyCollector.CreatePropertyCollector();

         // Partial updates are off, so each reported change carries the full values of the
         // selected properties.
         PropertyCollector.Filter f = propertyCollector.CreateFilter(pfspec, false);
         return propertyCollector;
      }

      private void vcenterUpdate()
      {
         // Waits ten seconds before the first call, giving the constructor and initial host load a
         // head start.
         Thread.Sleep(10000);
         // An empty version makes the first WaitForUpdates return the full current state, so every
         // matching host is first reported as entering; later calls pass the last version and get
         // only changes since then.
         String version = "";
         //
         // perform the monitorProperties monitor loop
         //
         while (true)
         {
            try
            {
               //
               // this call will block until there is an update_
               //
               PropertyCollector.UpdateSet updateset = propertyCollector.WaitForUpdates(version);
               // Saving the returned version is what moves the loop forward; reusing an old
               // version would replay the same changes.
               version = updateset.Version;
               Globals.log.InfoFormat("monitorProperties Update received: {0}", version);

               //
               // process the changes since the last call
               //
               PropertyCollector.FilterUpdateArray fu = updateset.FilterSet;
               for (int i = 0; i < fu.Count; i++)
               {
                  Globals.log.DebugFormat("Filter val: {0}:{1}", fu[i].Filter.GetType(), "");
                  PropertyCollector.ObjectUpdateArray oua = fu[i].ObjectSet;
                  for (int ii = 0; ii < oua.Count; ii++)
                  {
                     if (oua[ii].Obj is HostSystem)
                     {
                        // Enter adds a host, leave removes it and modify asks pvMain to refresh
                        // it; other object kinds are ignored.
                        switch (oua[ii].Kind_)
                        {
                           case PropertyCollector.ObjectUpdate.Kind.enter:
                              {
                                 // Only the first change of an entering object is inspected, and
                                 // only an assign of the name property leads to a possible add.
                                 switch (oua[ii].ChangeSet[0].Op_)
                                 {
                                    case PropertyCollector.Change.Op.add:
                                       break;
                                    case PropertyCollector.Change.Op.remove:
                                       break;
                                    case PropertyCollector.Change.Op.assign:
                                       {
                                          try
                                          {
                                             // The lookup and host creation run on a pool thread,
                                             // so a slow GetConfig call does not hold up
                                             // processing of the rest of the update set.
                                             if ( !loadingHosts && oua[ii].ChangeSet[0].Name.Value == "name")
                                             {
                                                ThreadPool.QueueUserWorkItem(delegate(object o) 
                                                {
                                                   try
                                                   {
                                                      HostSystem hs = ((PropertyCollector.ObjectUpdate)o).Obj as HostSystem;
                                                      pxeHostSystem newHost = null;
                                                      lock (lockedHostList)
                                                      {
                                                         // Matching by WSDL type name and Suid keeps hosts
                                                         // already in the list, including those reported on
                                                         // the initial full update, from being added twice.
                                                         foreach (pxeHostSystem refHost in hosts)
                                                            if (refHost.WsdlTypeName == hs.WsdlTypeName && refHost.Suid == hs.Suid)
                                                            {
                                                               newHost = refHost;
                                                               break;
                                                            }
                                                      }
                                                      if (newHost == null)
                                                      {
                                                      
                                                         // A freshly entered host may not report
                                                         // configuration yet, so this polls every three
                                                         // seconds until it does.
                                                         Vmomi.Host.ConfigInfo hci = hs.GetConfig();
                                                         while (hci == null)
                                                         {
                                                            Thread.Sleep(3000);
                                                            hci = hs.GetConfig();
                                                         }
                                                         // Like getHostsData, a host qualifies by the
                                                         // presence of the PXE option key, whatever its
                                                         // value.
                                                         foreach (OptionValue ov in hci.Option)
                                                         {
                                                            if (ov.Key == "UserVars.PXEBootEnabled")
                                                            {
                                                               newHost = new pxeHostSystem(hs, rbdClient);
                                                               lock (lockedHostList)
                                                               {
                                                                  _hosts.Add(newHost);
                                                               }
                                                               Globals.log.InfoFormat("vCenter {0} :  Host {1} added by property collector", InstanceName, newHost.GetName());
                                                               pvMain.addHost(newHost);
                                                               break;
                                                            }
                                                         }
                                                      }
                                                   }
                                                   // A failed server call is logged; it must not end the process from this pool thread.
                                                   catch (Exception ex) { Globals.LogException(ex); }
                                                }, oua[ii]);
                                             }
                                          }
                                          catch (Exception ex) { Globals.LogException(ex); }
                                       }
                                       break;
                                    case PropertyCollector.Change.Op.indirectRemove:
                                       break;
                                 }
                                 
                              }
                              break;
                           case PropertyCollector.ObjectUpdate.Kind.leave:
                              {
                                 // A host leaving the filter view is removed both from the list
                                 // and from pvMain.
                                 HostSystem hs = oua[ii].Obj as HostSystem;
                                 lock (lockedHostList)
                                 {
                                    foreach (pxeHostSystem refHost in hosts)
                                    {
                                       if (refHost.WsdlTypeName == hs.WsdlTypeName && refHost.Suid == hs.Suid)
                                       {
                                          Globals.log.InfoFormat("vCenter {0} : Host {1} removed by property collector", InstanceName, refHost.Suid);
                                          // Breaking right after the removal is required, because
                                          // continuing the foreach over a modified list would
                                          // throw.
                                          hosts.Remove(refHost);
                                          pvMain.removeHost(refHost);
                                          break;
                                       }

                                    }
                                 }
                              }
                              break;
                           case PropertyCollector.ObjectUpdate.Kind.modify:
                              {
                                 // A change to name or runtime of a listed host is passed to
                                 // pvMain; hosts not in the list are ignored.
                                 lock (lockedHostList)
                                 {
                                    foreach (pxeHostSystem refHost in hosts)
                                    {
                                       if (refHost.WsdlTypeName == oua[ii].Obj.WsdlTypeName && refHost.Suid == oua[ii].Obj.Suid)
                                       {
                                          pvMain.refreshHost(refHost);
                                          break;
                                       }
                                    }
                                 }
                              }
                              break;
                        }

                     }
                  }

               }

            }
            catch (ThreadAbortException err)
            {
               Globals.LogDebugException(err);
               Globals.log.InfoFormat("vCenter {0} Monitor Property aborted",InstanceName);
            }
            catch (Vmomi.Fault.RequestCanceled)
            { }
            catch (VirtualInfrastructure.Exceptions.RequestTimedOut err)
            {
               Globals.LogDebugException(err);
            }
            catch (Exception err)
            {
               Globals.LogException(err);
            }
         }
      }

      /// <summary>
      /// Returns every host profile as a list, or null after logging if the server call fails.
      /// </summary>
      public List<Profile> getHostProfilesList()
      {
         try
         {
            ProfileArray profiles = serviceInstanceContent.HostProfileManager.GetProfile();
            return new List<Profile>((Profile[])profiles.ToArray());
         }
         catch (Exception err)
         {
            Globals.LogException(err);
            return null;
         }
      }

      /// <summary>
      /// Maps each profile by its Guid; a duplicate Guid makes Add throw, which is caught, so the
      /// whole result becomes null.
      /// </summary>
      public Dictionary<String, Profile> getHostProfiles()
      {
         try
         {
            Dictionary<String, Profile> configDic = new Dictionary<String, Profile>();
            ProfileArray profiles = serviceInstanceContent.HostProfileManager.GetProfile();
            foreach (Profile prof in profiles)
               configDic.Add(prof.Guid, prof);
            return configDic;
         }
         catch (Exception err)
         {
            Globals.LogException(err);
            return null;
         }
      }
      /// <summary>
      /// Fetches all deploy rules and sets active on those whose Uid appears in the live rule set.
      /// For example, with rules A, B and C and a live set listing only B, only B is marked; the
      /// flag is never cleared here.
      /// </summary>
      protected List<DeployRule> getDeployRules()
      {

         List<DeployRule> _deployRules = new List<DeployRule>();
         List<DeployRuleSet> _deployRuleSetArray = new List<DeployRuleSet>();

         _deployRuleSetArray.Add(rbdClient.GetLiveRuleSet());


         _deployRules.AddRange(rbdClient.GetDeployRule(null));

         // Nested scan over rule sets, their rule lists and all rules; the set list holds just the
         // live rule set, so each rule is compared against every live entry.
         for (int i = 0; i < _deployRuleSetArray.Count; i++)
            for (int j = 0; j < _deployRuleSetArray[i].RuleList.Length; j++)
               for (int k = 0; k < _deployRules.Count; k++)
               {
                  if (_deployRules[k].Uid == _deployRuleSetArray[i].RuleList[j].Uid)
                  {
                     _deployRules[k].active = true;
                  }
               }
         return _deployRules;
      }

      public void refreshDeployRules()
      {
         // Clearing first means a failing getDeployRules leaves the field null, and the next
         // deployRules read retries the load.
         _deployRules = null;
         _deployRules = getDeployRules();
      }

      /// <summary>
      /// Drops the host list and reloads it before reloading the rules; hosts are rebuilt by pool
      /// workers, so the new list may still be filling when this returns.
      /// </summary>
      public void refresh()
      {
         _hosts = null;
         getHostsData();
         refreshDeployRules();
      }

      /// <summary>
      /// After this, getHostsData's guard fails and members reading these fields, such as GUID,
      /// cannot be used.
      /// </summary>
      public void clearVMOMIData()
      {
         serviceInstance = null;
         Service = null;
         serviceInstanceContent = null;
      }


      /// <summary>
      /// Stops the monitor thread, destroys the private collector and disposes the RBD client, each
      /// in its own try block so a failure in one step does not skip the later ones.
      /// </summary>
      public void Disconnect()
      {
         Globals.log.InfoFormat("Dispose VCenter {0}",InstanceName);
         try
         {
            thCheckVC.Abort();
            thCheckVC = null;
         }
         catch { }
         try
         {
            propertyCollector.Destroy();
         }
         catch { }
         try
         {
            Globals.log.InfoFormat("VCenter {0} disconnected", InstanceName);
            RbdClientManager.DisposeRbdClient(rbdClient);
         }
         catch (Exception err)
         {
            Globals.LogException(err);
         }
      }

      /// <summary>
      /// Returns whatever BackupConfiguration gives for the host's firmware system, or an empty
      /// string when the config manager has none.
      /// </summary>
      public string DownloadFirmware(ConfigManager ConfManager)
      {
         FirmwareSystem firmSys = ConfManager.FirmwareSystem;
         if (firmSys != null)
         {
            return firmSys.BackupConfiguration();
         }
         else
         {
            return string.Empty;
         }
      }

      public bool GetFolder()
      {
         bool result = false;
         try
         {
            result = true;

         }
         catch (System.Net.WebException we)
         {
            Dialogs.ShowException(we, "Error");
            Globals.LogException(we);
            result = false;
         }
         catch (Exception e)
         {
            Globals.LogException(e);
            Dialogs.ShowException(e, "Error");
            result = false;
         }
         return result;
      }

      /// <summary>
      /// Replaces _hosts with a new list and fills it from one RetrieveContents pass over pfspec.
      /// Errors are shown in a dialog and logged rather than thrown, and loadingHosts is always
      /// reset.
      /// </summary>
      public void getHostsData()
      {
         try
         {
            loadingHosts = true;
            if (serviceInstanceContent != null && rbdClient != null)
            {

               _hosts = new List<pxeHostSystem>();

               // Uses the same filter spec as the monitor, so the initial load and later updates
               // see the same set of hosts.
               Vmomi.Core.PropertyCollector.ObjectContentArray oca = propertyCollector.RetrieveContents(new PropertyCollector.FilterSpec[] { pfspec });
               foreach (PropertyCollector.ObjectContent hostObjContent in oca)
               {
                  HostSystem hostSys = (HostSystem)hostObjContent.Obj;
                  Vmomi.Host.ConfigInfo config = hostSys.GetConfig();
                  // A host that reports no configuration (e.g. disconnected) is passed over, and the
                  // others still load.
                  if (config == null)
                     continue;
                  OptionValueArray returnVal = config.Option;

                  // A host is taken when the PXE option key is present at all; its value is not
                  // checked here, unlike the HostSystemArray overload of AddChildHosts.
                  foreach (OptionValue p in returnVal)
                  {
                     if (p.Key == "UserVars.PXEBootEnabled")
                     {
                        // Each pxeHostSystem is built on a pool thread, so this method returns
                        // while workers may still be adding hosts under the lock.
                        ThreadPool.QueueUserWorkItem(delegate(object o) 
                        {
                           pxeHostSystem newHost = new pxeHostSystem((HostSystem)o, rbdClient);
                           lock (lockedHostList)
                           {
                              _hosts.Add(newHost);
                           }
                           Globals.log.InfoFormat("vCenter {0} adding new Host {1} ", InstanceName, newHost.GetName());
                        }, hostSys);
                        break;
                     }
                  }
               }
            }
         }
         catch (WebException we)
         {
            Dialogs.ShowException(we, "Error");
            Globals.LogException(we);
         }
         catch (Exception e)
         {
            Dialogs.ShowException(e, "Error");
            Globals.LogException(e);
         }
         finally
         {
            // The logged count covers only workers that have already added their host, so it can
            // be lower than the final list size.
            Globals.log.InfoFormat("vCenter:{0} Loaded {1} hosts", InstanceName, _hosts == null ? 0 : _hosts.Count);
            loadingHosts = false;
         }
      }

      /// <summary>
      /// Adds each host whose PXE option converts to 1. A value of 0 stops that host's option scan
      /// without adding it, and a non-numeric value makes Convert.ToInt16 throw out of this method.
      /// </summary>
      private void AddChildHosts(HostSystemArray hsArray, RbdClient _rbdClient)
      {
         foreach (HostSystem v_hs in hsArray)
         {
            OptionValueArray returnVal = v_hs.GetConfig().Option;
            foreach (OptionValue p in returnVal)
            {
               if (p.Key == "UserVars.PXEBootEnabled")
               {
                  if (Convert.ToInt16(p.Value) != 1 )
                     break;
                  pxeHostSystem host = new pxeHostSystem(v_hs, _rbdClient);
                  lock (lockedHostList)
                  {
                     _hosts.Add(host);
                  }
                  Globals.log.InfoFormat("vCenter:{0} found host {1}",InstanceName, host.GetName());
                  break;
               }
            }
         }
      }

      /// <summary>
      /// Walks an entity tree recursively: hosts are checked directly for the PXE option key,
      /// clusters and compute resources pass their hosts to the other overload, and folders and
      /// datacenters recurse into their children or host folder.
      /// </summary>
      private void AddChildHosts(Vmomi.ManagedEntityArray meArray, RbdClient _rbdClient)
      {
         foreach (ManagedEntity me in meArray)
         {
            if (me is Vmomi.HostSystem)
            {
               {
                  foreach (OptionValue p in ((Vmomi.HostSystem)me).GetConfig().Option)
                     if (p.Key == "UserVars.PXEBootEnabled")
                     {
                        pxeHostSystem host = new pxeHostSystem(me as HostSystem, _rbdClient);
                        lock (lockedHostList)
                        {
                           _hosts.Add(host);
                        }
                        Globals.log.InfoFormat("vCenter:{0} found host {1}",InstanceName, host.GetName());
                        break;
                     }
               }
            }
            else
               if (me is Vmomi.ClusterComputeResource)
               {
                  AddChildHosts(((Vmomi.ClusterComputeResource)me).GetHost(), _rbdClient);
               }
               else
                  if (me is Vmomi.ComputeResource)
                  {
                     AddChildHosts(((ComputeResource)me).GetHost(), _rbdClient);
                  }
                  else
                     if (me is Vmomi.Folder)
                     {
                        AddChildHosts(((Folder)me).GetChildEntity(), _rbdClient);
                     }
                     else
                        if (me is Vmomi.Datacenter)
                        {
                           AddChildHosts(((Datacenter)me).GetHostFolder().GetChildEntity(), _rbdClient);
                        }
         }
      }

   }
}
