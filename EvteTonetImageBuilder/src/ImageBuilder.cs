using System;
using System.Collections.Generic;
using Vmomi;
using VirtualInfrastructure;
using ImagefactoryApi = EvteTo.net.ImageBuilder.Rbd;

namespace EvteTo.net.ImageBuilder
{
    /// <summary>
    /// Front end over the ImageFactory services for depots and image profiles. Depot connect and
    /// disconnect and the two exports are each tracked as a server task on the vCenter chosen by
    /// GUID. Profile edits validate a copy first and change the caller's handle only after
    /// validation passes.
    /// </summary>
    public class ImageBuilder
    {
        // Task Identification Constants
        public const string com_evteto_rbd_commitBundle = "com.evteto.rbd.commitBundle";
        public const string com_evteto_rbd_exportBundleIso = "com.evteto.rbd.exportBundleIso";
        public const string com_evteto_rbd_exportBundleZip = "com.evteto.rbd.exportBundleZip";
        public const string com_evteto_rbd_connectDepot = "com.evteto.rbd.connectDepot";
        public const string com_evteto_rbd_disconnectDepot = "com.evteto.rbd.disconnectDepot";

        // Service instance content for each connected server, keyed by its GUID.
        Dictionary<string, Vmomi.ServiceInstanceContent> serviceInstanceContent;

  
        /// <summary>
        /// Null until ConnectDepot, ReConnectDepot or RemoveDepot has completed successfully. Each
        /// of those replaces the whole list.
        /// </summary>
        public List<EvteTo.net.ImageBuilder.Types.SoftwareDepot> DefaultSoftwareDepots
        {
            get
            {
                return defaultSoftwareDepots;
            }
        }

        /// <summary>
        /// The last set of normalised URLs handed to Connect.
        /// </summary>
        private string[] depotUrls;
        private List<EvteTo.net.ImageBuilder.Types.SoftwareDepot> defaultSoftwareDepots;

        /// <summary>
        /// True while a connect or export runs and cleared in their finally blocks. RemoveDepot and
        /// the profile methods never set it.
        /// </summary>
        public bool Busy;




        public ImageBuilder(Dictionary<string, Vmomi.ServiceInstanceContent> _serviceInstanceContent)
        {
            if (_serviceInstanceContent == null)
            {
                // Every instance needs the per-server content map because tasks are created
                // through it.
                throw new ArgumentNullException("ImageBuilder");
            }
            serviceInstanceContent = _serviceInstanceContent;
        }

        #region Helpers


        /// <summary>
        /// Function to create a Task Info object.
        /// </summary>
        /// <returns></returns>
        private TaskInfo createTaskInfo(string vCenterGuid, string taskTypeId)
        {
            // An unknown GUID throws KeyNotFoundException from the dictionary. Every caller
            // invokes this before its try block, so no task exists and the exception is not
            // wrapped.
            return serviceInstanceContent[vCenterGuid].TaskManager
                .CreateTask((ManagedObject)serviceInstanceContent[vCenterGuid].RootFolder,
                taskTypeId, serviceInstanceContent[vCenterGuid].SessionManager.GetCurrentSession().UserName, true);

        }

        #endregion





        #region User API

        /// <summary>
        /// Given a Depot URL load it into DepotManager to be reused by subsequent commands.
        /// </summary>
        /// <param name="url">URL of Depot</param>
        /// <returns>Return the software depots loaded.</returns>
        public List<EvteTo.net.ImageBuilder.Types.SoftwareDepot> ReConnectDepot(string url)
        {
            System.Uri uri;
            try
            {
                uri = new System.Uri(url);
                url = uri.AbsoluteUri;
            }
            catch (Exception e)
            {
                // This sits outside the main try, so in ReConnectDepot a malformed URL reaches the
                // caller as EsxImageProfileNotFoundError and is not wrapped.
                throw new EvteTo.net.ImageBuilder.Types.EsxImageProfileNotFoundError(e.Message);
            }
            // Only this one URL is passed to Connect. The returned list still comes from every
            // depot the DepotManager has configured.
            depotUrls = new string[] { url };
            try
            {
                Busy = true;

                // Get a handle to the various services in the ImageFactory
                EvteTo.net.ImageBuilder.Impl.DepotManager depotManager = EvteTo.net.ImageBuilder.Impl.IfServer.Instance.DepotManager;

                // Connect runs as its own ImageFactory task. WaitUntilDone blocks until it
                // finishes, so Result is only read after completion.
                Impl.Task task = depotManager.Connect(depotUrls, 0);
                task.WaitUntilDone();

                // An errMsg in the result is thrown and then re-wrapped as DepotConnectError by
                // the catch below.
                ImagefactoryApi.ConnectResult result = (ImagefactoryApi.ConnectResult)task.Result;
                if (result.errMsg != null)
                {
                    throw new EvteTo.net.ImageBuilder.Types.EsxImageProfileValidationError(result.errMsg);
                }

                List<EvteTo.net.ImageBuilder.Types.SoftwareDepot> depots = new List<EvteTo.net.ImageBuilder.Types.SoftwareDepot>();

                // configuredDepot covers all connected depots, not only the ones just added. The
                // result replaces defaultSoftwareDepots as a whole, and a null array yields an
                // empty list.
                ImagefactoryApi.DepotManagerDepotSpec[] depotsConfigured = depotManager.configuredDepot;
                if (depotsConfigured != null)
                {
                    foreach (ImagefactoryApi.DepotManagerDepotSpec depot in depotsConfigured)
                    {
                        depots.Add(new EvteTo.net.ImageBuilder.Types.SoftwareDepot(depot));
                    }
                }
                defaultSoftwareDepots = depots;
                return depots;
            }
            catch (Exception e)
            {
                throw new EvteTo.net.ImageBuilder.Types.DepotConnectError(e.Message);
            }
            finally
            {
                Busy = false;
            }
        }

