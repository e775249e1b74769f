// Stand-in for the image-factory engine's depot manager: depots read from index files (see stubs/depot), their
// channels and packages, and the image-profile store, all in memory.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using EvteTo.net.ImageBuilder.Rbd;

namespace EvteTo.net.ImageBuilder.Impl
{
    public class DepotManager
    {
        internal const string UserChannel = "user";
        internal readonly object sync = new object();
        internal readonly List<ImagefactoryPkgVibPackageSpec> packages = new List<ImagefactoryPkgVibPackageSpec>();
        readonly List<DepotManagerDepotSpec> depots = new List<DepotManagerDepotSpec>();
        readonly List<DepotManagerChannelSpec> channels = new List<DepotManagerChannelSpec> { new DepotManagerChannelSpec { channelId = UserChannel, channelName = UserChannel } };
        readonly List<ImagefactoryPkgImageProfile> profiles = new List<ImagefactoryPkgImageProfile>();

        public DepotManagerDepotSpec[] configuredDepot
        {
            get { lock (sync) return depots.ToArray(); }
        }

        /// <summary>
        /// Loads (or reloads) each depot index; errors are collected in the ConnectResult. timeout in seconds, 0 = none.
        /// </summary>
        public Task Connect(string[] urls, int timeout)
        {
            return new Task(() =>
            {
                Stopwatch watch = Stopwatch.StartNew();
                List<string> errors = new List<string>();
                foreach (string url in urls)
                {
                    try
                    {
                        if (timeout > 0 && watch.Elapsed.TotalSeconds > timeout)
                            throw new TimeoutException("timed out after " + timeout + " s");
                        Load(url);
                    }
                    catch (Exception e)
                    {
                        errors.Add("Could not connect to depot " + url + ": " + e.Message);
                    }
                }
                return new ConnectResult { errMsg = errors.Count == 0 ? null : string.Join(Environment.NewLine, errors) };
            });
        }

