/*
 * Xunit tests of the deploy rule client run directly against a freshly loaded sample server, with
 * no plug-in UI in between. They cover registering the extension, creating, editing, copying and
 * deleting rules, the difference between the working and the live rule set, matching hosts to
 * rules, compliance test and repair with a saved result, downloads, server-side deploy options,
 * distinguished names and the serialization and range helpers. Several tests check the outcome of
 * the last server task in TaskManager.RecentTask as well as the returned value.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using EvteTo.net.RBDAutomation;
using EvteTo.net.RBDAutomation.Exceptions;
using EvteTo.net.RBDAutomation.Types;
using EvteTo.net.RBDAutomation.Utility;
using Vmomi;
using VmomiSupport;
using Xunit;

namespace Tests
{
   public class RbdClientTests : SilentDialogs
   {
      /// <summary>
      /// Xunit creates a new instance of the class for each test, so each test works on its own
      /// copy of the inventory.
      /// </summary>
      readonly Service service = Support.LoadServer();

      [Fact]
      public void ClientRegistersItsTypesOnTheExtensionAndReadsTheInstanceName()
      {
         RbdClient client = Support.Client(service);
         Vmomi.ServiceInstanceContent content = service.ServiceInstance.RetrieveContent();
         var stored = content.ExtensionManager.FindExtension("com.evteto.rbd");
         Assert.Equal("vc1", client.InstanceName);
         // The client registers twenty task types on the extension, one of them rule creation.
         Assert.Equal(20, stored.TaskList.Count);
         Assert.Contains(stored.TaskList, t => t.TaskID == RbdClient.com_evteto_rbd_CreateRule);
         Assert.NotEmpty(stored.ResourceList);
         RbdClientManager.DisposeRbdClient(client);
         // After DisposeRbdClient, the manager hands out a new client for the same VimClient
         // instead of the disposed one.
         Assert.NotSame(client, RbdClientManager.GetRbdClient(client.VimClient, null));
      }

      [Fact]
      public void RuleGivesBackItsNameItemsAndPatterns()
      {
         RbdClient client = Support.Client(service);
         Vmomi.Profile.Profile hostProfile = Support.HostProfile(service, 0);
         client.NewDeployRule("rackA", Support.ImageProfile("std"), null, hostProfile, Support.Pattern("oemstring", "rack-a"));
         DeployRule rule = client.GetDeployRule(new[] { "rackA" }).Single();
         // ItemList is resolved against the server's objects when it is read: with the host
         // profile removed it throws, and after the profile is put back the same rule object
         // resolves it.
         service.ManagedObjects.Remove(hostProfile.Suid);
         Assert.Throws<DeployAutomationError>(() => rule.ItemList);
         service.ManagedObjects.Add(hostProfile.Suid, hostProfile);
         Assert.Equal("rackA", rule.Name);
         Assert.Equal("std", rule.ItemList.OfType<RemoteImageProfile>().Single().Name);
         Assert.Equal("hostprofile-1", rule.ItemList.OfType<Vmomi.Profile.Profile>().Single().Id);
         Assert.Equal("oemstring", rule.PatternList[0].attribute);
         Assert.Equal("oemstring=rack-a", rule.PatternListToString());
         Assert.True(rule.Editable);
      }

      [Fact]
      public void EditKeepsTheNameAndCopyLeavesTheSourceAlone()
      {
         RbdClient client = Support.Client(service);
         ManagedEntity folder = (ManagedEntity)service.Find("Folder", "group-h10");
         DeployRule rule = client.NewDeployRule("lab", null, folder, null, Support.Pattern("vendor", "Example Systems"));
         // Editing replaces the pattern but keeps the rule's name.
         DeployRule edited = client.EditDeployRule(rule, null, folder, null, Support.Pattern("model", "XS-100"));
         Assert.Equal("lab", edited.Name);
         // A copy made with a null pattern has an empty pattern string, and the source rule keeps
         // "model=XS-100".
         DeployRule copy = client.CopyDeployRule(edited, "lab-copy", null, folder, null, null);
         Assert.Equal("model=XS-100", client.GetDeployRule(new[] { "lab" }).Single().PatternListToString());
         Assert.Equal(string.Empty, copy.PatternListToString());
         Assert.Equal(new[] { "lab", "lab-copy" }, client.GetDeployRule(null).Select(r => r.Name).OrderBy(n => n));
      }

      [Fact]
      public void RuleWithoutAnItemIsRefused()
      {
         RbdClient client = Support.Client(service);
         // With no image profile, folder or host profile the rule has no item, so it is refused
         // and nothing is stored.
         Assert.Throws<DeployAutomationError>(() => client.NewDeployRule("empty", null, null, null, null));
         Assert.Empty(client.GetDeployRule(null));
      }

      [Fact]
      public void RuleSetsTakeRulesAtAPositionAndSwitch()
      {
         RbdClient client = Support.Client(service);
         DeployRule a = client.NewDeployRule("a", Support.ImageProfile("std"), null, null, null);
         DeployRule b = client.NewDeployRule("b", Support.ImageProfile("std"), null, null, null);
         client.ActivateDeployRule(new DeployRuleWrapper[] { a });
         // Position 0 puts b in front of a, but only in the working set; the live set still holds
         // just a until the switch.
         client.AddDeployRule(new DeployRuleWrapper[] { b }, 0, true, RbdClient.com_evteto_rbd_ActivateRuleSet);
         Assert.Equal(new[] { "b", "a" }, client.GetWorkingRuleSet().RuleList.Select(r => r.Name));
         Assert.Equal(new[] { "a" }, client.GetLiveRuleSet().RuleList.Select(r => r.Name));
         // Switching makes the working set live, so b comes before a there too.
         client.SwitchActiveDeployRuleSet(client, null);
         Assert.Equal(new[] { "b", "a" }, client.GetLiveRuleSet().RuleList.Select(r => r.Name));
         client.SetDeployRuleSet(client, new DeployRuleWrapper[] { a }, false);
         Assert.Equal(new[] { "a" }, client.GetLiveRuleSet().RuleList.Select(r => r.Name));
         // Deactivating by index removes position 0, the only rule left in the live set.
         client.DeactivateDeployRule(0);
         Assert.Empty(client.GetLiveRuleSet().RuleList);
         // Deleting removes the rule itself, not just its place in a rule set.
         client.DeleteDeployRule(new DeployRuleWrapper[] { b });
         Assert.Equal(new[] { "a" }, client.GetDeployRule(null).Select(r => r.Name));
         client.AddDeployRule(new DeployRuleWrapper[] { a }, 0, true, RbdClient.com_evteto_rbd_ActivateRuleSet);
         client.ActivateDeployRule(0);
         Assert.Equal(new[] { "a" }, client.GetLiveRuleSet().RuleList.Select(r => r.Name));
         // The last task the server recorded ended in success.
         Assert.Equal(TaskInfo.State.success, service.ServiceInstance.RetrieveContent().TaskManager.RecentTask.Last().State_);
      }

      [Fact]
      public void PositionPastTheEndOfTheRuleSetIsRefused()
      {
         RbdClient client = Support.Client(service);
         DeployRule a = client.NewDeployRule("a", Support.ImageProfile("std"), null, null, null);
         // The working set is empty, so 0 is the only valid position; 1 is refused and nothing is
         // added.
         Assert.Throws<IndexOutOfRangeException>(() => client.AddDeployRule(new DeployRuleWrapper[] { a }, 1, false, RbdClient.com_evteto_rbd_ActivateRuleSet));
         Assert.Empty(client.GetWorkingRuleSet().RuleList);
      }

      [Fact]
      public void HostMatchesRulesByItsAttributesAndTakesAnImageProfile()
      {
         RbdClient client = Support.Client(service);
         HostSystem host1 = Support.Host(service, "host-21"), host4 = Support.Host(service, "host-32");
         DeployRule rack = client.NewDeployRule("rack", Support.ImageProfile("std"), null, null, Support.Pattern("oemstring", "rack-a"));
         client.ActivateDeployRule(new DeployRuleWrapper[] { rack });
         // host1 matches the oemstring pattern and host4 does not.
         Assert.Equal(new[] { "rack" }, client.GetVMHostMatchingRules(host1).Select(r => r.Name));
         Assert.Empty(client.GetVMHostMatchingRules(host4));
         // host4's attributes include its serial number, which rules can match on.
         Assert.Contains(client.GetVMHostAttributes(client, host4), a => a.attribute == "serial" && a.value == "SN0004");
         client.ApplyESXImageProfile(host4, Support.ImageProfile("custom"));
         Assert.Equal("custom", client.GetVMHostImageProfile(host4).Name);
         // A null host is rejected with the client's own error type.
         Assert.Throws<DeployAutomationError>(() => client.GetVMHostMatchingRules(null));
      }

      [Fact]
      public void ComplianceIsTestedRepairedAndItsResultLoadsAgain()
      {
         string dir = Support.TempDir();
         // The client saves test results under this directory.
         RbdClient client = Support.Client(service, dir);
         HostSystem host1 = Support.Host(service, "host-21");
         DeployRule rule = client.NewDeployRule("rack", Support.ImageProfile("std"), null, Support.HostProfile(service, 0), null);
         client.ActivateDeployRule(new DeployRuleWrapper[] { rule });
         TestResult before = client.TestDeployRuleSetCompliance(host1);
         Assert.Equal(DeployRuleCheckStatus.NonCompliant, before.Status);
         // Repair takes the earlier NonCompliant result and reports the host as Compliant.
         Assert.Equal(DeployRuleCheckStatus.Compliant, client.RepairDeployRuleSetCompliance(before));
         pxeHostSystem host = new pxeHostSystem(host1, client);
         host.testResult = client.TestDeployRuleSetCompliance(host1);
         client.saveTestResult(host);
         Assert.Equal(DeployRuleCheckStatus.Compliant, host.testResult.Status);

         // A second client on the same directory; the new pxeHostSystem already has the saved
         // result when it is constructed.
         RbdClient next = Support.Client(service, dir);
         pxeHostSystem again = new pxeHostSystem(host1, next);
         Assert.NotSame(client, next);
         Assert.Equal(DeployRuleCheckStatus.Compliant, again.testResult.Status);
         // The loaded result resolves its host back to the same HostSystem object.
         Assert.Same(host1, again.testResult.VMHost);
      }

      [Fact]
      public void RepairWithoutATestResultFails()
      {
         RbdClient client = Support.Client(service);
         HostSystem host1 = Support.Host(service, "host-21");
         // A test result with no check results cannot be repaired; the call throws and its server
         // task ends in error.
         Assert.Throws<DeployAutomationError>(() => client.RepairDeployRuleSetCompliance(new TestResult(client, host1, new EvteTo.net.ImageBuilder.Rbd.RuleSetCheckResult[0])));
         Assert.Equal(TaskInfo.State.error, service.ServiceInstance.RetrieveContent().TaskManager.RecentTask.Last().State_);
      }

      [Fact]
      public void LogsAndTftpBootFilesDownloadAsTasks()
      {
         RbdClient client = Support.Client(service);
         string dir = Support.TempDir();
         // Both downloads run as server tasks and write zip archives, and each archive must hold
         // at least one entry.
         client.downloadLog(Path.Combine(dir, "logs.zip"));
         client.downloadTftpBoot(Path.Combine(dir, "tftp.zip"));
         foreach (string zip in new[] { "logs.zip", "tftp.zip" })
            using (ZipArchive archive = ZipFile.OpenRead(Path.Combine(dir, zip)))
               Assert.NotEmpty(archive.Entries);
         Assert.Equal(TaskInfo.State.success, service.ServiceInstance.RetrieveContent().TaskManager.RecentTask.Last().State_);
      }

      [Fact]
      public void DeployOptionsAreKeptByTheServer()
      {
         RbdClient client = Support.Client(service);
         // The VLAN id starts at 0.
         Assert.Equal(0, client.GetVlanId());
         client.SetVlanId(42);
         client.SetDeployOption("ntp", "pool.example.test");
         // A separate client reads back both values, so options are kept by the server and not by
         // the client.
         RbdClient other = Support.Client(service);
         Assert.Equal(42, other.GetVlanId());
         Assert.Equal("pool.example.test", other.GetDeployOptions()["ntp"]);
         // An option that was never set reads as an empty string rather than throwing.
         Assert.Equal(string.Empty, other.GetDeployOption("unset"));
         // VLAN ids are 12 bits, so 4096 is out of range.
         Assert.Throws<ArgumentOutOfRangeException>(() => client.SetVlanId(4096));
      }

      [Fact]
      public void DistinguishedNamesAreBuiltAndMalformedOnesRefused()
      {
         // The value is escaped before it is appended: "/" becomes "&slash;" and "=" becomes
         // "&eq;", giving "/Local=/Rule=a&slash;b&eq;c/".
         string dn = DistinguishedName.AppendRdn(DistinguishedName.LocalRootDn, "Rule", "a/b=c");
         Assert.Equal("/Local=/Rule=a&slash;b&eq;c/", dn);
         Assert.Equal("a/b=c", DistinguishedName.GetRdnValue(dn));
         Assert.Equal("/Local=/", DistinguishedName.GetParentDn(dn));
         Assert.True(DistinguishedName.IsDistinguishedName(dn));
         // An unescaped second "=" makes the RDN malformed, and the exception message quotes it.
         FormatException bad = Assert.Throws<FormatException>(() => DistinguishedName.GetRdnValue("/a=b=c/"));
         Assert.Contains("a=b=c", bad.Message);
      }

      [Fact]
      public void UtilitiesSplitIdsStoreObjectsAndComputeRanges()
      {
         string type, value;
         // An id splits at its hyphen into type and value.
         MoHelper.GetTypeAndValueById("host-21", out type, out value);
         Assert.Equal(new[] { "host", "21" }, new[] { type, value });
         string file = Path.Combine(Support.TempDir(), "object");
         Assert.True(FileObject.ObjectToFile(new ProfileParameterValueIpRange("10.0.0.5"), file));
         // getRange(2) counts two addresses past the start, giving .5 to .7.
         Assert.Equal("From:10.0.0.5 To:10.0.0.7", ((ProfileParameterValueIpRange)FileObject.FileToObject(file)).getRange(2));
         Assert.True(FileObject.ObjectToFile(new System.Collections.ArrayList { "x" }, file));
         // A file that holds an ArrayList reads back as null.
         Assert.Null(FileObject.FileToObject(file));
         // ObjectToString gives a Base64 form of the BinaryFormatter output, so it deserializes
         // with a BinaryFormatter.
         byte[] bytes = Convert.FromBase64String(FileObject.ObjectToString(new ProfileParameterValueIpRange("10.0.0.5")));
         Assert.Equal("10.0.0.5", ((ProfileParameterValueIpRange)new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Deserialize(new MemoryStream(bytes))).startingAddress);
         // One past ...00:FF carries into the next byte, giving ...01:00.
         Assert.Equal("00:50:56:00:01:00", new ProfileParameterValueMacRange("00:50:56:00:00:FF").getNext(1), StringComparer.OrdinalIgnoreCase);
         RemoteImageProfile profile = Support.ImageProfile("std");
         Assert.StartsWith("ip-Example-std-", profile.Uid);
         // The Uid depends only on the profile data, so two profiles built the same way get the
         // same Uid.
         Assert.Equal(profile.Uid, Support.ImageProfile("std").Uid);
      }
   }
}