        /// <summary>
        /// Given a depot URL connect it in the DepotManager
        /// </summary>
        /// <param name="url">URL of the depot</param>
        /// <returns>A list of all the depots.</returns>
        public List<EvteTo.net.ImageBuilder.Types.SoftwareDepot> ConnectDepot(string Guid, string url)
        {
            return ConnectDepot(Guid, new string[] { url });
        }

        /// <summary>
        /// Given a list of depot URLs connect them
        /// </summary>
        /// <param name="urls">List of depot URLs</param>
        /// <returns>A list of all the depots.</returns>
        public List<EvteTo.net.ImageBuilder.Types.SoftwareDepot> ConnectDepot(string Guid, string[] urls)
        {
            // Create a Task to track the progress of the ImageFactory call
            Vmomi.TaskInfo taskInfo = createTaskInfo(Guid, com_evteto_rbd_connectDepot);

            // Set once the task is made, so that a failure to make it leaves Busy as it was.
            Busy = true;

            try
            {
                // Progress steps are 5 at start, 20 before Connect, 80 after it returns, and 100
                // once the depot list is rebuilt.
                taskInfo.Task.SetState(TaskInfo.State.running, null, null);
                taskInfo.Task.UpdateProgress(5);

               

                for (int i = 0; i < urls.Length; i++)
                {
                    System.Uri uri;
                    try
                    {
                        uri = new Uri(urls[i]);
                        urls[i] = uri.AbsoluteUri;
                    }
                    catch (Exception e)
                    {
                        // This is inside the outer try, so a malformed URL reaches the caller as
                        // DepotConnectError and the task is marked as an error.
                        throw new EvteTo.net.ImageBuilder.Types.EsxImageProfileNotFoundError(e.Message);
                    }
                }
                depotUrls = urls;
                // Get a handle to the various services in the ImageFactory 
                EvteTo.net.ImageBuilder.Impl.DepotManager depotManager = EvteTo.net.ImageBuilder.Impl.IfServer.Instance.DepotManager;

                taskInfo.Task.UpdateProgress(20);

                Impl.Task task = depotManager.Connect(depotUrls, 0);
                task.WaitUntilDone();

                taskInfo.Task.UpdateProgress(80);

                ImagefactoryApi.ConnectResult result = (ImagefactoryApi.ConnectResult)task.Result;
                if (result.errMsg != null)
                {
                    throw new EvteTo.net.ImageBuilder.Types.EsxImageProfileValidationError(result.errMsg);
                }

                List<EvteTo.net.ImageBuilder.Types.SoftwareDepot> depots = new List<EvteTo.net.ImageBuilder.Types.SoftwareDepot>();

                ImagefactoryApi.DepotManagerDepotSpec[] depotsConfigured = depotManager.configuredDepot;
                if (depotsConfigured != null)
                {
                    foreach (ImagefactoryApi.DepotManagerDepotSpec depot in depotsConfigured)
                    {
                        depots.Add(new EvteTo.net.ImageBuilder.Types.SoftwareDepot(depot));
                    }
                }
                defaultSoftwareDepots = depots;

                taskInfo.Task.UpdateProgress(100);

                return depots;
            }
            catch (Exception e)
            {
                // The error state is set before rethrowing, and taskInfo is nulled so the finally
                // block leaves it alone.
                taskInfo.Task.SetState(TaskInfo.State.error, null, null);
                taskInfo = null;
                throw new EvteTo.net.ImageBuilder.Types.DepotConnectError(e.Message);
            }
            finally
            {
                Busy = false;

                // The catch block sets taskInfo to null after marking the task as an error. This
                // check then stops the finally block from overwriting that error state with
                // success.
                if (taskInfo != null)
                    taskInfo.Task.SetState(Vmomi.TaskInfo.State.success, null, null);

            }
        }

        /// <summary>
        /// Given two image profiles, compute their diff.
        /// </summary>
        /// <param name="refProfile">Handle to the left profile</param>
        /// <param name="compProfile">Handle to the right profile</param>
        /// <returns>Diff details</returns>
        public EvteTo.net.ImageBuilder.Types.ImageProfileDiff CompareProfiles(EvteTo.net.ImageBuilder.Types.ImageProfile refProfile,
            EvteTo.net.ImageBuilder.Types.ImageProfile compProfile)
        {
            // Both profiles are converted to WSDL form, so the diff reflects what the engine sees,
            // not any local-only state.
            return new EvteTo.net.ImageBuilder.Types.ImageProfileDiff(EvteTo.net.ImageBuilder.Impl.IfServer.Instance.ImageProfileEngine.DiffProfile(refProfile.ToWsdlImageProfile(), compProfile.ToWsdlImageProfile()));
        }

        /// <summary>
        /// Export an image profile to an offline bundle zip.
        /// </summary>
        /// <param name="profile">Handle to an image profile</param>
        /// <param name="FilePath">Output file.</param>
        /// <param name="force">Ignore compatibility errors</param>
        /// <param name="noacceptancecheck">Do not validate the acceptance level of image profile.</param>
        public void BundleExport(string vCenterGuid, EvteTo.net.ImageBuilder.Types.ImageProfile profile, string FilePath, bool force, bool noacceptancecheck, bool RunAsync)
        {
            // Zip export and commit share one path and differ only in the task id.
            BundleExport(vCenterGuid, com_evteto_rbd_exportBundleZip, profile, FilePath, force, noacceptancecheck, RunAsync);
        }

        public void BundleCommit(string vCenterGuid, EvteTo.net.ImageBuilder.Types.ImageProfile profile, string FilePath, bool force, bool noacceptancecheck, bool RunAsync)
        {
            BundleExport(vCenterGuid, com_evteto_rbd_commitBundle, profile, FilePath, force, noacceptancecheck, RunAsync);
        }


