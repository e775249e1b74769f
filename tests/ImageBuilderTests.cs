/*
 * Tests the image builder client against a freshly loaded server. xUnit makes a new class instance
 * for each test, so each test gets its own service and builder. The tests cover depot connect and
 * disconnect, profile and package filters, cloning and editing, refusals, comparison and exports.
 * Depot changes and exports are checked through the server's recent-task list. LastTask reads only
 * the newest task, so each check on it must follow directly the call that made that task.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using EvteTo.net.ImageBuilder;
using EvteTo.net.ImageBuilder.Types;
using Vmomi;
using VmomiSupport;
using Xunit;

namespace Tests
{
   public class ImageBuilderTests : SilentDialogs
   {
      /// <summary>
      /// Shared by all tests: the depot's main index and an addon index in the same depot location.
      /// </summary>
      static readonly string Depot = Support.DepotUrl();
      static readonly string AddonDepot = Support.DepotUrl("addon-index.xml");

      readonly Service service = Support.LoadServer();
      readonly ImageBuilder builder;

      public ImageBuilderTests()
      {
         builder = Support.Builder(service);
      }

      TaskInfo LastTask()
      {
         return service.ServiceInstance.RetrieveContent().TaskManager.RecentTask.Last();
      }

      ImageProfile Profile(string name)
      {
         // Single throws unless exactly one profile has the name.
         return builder.GetProfiles(new[] { name }, null, null, null).Single();
      }

      SoftwarePackage Package(string name)
      {
         // True as the fourth argument narrows base-kernel to one package (5.0.0-2.20, on 639).
         // False returns both builds (on 640).
         return builder.GetPackages(new[] { name }, null, null, true, null, null).Single();
      }

      ImageProfile Clone(string source, AcceptanceLevels level)
      {
         // The "N" GUID format is 32 hex digits without hyphens, so each clone name is new.
         return builder.CloneProfile(Profile(source), level, "mine-" + Guid.NewGuid().ToString("N"), null, null, null, false);
      }

      [Fact]
      public void DepotsConnectAndDisconnectAsServerTasks()
      {
         // Both URLs are connected in one call; the returned list must include the addon depot.
         List<SoftwareDepot> depots = builder.ConnectDepot(service.ServerUuid, new[] { Depot, AddonDepot });
         Assert.Contains(depots, d => d.DepotUrl == AddonDepot);
         Assert.Equal(ImageBuilder.com_evteto_rbd_connectDepot, LastTask().DescriptionId);
         Assert.Equal(TaskInfo.State.success, LastTask().State_);
         Assert.Contains(builder.GetChannels(), c => c.Name == "addon");
         // RemoveDepot returns the depots still connected. The "addon" channel must vanish with
         // its depot.
         List<SoftwareDepot> left = builder.RemoveDepot(service.ServerUuid, depots.First(d => d.DepotUrl == AddonDepot));
         Assert.DoesNotContain(left, d => d.DepotUrl == AddonDepot);
         Assert.Equal(ImageBuilder.com_evteto_rbd_disconnectDepot, LastTask().DescriptionId);
         Assert.DoesNotContain(builder.GetChannels(), c => c.Name == "addon");
         Assert.Contains(builder.ReConnectDepot(Depot), d => d.DepotUrl == Depot);
      }

      [Fact]
      public void MalformedOrUnreadableDepotFails()
      {
         // A malformed URL and an unreadable file URL both throw DepotConnectError and leave an
         // error task. ReConnectDepot with a bad URL throws EsxImageProfileNotFoundError instead.
         Assert.Throws<DepotConnectError>(() => builder.ConnectDepot(service.ServerUuid, "not a url"));
         Assert.Equal(TaskInfo.State.error, LastTask().State_);
         Assert.Throws<DepotConnectError>(() => builder.ConnectDepot(service.ServerUuid, "file:///no/such/depot/index.xml"));
         Assert.Equal(TaskInfo.State.error, LastTask().State_);
         Assert.Throws<EsxImageProfileNotFoundError>(() => builder.ReConnectDepot("not a url"));
      }

      [Fact]
      public void ProfilesAndPackagesAreFiltered()
      {
         // A null filter argument is skipped. Here only the second one is set, and only "storage"
         // matches "Acme".
         Assert.Equal(new[] { "storage" }, builder.GetProfiles(null, new[] { "Acme" }, null, null).Select(p => p.Name));
         Assert.All(builder.GetProfiles(null, null, new[] { AcceptanceLevels.partner }, null), p => Assert.Equal(AcceptanceLevels.partner, p.AcceptanceLevel));
         SoftwareChannel updates = builder.GetChannels().First(c => c.Name == "updates");
         Assert.DoesNotContain(builder.GetProfiles(null, null, null, new[] { updates }), p => p.Name == "standard");
         Assert.Equal("5.0.0-2.20", Package("base-kernel").Version);
         Assert.Equal(2, builder.GetPackages(new[] { "base-kernel" }, null, null, false, null, null).Count);
         // The date-range overload from DateTime.MinValue to 1 October 2014 must yield only
         // monitor-tools.
         Assert.Equal(new[] { "monitor-tools" }, builder.GetPackages(null, null, null, false, DateTime.MinValue, new DateTime(2014, 10, 1), null, null).Select(p => p.Name));
         Assert.Equal(new[] { "monitor-tools" }, builder.GetPackages(null, null, null, false, new[] { AcceptanceLevels.community }, null).Select(p => p.Name));
         // Filtering by the "updates" channel must leave out the older base-kernel build,
         // 5.0.0-1.10, which is picked out by its Guid.
         Assert.DoesNotContain(builder.GetPackages(null, null, null, false, null, new[] { updates }), p => p.Guid == "EvteTo_base-kernel_5.0.0-1.10");
      }

      [Fact]
      public void ProfileIsClonedEditedAndRemoved()
      {
         ImageProfile clone = Clone("no-tools", AcceptanceLevels.partner);
         Assert.False(clone.ReadOnly);
         Assert.Equal(clone.Name, Profile(clone.Name).Name);
         builder.AddProfilePackage(clone, new[] { Package("storage-agent") }, false);
         Assert.Contains(Profile(clone.Name).VibList, p => p.Name == "storage-agent");
         string[] warnings;
         // A package missing from the profile does not throw. It yields one warning naming the
         // package, its version and the profile, while storage-agent is still removed.
         builder.RemoveProfilePackage(clone, new[] { Package("storage-agent"), Package("guest-tools") }, out warnings, false);
         Assert.Equal(new[] { "Package guest-tools 5.0.0-1.10 could not be found in image profile " + clone.Name + ", not removing." }, warnings);
         Assert.DoesNotContain(Profile(clone.Name).VibList, p => p.Name == "storage-agent");
         // Passing AcceptanceLevels.none keeps the level at partner; only the description changes.
         builder.SetImageProfile(clone, null, null, "changed", AcceptanceLevels.none, false, null, false);
         Assert.Equal("changed", Profile(clone.Name).Description);
         Assert.Equal(AcceptanceLevels.partner, Profile(clone.Name).AcceptanceLevel);
         // A copy of the clone under a new name must get a ProfileId of its own from NewProfile.
         // Removing the clone must then leave the copy in place.
         ImageProfile fresh = new ImageProfile(clone) { Name = "new-" + Guid.NewGuid().ToString("N") };
         Assert.NotEqual(clone.ProfileId, builder.NewProfile(fresh).ProfileId);
         Assert.True(builder.RemoveProfile(clone));
         Assert.Empty(builder.GetProfiles(new[] { clone.Name }, null, null, null));
         Assert.Single(builder.GetProfiles(new[] { fresh.Name }, null, null, null));
      }

      [Fact]
      public void ReadOnlyProfileIsRefused()
      {
         // "standard" is read-only, so adding, removing and setting must each throw
         // ReadOnlyProfileException.
         ImageProfile standard = Profile("standard");
         string[] warnings;
         Assert.Throws<ReadOnlyProfileException>(() => builder.AddProfilePackage(standard, new[] { Package("storage-agent") }, false));
         Assert.Throws<ReadOnlyProfileException>(() => builder.RemoveProfilePackage(standard, new[] { Package("guest-tools") }, out warnings, false));
         Assert.Throws<ReadOnlyProfileException>(() => builder.SetImageProfile(standard, "x", null, null, AcceptanceLevels.none, false, null, false));
      }

      [Fact]
      public void FailedValidationLeavesTheProfileUnchanged()
      {
         // The clone is at accepted. monitor-tools is the community package (see 642), and adding
         // it must fail validation. Assert.Same shows VibList is still the very same array, and
         // the stored profile keeps its length. Raising the level to certified also fails and
         // leaves the level at accepted.
         ImageProfile clone = Clone("standard", AcceptanceLevels.accepted);
         SoftwarePackage[] before = clone.VibList;
         EsxImageProfileValidationError error = Assert.Throws<EsxImageProfileValidationError>(() => builder.AddProfilePackage(clone, new[] { Package("monitor-tools") }, false));
         Assert.Same(before, clone.VibList);
         Assert.Equal(before.Length, Profile(clone.Name).VibList.Length);
         Assert.Throws<EsxImageProfileValidationError>(() => builder.SetImageProfile(clone, null, null, null, AcceptanceLevels.certified, false, null, false));
         Assert.Equal(AcceptanceLevels.accepted, clone.AcceptanceLevel);
      }

      [Fact]
      public void CloneMustChangeNameOrVendor()
      {
         ImageProfile standard = Profile("standard");
         // An empty name is refused, and so is keeping both the name "standard" and the vendor
         // "EvteTo".
         Assert.Throws<ArgumentException>(() => builder.CloneProfile(standard, AcceptanceLevels.accepted, "", null, null, null, false));
         Assert.Throws<ArgumentException>(() => builder.CloneProfile(standard, AcceptanceLevels.accepted, "standard", "EvteTo", null, null, false));
      }

      [Fact]
      public void ComparedProfilesShowTheirDifferences()
      {
         // Left is "standard" and right is "storage". Same is sorted before comparing, since its
         // order is not part of the check.
         ImageProfileDiff diff = builder.CompareProfiles(Profile("standard"), Profile("storage"));
         Assert.Equal(new[] { "guest-tools" }, diff.OnlyInLeft.Select(p => p.Name));
         Assert.Equal(new[] { "storage-agent" }, diff.OnlyInRight.Select(p => p.Name));
         Assert.Equal(new[] { "5.0.0-2.20" }, diff.DifferentVersionRight.Select(p => p.Version));
         Assert.Equal(new[] { "network-driver", "scsi-driver" }, diff.Same.Select(p => p.Name).OrderBy(n => n));
      }

      [Fact]
      public void ExportsWriteTheirFiles()
      {
         string dir = Support.TempDir();
         ImageProfile standard = Profile("standard");
         // The ISO and bundle exports are read back as text and must mention a package of the
         // profile.
         builder.IsoExport(service.ServerUuid, standard, Path.Combine(dir, "a.iso"), false, false, false);
         builder.BundleExport(service.ServerUuid, standard, Path.Combine(dir, "a.zip"), false, false, false);
         Assert.Contains("guest-tools", File.ReadAllText(Path.Combine(dir, "a.iso")));
         Assert.Contains("guest-tools", File.ReadAllText(Path.Combine(dir, "a.zip")));
         // The commit's task is checked at once. The file is polled for up to 50 × 100 ms = 5
         // seconds, since the test allows it to appear only after the call returns.
         builder.BundleCommit(service.ServerUuid, standard, Path.Combine(dir, "b.zip"), false, false, true);
         Assert.Equal(ImageBuilder.com_evteto_rbd_commitBundle, LastTask().DescriptionId);
         for (int i = 0; i < 50 && !File.Exists(Path.Combine(dir, "b.zip")); i++) Thread.Sleep(100);
         Assert.True(File.Exists(Path.Combine(dir, "b.zip")));
         // A copy holding only monitor-tools fails validation on export. This throws
         // DepotSaveDiskIOError with "fails validation" in its message and leaves an error task.
         ImageProfile broken = new ImageProfile(standard) { VibList = new[] { Package("monitor-tools") } };
         DepotSaveDiskIOError error = Assert.Throws<DepotSaveDiskIOError>(() => builder.BundleExport(service.ServerUuid, broken, Path.Combine(dir, "c.zip"), false, false, false));
         Assert.Contains("fails validation", error.Message);
         Assert.Equal(TaskInfo.State.error, LastTask().State_);
      }
   }
}