        void Load(string url)
        {
            Uri uri = new Uri(url);
            if (!uri.IsFile)
                throw new NotSupportedException("only file:// depot index URLs are supported");
            XElement root = XDocument.Load(uri.LocalPath).Root;
            if (root.Name != "depot")
                throw new FormatException("the file is not a depot index");
            Func<XElement, string, string[]> words = (e, a) => ((string)e.Attribute(a) ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            Func<XElement, string, DateTime> date = (e, a) => e.Attribute(a) == null ? DateTime.MinValue : DateTime.Parse((string)e.Attribute(a), CultureInfo.InvariantCulture);
            Func<XElement, string[]> channelIds = e => words(e, "channels").Select(c => url + "#" + c).ToArray();

            List<DepotManagerChannelSpec> newChannels = root.Elements("channel").Select(e => new DepotManagerChannelSpec
            {
                channelId = url + "#" + (string)e.Attribute("name"), channelName = (string)e.Attribute("name"), depotUrl = url
            }).ToList();
            List<ImagefactoryPkgVibPackageSpec> newPackages = root.Elements("package").Select(e => new ImagefactoryPkgVibPackageSpec
            {
                guid = (string)e.Attribute("vendor") + "_" + (string)e.Attribute("name") + "_" + (string)e.Attribute("version"),
                name = (string)e.Attribute("name"), vendor = (string)e.Attribute("vendor"), version = (string)e.Attribute("version"),
                description = (string)e.Attribute("description"), acceptanceLevel = (string)e.Attribute("acceptance"),
                releaseDate = date(e, "released"), depends = words(e, "depends"), channel = channelIds(e), depotUrl = url
            }).ToList();
            List<ImagefactoryPkgImageProfile> newProfiles = root.Elements("profile").Select(e => new ImagefactoryPkgImageProfile
            {
                profileId = url + "#" + (string)e.Attribute("vendor") + "/" + (string)e.Attribute("name"), name = (string)e.Attribute("name"), vendor = (string)e.Attribute("vendor"),
                description = (string)e.Attribute("description"), acceptanceLevel = (string)e.Attribute("acceptance"),
                readOnly = (bool?)e.Attribute("readonly") ?? false, creationTime = date(e, "created"), modifiedTime = date(e, "modified"),
                channel = channelIds(e), depotUrl = url,
                viblist = e.Elements("vib").Select(v => newPackages.FirstOrDefault(p => p.guid == v.Value)
                    ?? throw new FormatException("profile " + (string)e.Attribute("name") + " names unknown package " + v.Value)).ToArray()
            }).ToList();

            lock (sync)
            {
                RemoveDepot(url);
                depots.Add(new DepotManagerDepotSpec { depotIndexUrl = url });
                channels.AddRange(newChannels);
                packages.AddRange(newPackages);
                profiles.AddRange(newProfiles);
            }
        }

        bool RemoveDepot(string url)
        {
            channels.RemoveAll(c => c.depotUrl == url);
            packages.RemoveAll(p => p.depotUrl == url);
            profiles.RemoveAll(p => p.depotUrl == url);
            return depots.RemoveAll(d => d.depotIndexUrl == url) > 0;
        }

        public void Disconnect(DepotManagerDepotSpec[] depotSpecs)
        {
            lock (sync)
                foreach (DepotManagerDepotSpec spec in depotSpecs)
                    if (!RemoveDepot(spec.depotIndexUrl))
                        throw new ArgumentException("Depot " + spec.depotIndexUrl + " is not connected.");
        }

        static bool Match(string[] filter, string value)
        {
            return filter == null || filter.Contains(value);
        }

        static bool MatchAny(string[] filter, string[] values)
        {
            return filter == null || (values != null && values.Any(filter.Contains));
        }

        /// <summary>
        /// Compares dotted/dashed versions number by number ("5.0.0-1.10" &lt; "5.0.0-2.2").
        /// </summary>
        internal static int CompareVersions(string a, string b)
        {
            string[] x = Regex.Split(a ?? "", @"\D+"), y = Regex.Split(b ?? "", @"\D+");
            for (int i = 0; i < Math.Max(x.Length, y.Length); i++)
            {
                long p, q;
                long.TryParse(i < x.Length ? x[i] : "0", out p);
                long.TryParse(i < y.Length ? y[i] : "0", out q);
                if (p != q)
                    return p.CompareTo(q);
            }
            return string.CompareOrdinal(a, b);
        }

        public DepotManagerChannelSpec[] QueryChannels(ChannelFilterSpec spec)
        {
            lock (sync)
                return channels.Where(c => Match(spec.matchDepotUrl, c.depotUrl)).ToArray();
        }

        public ImagefactoryPkgImageProfile[] QueryProfiles(ImageFactoryProfileFilterSpec spec)
        {
            lock (sync)
                return profiles.Where(p => Match(spec.matchName, p.name) && Match(spec.matchVendor, p.vendor)
                    && Match(spec.matchAcceptanceLevel, p.acceptanceLevel) && MatchAny(spec.matchChannel, p.channel)).Select(p => p.Copy()).ToArray();
        }

        public ImagefactoryPkgVibPackageSpec[] QueryPackages(VibPackageFilterSpec spec)
        {
            lock (sync)
            {
                List<ImagefactoryPkgVibPackageSpec> found = packages.Where(p => Match(spec.matchName, p.name) && Match(spec.matchVendor, p.vendor)
                    && Match(spec.matchVersion, p.version) && Match(spec.matchAcceptanceLevel, p.acceptanceLevel) && MatchAny(spec.matchChannel, p.channel)
                    && (!spec.matchReleasedAfterSpecified || p.releaseDate > spec.matchReleasedAfter)
                    && (!spec.matchReleasedBeforeSpecified || p.releaseDate < spec.matchReleasedBefore)).ToList();
                if (spec.matchNewestSpecified && spec.matchNewest)
                    found = found.Where(p => !found.Any(o => o.name == p.name && CompareVersions(o.version, p.version) > 0)).ToList();
                return found.ToArray();
            }
        }

        /// <summary>
        /// create: stores the profile as a new user profile with a new id; update: replaces the stored profile of the same id.
        /// Returns the stored profile.
        /// </summary>
        public ImagefactoryPkgImageProfile SyncProfile(ImagefactoryPkgImageProfile profile, bool update, bool create)
        {
            lock (sync)
            {
                if (profiles.Any(p => p.name == profile.name && p.vendor == profile.vendor && (create || p.profileId != profile.profileId)))
                    throw new InvalidOperationException("An image profile " + profile.name + " of vendor " + profile.vendor + " already exists.");
                int index = profiles.FindIndex(p => p.profileId == profile.profileId);
                ImagefactoryPkgImageProfile stored = profile.Copy();
                if (create)
                {
                    stored.profileId = Guid.NewGuid().ToString();
                    stored.channel = new string[] { UserChannel };
                    stored.depotUrl = null;
                    profiles.Add(stored);
                }
                else if (update && index >= 0)
                {
                    stored.channel = profiles[index].channel;
                    stored.depotUrl = profiles[index].depotUrl;
                    profiles[index] = stored;
                }
                else
                    throw new InvalidOperationException("Image profile " + profile.name + " is not in the store.");
                return stored.Copy();
            }
        }

        public void RemoveProfile(string profileId, string channel)
        {
            lock (sync)
                if (profiles.RemoveAll(p => p.profileId == profileId && p.channel.Contains(channel)) == 0)
                    throw new InvalidOperationException("Image profile " + profileId + " is not in channel " + channel + ".");
        }
    }
}