        /// <summary>
        /// Shared by zip export and commit, which differ only in the task type id recorded on the
        /// server.
        /// </summary>
        private void BundleExport(string vCenterGuid, string task, EvteTo.net.ImageBuilder.Types.ImageProfile profile, string FilePath, bool force, bool noacceptancecheck, bool RunAsync)
        {
            // Create a Task to track the progress of the ImageFactory call
            Vmomi.TaskInfo taskInfo = createTaskInfo(vCenterGuid, task);


            try
            {
                Busy = true;

                // The Specified flags must be set, or the force and acceptance-check values are
                // not sent.
                ImagefactoryApi.ImageBuilderBundleExportCustomisationSpec spec = new ImagefactoryApi.ImageBuilderBundleExportCustomisationSpec();

                taskInfo.Task.SetState(TaskInfo.State.running, null, null);
                taskInfo.Task.UpdateProgress(5);

                spec.force = force;
                spec.forceSpecified = true;

                spec.noacceptancecheck = noacceptancecheck;
                spec.noacceptancecheckSpecified = true;

                // Get a handle to the various services in the ImageFactory
                EvteTo.net.ImageBuilder.Impl.ImageProfileEngine profileEngine = EvteTo.net.ImageBuilder.Impl.IfServer.Instance.ImageProfileEngine;

                string[] ValidateRes = profile.Validate(profileEngine, false);
                // Any validation message stops the export here, so the warning text about the ISO
                // or bundle still being generated does not match what this path does.
                if (ValidateRes.GetLength(0) > 0)
                {
                    taskInfo.Task.SetState(TaskInfo.State.error, null, null);
                    taskInfo = null;
                    throw new EvteTo.net.ImageBuilder.Types.EsxImageProfileValidationError("The image profile fails validation.  The ISO / Offline Bundle will still be generated but may contain errors and may not boot or be functional.  Errors:", ValidateRes);
                }

                taskInfo.Task.UpdateProgress(20);



                // Export always starts from a WSDL copy of the profile.
                EvteTo.net.ImageBuilder.Impl.Task exportTask = profileEngine.ExportProfile(profile.ToWsdlImageProfile(), FilePath, spec);
                // With RunAsync the method returns as soon as the export has started. The finally
                // block then marks the server task as success while the export may still be
                // running.
                if (RunAsync == true)
                {
                    // return without waiting for completion
                } else
                {
                    exportTask.WaitUntilDone();
                }
            }
            catch (Exception e)
            {
                // Any failure in the block, validation included, reaches the caller as
                // DepotSaveDiskIOError. A failed validation has already marked the task.
                if (taskInfo != null)
                    taskInfo.Task.SetState(TaskInfo.State.error, null, null);
                taskInfo = null;
                throw new EvteTo.net.ImageBuilder.Types.DepotSaveDiskIOError(e.Message);
            }
            finally
            {
                Busy = false;

                if (taskInfo != null)
                    taskInfo.Task.SetState(Vmomi.TaskInfo.State.success, null, null);
            }
        }

        /// <summary>
        /// Export an image profile to a bootable iso image.
        /// </summary>
        /// <param name="profile">Handle profile to export</param>
        /// <param name="FilePath">Output Directory</param>
        /// <param name="force">Ignore compatibility errors</param>
        /// <param name="noacceptancecheck">Do not validate acceptance level of image profile</param>
        public void IsoExport(string vCenterGuid, EvteTo.net.ImageBuilder.Types.ImageProfile profile, string FilePath, bool force, bool noacceptancecheck, bool RunAsync)
        {
            // Create a Task to track the progress of the ImageFactory call
            Vmomi.TaskInfo taskInfo = createTaskInfo(vCenterGuid, com_evteto_rbd_exportBundleIso);

            try
            {
                Busy = true;

                taskInfo.Task.SetState(TaskInfo.State.running, null, null);
                taskInfo.Task.UpdateProgress(5);

                ImagefactoryApi.ImageBuilderIsoCustomisationSpec spec = new ImagefactoryApi.ImageBuilderIsoCustomisationSpec();
                spec.force = force;
                spec.forceSpecified = true;

                spec.noacceptancecheck = noacceptancecheck;
                spec.noacceptancecheckSpecified = true;

                // Get a handle to the various services in the ImageFactory 
                EvteTo.net.ImageBuilder.Impl.ImageBuilder imageBuilder = EvteTo.net.ImageBuilder.Impl.IfServer.Instance.ImageBuilder;

                taskInfo.Task.UpdateProgress(20);

                // ISO creation does not validate the profile first, unlike BundleExport.
                EvteTo.net.ImageBuilder.Impl.Task task = imageBuilder.CreateIso(profile.ToWsdlImageProfile(), FilePath, spec);
                if (RunAsync == true)
                {
                    // return without waiting for completion
                } else
                {
                    // Without RunAsync this blocks until the ISO is written, so success here means
                    // the file is complete.
                    task.WaitUntilDone();
                }
            }
            catch (Exception e)
            {
                taskInfo.Task.SetState(TaskInfo.State.error, null, null);
                taskInfo = null;
                throw new EvteTo.net.ImageBuilder.Types.DepotSaveDiskIOError(e.Message);
            }
            finally
            {
                Busy = false;

                if (taskInfo != null)
                    taskInfo.Task.SetState(Vmomi.TaskInfo.State.success, null, null);
            }
        }


        /// <summary>
        /// Given an Image Profile delete it from the ImageFactory Configuration.
        /// </summary>
        /// <param name="profile">Handle to the image profile</param>
        /// <returns>Returns true if operation succeeded</returns>
        public Boolean RemoveProfile(EvteTo.net.ImageBuilder.Types.ImageProfile profile)
        {

            // Get a handle to the various services in the ImageFactory 
            EvteTo.net.ImageBuilder.Impl.DepotManager depotManager = EvteTo.net.ImageBuilder.Impl.IfServer.Instance.DepotManager;

            // Removal always targets the user channel. Failures surface as exceptions, so the
            // return value is always true.
            depotManager.RemoveProfile(profile.ProfileId, EvteTo.net.ImageBuilder.Types.SoftwareChannel.userChannel);
            return true;

        }

        /// <summary>
        /// Given an Image Profile create it in the ImageFactory Configuration.
        /// </summary>
        /// <param name="profile">Handle to the image profile</param>
        /// <returns>Create image profile and returned the created image profile.</returns>
        public EvteTo.net.ImageBuilder.Types.ImageProfile NewProfile(EvteTo.net.ImageBuilder.Types.ImageProfile profile)
        {

            // Get a handle to the various services in the ImageFactory 
            EvteTo.net.ImageBuilder.Impl.DepotManager depotManager = EvteTo.net.ImageBuilder.Impl.IfServer.Instance.DepotManager;
            EvteTo.net.ImageBuilder.Impl.ImageProfileEngine engine = EvteTo.net.ImageBuilder.Impl.IfServer.Instance.ImageProfileEngine;

            // Both timestamps come from the local clock at creation, before validation.
            profile.CreationTime = System.DateTime.Now;
            profile.ModifiedTime = System.DateTime.Now;

            string[] ValidateRes = profile.Validate(engine, false);
            // On success the same object is synced and returned. On failure nothing is synced and
            // every message is thrown together.
            if (0 == ValidateRes.GetLength(0))
            {
                profile.ServerSync(depotManager, false, true);
                return profile;
            }
            else
            {
                throw new EvteTo.net.ImageBuilder.Types.EsxImageProfileValidationError(ValidateRes);
            }
        }

        /// <summary>
        /// Given an Image Profile and a list of packages, add those packages to the internal
        /// ImageProfile specification and announce it to the ImageFactory orchestrator.
        /// </summary>
        /// <param name="profile">Handle to the image profile</param>
        /// <param name="packages">List of software packages</param>
        /// <param name="force">Ignore dependency errors in profiles</param>
        /// <returns>Handle to updated image profile</returns>

        public EvteTo.net.ImageBuilder.Types.ImageProfile AddProfilePackage(EvteTo.net.ImageBuilder.Types.ImageProfile inputProfile, EvteTo.net.ImageBuilder.Types.SoftwarePackage[] packages,
            bool force)
        {


            // Any modification to the profile must happen on the ImageProfile object. To ensure any modifications to the
            // profile do  not get reflected on the handle we got, we should use a clone of this object while we do manipulation.
            // Get a handle to the various services in the ImageFactory 
            EvteTo.net.ImageBuilder.Impl.DepotManager depotManager = EvteTo.net.ImageBuilder.Impl.IfServer.Instance.DepotManager;
            EvteTo.net.ImageBuilder.Impl.ImageProfileEngine engine = EvteTo.net.ImageBuilder.Impl.IfServer.Instance.ImageProfileEngine;

            List<string> vibids = new List<string>();

            // The read-only check comes before any engine call, so read-only profiles are never
            // sent to AddVib.
            if (inputProfile.ReadOnly)
            {
                throw new EvteTo.net.ImageBuilder.Types.ReadOnlyProfileException("Image Profile " + inputProfile.Name + " cannot be modified because it is marked as read-only.");
            }

            // Packages are identified to the engine by their Guid.
            foreach (EvteTo.net.ImageBuilder.Types.SoftwarePackage pkg in packages)
            {
                vibids.Add(pkg.Guid);
            }

            // The engine returns a new package list, which is validated on a copy before it
            // replaces the caller's list.
            ImagefactoryApi.ImagefactoryPkgImageProfile profile = engine.AddVib(inputProfile.ToWsdlImageProfile(), vibids.ToArray(), true);
            // Create a ImageProfile Object and announce it to the PkgMgmt server :
            EvteTo.net.ImageBuilder.Types.ImageProfile newProfile = new EvteTo.net.ImageBuilder.Types.ImageProfile(inputProfile);
            newProfile.VibList = EvteTo.net.ImageBuilder.Types.ImageProfile.ComponentSpecListToSoftwarePackages(profile.viblist);

            // force is passed to validation only. The add itself is always requested the same way.
            string[] ValidateRes = newProfile.Validate(engine, force);
            if (0 == ValidateRes.GetLength(0))
            {
                inputProfile.VibList = newProfile.VibList;
                inputProfile.UpdateModifiedTime();
                inputProfile.ServerSync(depotManager, true, false);
                return inputProfile;
            }
            else
            {
                throw new EvteTo.net.ImageBuilder.Types.EsxImageProfileValidationError(ValidateRes);
            }
        }

        /// <summary>
        /// Clone an Image Profile
        /// </summary>
        /// <param name="srcprofile">Source Profile to clone</param>
        /// <param name="AcceptanceLevel">AcceptanceLevel of new profile</param>
        /// <param name="Name">New Profile Name</param>
        /// <param name="Vendor">New Profile Vendor</param>
        /// <param name="Description">New Profile Description</param>
        /// <param name="VibList">List of Software Packages</param>
        /// <param name="ReadOnly">Enable Readonly on profile</param>
        /// <returns>Clone clone of the Profile</returns>
        public EvteTo.net.ImageBuilder.Types.ImageProfile CloneProfile(EvteTo.net.ImageBuilder.Types.ImageProfile srcprofile,
            EvteTo.net.ImageBuilder.Types.AcceptanceLevels AcceptanceLevel,
            string Name, string Vendor, string Description, EvteTo.net.ImageBuilder.Types.SoftwarePackage[] VibList, bool ReadOnly)
        {
            // Any modification to the profile must happen on the ImageProfile object. To ensure any modifications to the
            // profile do  not get reflected on the handle we got, we should use a clone of this object while we do manipulation.
            // Get a handle to the various services in the ImageFactory 
            EvteTo.net.ImageBuilder.Impl.DepotManager depotManager = EvteTo.net.ImageBuilder.Impl.IfServer.Instance.DepotManager;
            EvteTo.net.ImageBuilder.Impl.ImageProfileEngine engine = EvteTo.net.ImageBuilder.Impl.IfServer.Instance.ImageProfileEngine;

            // If value is empty string convert it to null
            if (Name == string.Empty) Name = null;
            if (Vendor == string.Empty) Vendor = null;
            if (Name == null && Vendor == null )
            {
                throw new System.ArgumentException("Name, Vendor, or both must be specified when cloning an image profile.");
            }

            EvteTo.net.ImageBuilder.Types.ImageProfile newProfile = new EvteTo.net.ImageBuilder.Types.ImageProfile(srcprofile);
            // A clone always starts writable, even when the source is read-only. It becomes
            // read-only only if ReadOnly is true.
            newProfile.ReadOnly = false;
            if (Name != null)
            {
                newProfile.Name = Name;
            }

            if (Vendor != null)
            {
                newProfile.Vendor = Vendor;
            }

            if (VibList != null)
            {
                newProfile.VibList = VibList;
            }

            // Unlike SetImageProfile, this is applied unconditionally, including
            // AcceptanceLevels.none.
            newProfile.AcceptanceLevel = AcceptanceLevel;
            if (Description != null)
            {
                newProfile.Description = Description;
            }

            if (ReadOnly == true)
            {
                newProfile.ReadOnly = ReadOnly;
            }

            // The clone must differ from its source in Name or Vendor. Changing only the
            // description or packages is rejected.
            if (newProfile.Name == srcprofile.Name && newProfile.Vendor == srcprofile.Vendor)
            {
                throw new System.ArgumentException("Either the Name or the Vendor must be changed when cloning an image profile.");
            }

            // Validation on a clone never uses force.
            string[] ValidateRes = newProfile.Validate(engine, false);
            if (0 == ValidateRes.GetLength(0))
            {
                // A clone is synced with the same flags as NewProfile, not those used for edits.
                newProfile.ServerSync(depotManager, false, true);
                return newProfile;
            }
            else
            {
                throw new EvteTo.net.ImageBuilder.Types.EsxImageProfileValidationError(ValidateRes);
            }
        }


        /// <summary>
        /// Removes the software depot from the ImageFactory orchestrator.
        /// </summary>
        /// <param name="depotsToRemove">List of depots to remove.</param>
        /// <returns>List of updated depots available.</returns>
        public List<EvteTo.net.ImageBuilder.Types.SoftwareDepot> RemoveDepot(string vCenterGuid, EvteTo.net.ImageBuilder.Types.SoftwareDepot depotsToRemove)
        {
            return RemoveDepot(vCenterGuid, new EvteTo.net.ImageBuilder.Types.SoftwareDepot[] { depotsToRemove });
        }

        /// <summary>
        /// Removes the software depot from the ImageFactory orchestrator.
        /// </summary>
        /// <param name="depotsToRemove">List of depots to remove.</param>
        /// <returns>List of updated depots available.</returns>
        public List<EvteTo.net.ImageBuilder.Types.SoftwareDepot> RemoveDepot(string vCenterGuid, EvteTo.net.ImageBuilder.Types.SoftwareDepot[] depotsToRemove)
        {
            // Create a Task to track the progress of the ImageFactory call
            Vmomi.TaskInfo taskInfo = createTaskInfo(vCenterGuid, com_evteto_rbd_disconnectDepot);
            try
            {
                taskInfo.Task.SetState(TaskInfo.State.running, null, null);
                taskInfo.Task.UpdateProgress(5);

                // Get a handle to the various services in the ImageFactory 
                EvteTo.net.ImageBuilder.Impl.DepotManager depotManager = EvteTo.net.ImageBuilder.Impl.IfServer.Instance.DepotManager;

                List<ImagefactoryApi.DepotManagerDepotSpec> specList = new List<ImagefactoryApi.DepotManagerDepotSpec>();
                // A null array disconnects nothing but still refreshes the depot list and
                // completes the task.
                if (depotsToRemove != null)
                {
                    foreach (EvteTo.net.ImageBuilder.Types.SoftwareDepot depotToRemove in depotsToRemove)
                    {
                        ImagefactoryApi.DepotManagerDepotSpec spec = new ImagefactoryApi.DepotManagerDepotSpec();
                        spec.depotIndexUrl = depotToRemove.DepotUrl;
                        specList.Add(spec);
                    }
                }

                taskInfo.Task.UpdateProgress(20);

                // Tell the DepotManager to remove the Depots
                depotManager.Disconnect(specList.ToArray());

                taskInfo.Task.UpdateProgress(80);

                // Recompute the available Software Depots
                List<EvteTo.net.ImageBuilder.Types.SoftwareDepot> depots = new List<EvteTo.net.ImageBuilder.Types.SoftwareDepot>();

                ImagefactoryApi.DepotManagerDepotSpec[] depotsConfigured = depotManager.configuredDepot;
                if (depotsConfigured != null)
                {
                    foreach (ImagefactoryApi.DepotManagerDepotSpec depot in depotsConfigured)
                    {
                        depots.Add(new EvteTo.net.ImageBuilder.Types.SoftwareDepot(depot));
                    }
                }
                defaultSoftwareDepots = depots;

                // This method stops reporting at 90 before the task is marked as success.
                taskInfo.Task.UpdateProgress(90);

                return depots;
            }
            catch (Exception e)
            {
                taskInfo.Task.SetState(TaskInfo.State.error, null, null);
                taskInfo = null;
                // Every failure here, including a disconnect error, is reported as
                // DepotSaveDiskIOError.
                throw new EvteTo.net.ImageBuilder.Types.DepotSaveDiskIOError(e.Message);
            }
            finally
            {
                if (taskInfo != null)
                    taskInfo.Task.SetState(Vmomi.TaskInfo.State.success, null, null);
            }
        }

        /// <summary>
        /// Gets a list of Image Profiles 
        /// </summary>
        /// <returns>Array of Image Profiles.</returns>
        public List<EvteTo.net.ImageBuilder.Types.ImageProfile> GetProfiles()
        {
            // Null for every filter means no restriction on that field.
            return GetProfiles(null, null, null, null);
        }


        /// <summary>
        /// Gets a list of Image Profiles that match the passed in parameters.
        /// </summary>
        /// <param name="Name">Name search parameter</param>
        /// <param name="Vendor">Vendor search parameter</param>
        /// <param name="AcceptanceLevel">Acceptance level search parameter</param>
        /// <param name="_matchChannels">Channel search parameter</param>
        /// <returns>Array of Image Profiles that match the params.</returns>
        public List<EvteTo.net.ImageBuilder.Types.ImageProfile> GetProfiles(string[] Name, string[] Vendor,
            EvteTo.net.ImageBuilder.Types.AcceptanceLevels[] AcceptanceLevel,
            EvteTo.net.ImageBuilder.Types.SoftwareChannel[] _matchChannels)
        {
            ImagefactoryApi.ImageFactoryProfileFilterSpec spec = new ImagefactoryApi.ImageFactoryProfileFilterSpec();
            if (AcceptanceLevel != null)
            {
                List<string> levels = new List<string>();

                foreach (EvteTo.net.ImageBuilder.Types.AcceptanceLevels level in AcceptanceLevel)
                {
                    // Levels are sent as their enum member names. Renaming an AcceptanceLevels
                    // member changes the string the server matches on.
                    levels.Add(System.Enum.GetName(typeof(EvteTo.net.ImageBuilder.Types.AcceptanceLevels), level));
                }
                spec.matchAcceptanceLevel = levels.ToArray();
            }
            if (Name != null)
            {
                spec.matchName = Name;
            }

            if (Vendor != null)
            {
                spec.matchVendor = Vendor;
            }

            List<EvteTo.net.ImageBuilder.Types.ImageProfile> profiles = new List<EvteTo.net.ImageBuilder.Types.ImageProfile>();
            // Get a handle to the various services in the ImageFactory
            EvteTo.net.ImageBuilder.Impl.DepotManager depotManager = EvteTo.net.ImageBuilder.Impl.IfServer.Instance.DepotManager;

            // Channels are matched by ChannelId.
            if (_matchChannels != null)
            {
                List<string> levels = new List<string>();

                foreach (EvteTo.net.ImageBuilder.Types.SoftwareChannel channel in _matchChannels)
                {
                    levels.Add(channel.ChannelId);
                }
                spec.matchChannel = levels.ToArray();
            }
            ImagefactoryApi.ImagefactoryPkgImageProfile[] wsdlProfileList = depotManager.QueryProfiles(spec);

            foreach (ImagefactoryApi.ImagefactoryPkgImageProfile wsdlProfile in wsdlProfileList)
            {
                profiles.Add(new EvteTo.net.ImageBuilder.Types.ImageProfile(wsdlProfile));
            }

            return profiles;
        }

        /// <summary>
        /// Gets a list of Software Channels
        /// </summary>
        /// <returns>List of Software Channels</returns>
        public List<EvteTo.net.ImageBuilder.Types.SoftwareChannel> GetChannels()
        {
            // Get a handle to the various services in the ImageFactory 
            EvteTo.net.ImageBuilder.Impl.DepotManager depotManager = EvteTo.net.ImageBuilder.Impl.IfServer.Instance.DepotManager;

            List<EvteTo.net.ImageBuilder.Types.SoftwareChannel> Channels = new List<EvteTo.net.ImageBuilder.Types.SoftwareChannel>();

            ImagefactoryApi.ChannelFilterSpec spec = new ImagefactoryApi.ChannelFilterSpec();
            // Channels are limited to the depots from the last connect or remove. Before any of
            // those, no URL filter is set.
            if (defaultSoftwareDepots != null)
            {
                List<string> matchDepotUrls = new List<string>();
                foreach (EvteTo.net.ImageBuilder.Types.SoftwareDepot depot in defaultSoftwareDepots)
                {
                    matchDepotUrls.Add(depot.DepotUrl);
                }
                spec.matchDepotUrl = matchDepotUrls.ToArray();
            }

            ImagefactoryApi.DepotManagerChannelSpec[] wsdlChannelList = depotManager.QueryChannels(spec);

            foreach (ImagefactoryApi.DepotManagerChannelSpec wsdlChannel in wsdlChannelList)
            {
                Channels.Add(new EvteTo.net.ImageBuilder.Types.SoftwareChannel(wsdlChannel));
            }
            return Channels;
        }

        /// <summary>
        /// Gets a list of Software Packages that match the passed in parameters.
        /// </summary>
        /// <param name="Name">Name search parameter</param>
        /// <param name="Vendor">Vendor search parameter</param>
        /// <param name="Version">Version search parameter</param>
        /// <param name="Newest">Newest search parameter</param>
        /// <param name="AcceptanceLevel">Acceptance level search parameter</param>
        /// <param name="_matchChannels">Channel search parameter</param>
        /// <returns>Array of Software Packages that match the params.</returns>
        public List<EvteTo.net.ImageBuilder.Types.SoftwarePackage> GetPackages(string[] Name, string[] Vendor, string[] Version,
         bool Newest, EvteTo.net.ImageBuilder.Types.AcceptanceLevels[] AcceptanceLevel,
            EvteTo.net.ImageBuilder.Types.SoftwareChannel[] _matchChannels)
        {
            // DateTime.MinValue for both dates leaves the release-date filters unset.
            return GetPackages(Name, Vendor, Version, Newest, DateTime.MinValue, DateTime.MinValue, AcceptanceLevel, _matchChannels);
        }

        /// <summary>
        /// Gets a list of all software packages.
        /// </summary>
        /// <returns>Array of Software Packages</returns>
        public List<EvteTo.net.ImageBuilder.Types.SoftwarePackage> GetPackages()
        {
            // No filters and Newest false, so every known package is returned.
            return GetPackages(null, null, null, false, DateTime.MinValue, DateTime.MinValue, null, null);
        }

        /// <summary>
        /// Gets a list of Software Packages that match the passed in parameters.
        /// </summary>
        /// <param name="Name">Name search parameter</param>
        /// <param name="Vendor">Vendor search parameter</param>
        /// <param name="Version">Version search parameter</param>
        /// <param name="Newest">Newest search parameter</param>
        /// <param name="ReleasedBefore">Released Before search parameter</param>
        /// <param name="ReleasedAfter">Released After search parameter</param>
        /// <param name="AcceptanceLevel">Acceptance level search parameter</param>
        /// <param name="_matchChannels">Channel search parameter</param>
        /// <returns>Array of Software Packages that match the params.</returns>
        public List<EvteTo.net.ImageBuilder.Types.SoftwarePackage> GetPackages(string[] Name, string[] Vendor, string[] Version,
         bool Newest, DateTime ReleasedBefore, DateTime ReleasedAfter, EvteTo.net.ImageBuilder.Types.AcceptanceLevels[] AcceptanceLevel,
            EvteTo.net.ImageBuilder.Types.SoftwareChannel[] _matchChannels)
        {
            ImagefactoryApi.VibPackageFilterSpec spec = new ImagefactoryApi.VibPackageFilterSpec();
            if (AcceptanceLevel != null)
            {
                List<string> levels = new List<string>();

                foreach (EvteTo.net.ImageBuilder.Types.AcceptanceLevels level in AcceptanceLevel)
                {
                    levels.Add(System.Enum.GetName(typeof(EvteTo.net.ImageBuilder.Types.AcceptanceLevels), level));
                }
                spec.matchAcceptanceLevel = levels.ToArray();
            }
            // Unlike GetProfiles, these are assigned even when null, which leaves the filter
            // unset.
            spec.matchName = Name;
            spec.matchVendor = Vendor;
            spec.matchVersion = Version;

            // The newest filter is only sent when it is true. False leaves it unspecified rather
            // than sending an explicit false.
            if (Newest == true)
            {
                spec.matchNewest = Newest;
                spec.matchNewestSpecified = true;
            }

            // DateTime.MinValue means "no bound", so a filter on exactly that instant cannot be
            // expressed.
            if (DateTime.Compare(ReleasedAfter, DateTime.MinValue) != 0)
            {
                spec.matchReleasedAfter = ReleasedAfter;
                spec.matchReleasedAfterSpecified = true;
            }

            if (DateTime.Compare(ReleasedBefore, DateTime.MinValue) != 0)
            {
                spec.matchReleasedBefore = ReleasedBefore;
                spec.matchReleasedBeforeSpecified = true;
            }

            List<EvteTo.net.ImageBuilder.Types.SoftwarePackage> packages = new List<EvteTo.net.ImageBuilder.Types.SoftwarePackage>();
            // Get a handle to the various services in the ImageFactory
            EvteTo.net.ImageBuilder.Impl.DepotManager depotManager = EvteTo.net.ImageBuilder.Impl.IfServer.Instance.DepotManager;

            if (_matchChannels != null)
            {
                List<string> levels = new List<string>();

                foreach (EvteTo.net.ImageBuilder.Types.SoftwareChannel channel in _matchChannels)
                {
                    levels.Add(channel.ChannelId);
                }
                spec.matchChannel = levels.ToArray();
            }
            ImagefactoryApi.ImagefactoryPkgVibPackageSpec[] wsdlPackageList = depotManager.QueryPackages(spec);

            // Each WSDL package is wrapped in a new SoftwarePackage, so the result holds no shared
            // references with the query result.
            foreach (ImagefactoryApi.ImagefactoryPkgVibPackageSpec wsdlPackage in wsdlPackageList)
            {
                packages.Add(new EvteTo.net.ImageBuilder.Types.SoftwarePackage(wsdlPackage));
            }
            return packages;
        }

        /// <summary>
        /// Given an Image Profile and a list of packages, remove those packages from the given ImageProfile.
        /// </summary>
        /// <param name="inputProfile">Handle to the image profile.</param>
        /// <param name="packages">List of software package to remove from image profile.</param>
        /// <param name="warning">List of warnings captured, if any</param>
        /// <param name="force">Ignore dependency errors in profiles</param>
        /// <returns>Handle to updated Image Profile.</returns>
        public EvteTo.net.ImageBuilder.Types.ImageProfile RemoveProfilePackage(EvteTo.net.ImageBuilder.Types.ImageProfile inputProfile,
           EvteTo.net.ImageBuilder.Types.SoftwarePackage[] packages, out string[] warning,
            bool force)
        {
            List<string> warningList = new List<string>();

            // Any modification to the profile must happen on the ImageProfile object. To ensure any modifications to the
            // profile do  not get reflected on the handle we got, we should use a clone of this object while we do manipulation.

            // Get a handle to the various services in the ImageFactory 
            EvteTo.net.ImageBuilder.Impl.DepotManager depotManager = EvteTo.net.ImageBuilder.Impl.IfServer.Instance.DepotManager;
            EvteTo.net.ImageBuilder.Impl.ImageProfileEngine engine = EvteTo.net.ImageBuilder.Impl.IfServer.Instance.ImageProfileEngine;

            // This is checked before the copy, so read-only profiles produce no warnings.
            if (inputProfile.ReadOnly)
            {
                throw new EvteTo.net.ImageBuilder.Types.ReadOnlyProfileException("Image Profile " + inputProfile.Name + " cannot be modified because it is marked as read-only.");
            }

            // Work on a copy so that a failed validation leaves inputProfile and its package list
            // exactly as they were.
            EvteTo.net.ImageBuilder.Types.ImageProfile newProfile = new EvteTo.net.ImageBuilder.Types.ImageProfile(inputProfile);
            List<EvteTo.net.ImageBuilder.Types.SoftwarePackage> newPackages = new List<EvteTo.net.ImageBuilder.Types.SoftwarePackage>(newProfile.VibList);

            foreach (EvteTo.net.ImageBuilder.Types.SoftwarePackage package in packages)
            {
                // The first attempt removes by object equality. If nothing matched, each entry's
                // Name is compared with the requested package's Guid, and only the first match is
                // removed.
                if (!newPackages.Remove(package))
                {
                    bool packagefound = false;
                    foreach (EvteTo.net.ImageBuilder.Types.SoftwarePackage tempPackage in newPackages)
                    {
                        if (tempPackage.Name == package.Guid)
                        {
                            packagefound = true;
                            newPackages.Remove(tempPackage);
                            break;
                        }
                    }
                    // A package that matches neither way is not an error. It becomes a warning and
                    // the other removals still go ahead.
                    if (!packagefound)
                    {
                        warningList.Add(string.Format("Package {0} could not be found in image profile {1}, not removing.", package.ToString(), newProfile.Name));
                    }
                }
            }
            // The warnings are assigned before validation. If validation throws, the caller gets
            // the exception instead of the warnings.
            warning = warningList.ToArray();
            newProfile.VibList = newPackages.ToArray();

            string[] ValidateRes = newProfile.Validate(engine, force);
            if (0 == ValidateRes.GetLength(0))
            {
                // Only the package list is copied back. The caller's handle is then updated in
                // place and synced, so the returned object is the same instance that was passed
                // in.
                inputProfile.VibList = newProfile.VibList;
                inputProfile.UpdateModifiedTime();
                inputProfile.ServerSync(depotManager, true, false);
                return inputProfile;
            }
            else
            {
                throw new EvteTo.net.ImageBuilder.Types.EsxImageProfileValidationError(ValidateRes);
            }
        }



        /// <summary>
        /// Given an Image Profile and its other attributes apply them to the profile.
        /// </summary>
        /// <param name="inputProfile">Handle to image profile.</param>
        /// <param name="Name">New Image Profile Name</param>
        /// <param name="Vendor">New Image profile Vendor</param>
        /// <param name="Description">New Image Profile Description</param>
        /// <param name="AcceptanceLevel">New Image Profile Acceptance Level</param>
        /// <param name="ReadOnly">Image Profile Read Only flag</param>
        /// <param name="VibList">List of new software packages</param>
        /// <param name="force">Ignore dependency errors in profiles</param>
        /// <returns>New Image Profile</returns>
        public EvteTo.net.ImageBuilder.Types.ImageProfile SetImageProfile(EvteTo.net.ImageBuilder.Types.ImageProfile inputProfile,
            string Name, string Vendor, string Description, EvteTo.net.ImageBuilder.Types.AcceptanceLevels AcceptanceLevel,
            bool ReadOnly, EvteTo.net.ImageBuilder.Types.SoftwarePackage[] VibList, bool force)
        {
            // Get a handle to the various services in the ImageFactory 
            EvteTo.net.ImageBuilder.Impl.DepotManager depotManager = EvteTo.net.ImageBuilder.Impl.IfServer.Instance.DepotManager;
            EvteTo.net.ImageBuilder.Impl.ImageProfileEngine engine = EvteTo.net.ImageBuilder.Impl.IfServer.Instance.ImageProfileEngine;

            // The message points users to cloning, since read-only cannot be cleared through this
            // method.
            if (inputProfile.ReadOnly)
            {
                throw new EvteTo.net.ImageBuilder.Types.ReadOnlyProfileException("Image Profile " + inputProfile.Name + " cannot be modified because it is marked as read-only.  You may clone the image profile using New-EsxImageProfile -CloneProfile to modify it.");
            }

            // Edits go to a copy so the caller's handle is untouched if validation fails.
            EvteTo.net.ImageBuilder.Types.ImageProfile newProfile = new EvteTo.net.ImageBuilder.Types.ImageProfile(inputProfile);
            if (Name != null)
            {
                newProfile.Name = Name;
            }

            if (Vendor != null)
            {
                newProfile.Vendor = Vendor;
            }

            if (VibList != null)
            {
                newProfile.VibList = VibList;
            }

            // AcceptanceLevels.none means "leave unchanged" here. CloneProfile, by contrast,
            // always applies the level it is given.
            if (AcceptanceLevel != EvteTo.net.ImageBuilder.Types.AcceptanceLevels.none)
            {
                newProfile.AcceptanceLevel = AcceptanceLevel;
            }
            if (Description != null)
            {
                newProfile.Description = Description;
            }

            // ReadOnly can only be switched on by this method. Passing false keeps the current
            // value, and the check above rejects read-only profiles anyway.
            if (ReadOnly == true)
            {
                newProfile.ReadOnly = ReadOnly;
            }

            string[] ValidateRes = newProfile.Validate(engine, force);
            if (0 == ValidateRes.GetLength(0))
            {
                // Fields are copied back one by one, and only after validation passes. A new
                // settable attribute needs adding both here and to the copy above.
                inputProfile.Name = newProfile.Name;
                inputProfile.Vendor = newProfile.Vendor;
                inputProfile.VibList = newProfile.VibList;
                inputProfile.AcceptanceLevel = newProfile.AcceptanceLevel;
                inputProfile.ReadOnly = newProfile.ReadOnly;
                // UpdateModifiedTime runs before Description is copied. Both happen before
                // ServerSync, so the sync sees both changes.
                inputProfile.UpdateModifiedTime();
                inputProfile.Description = newProfile.Description;
                inputProfile.ServerSync(depotManager, true, false);
                return inputProfile;
            }
            else
            {
                throw new EvteTo.net.ImageBuilder.Types.EsxImageProfileValidationError(ValidateRes);
            }
        }
        #endregion User API
    }
}
