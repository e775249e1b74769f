// Stand-in for the image-factory engine's server object, tasks, profile engine (add package, validate, diff, export)
// and image builder (ISO creation). Exports write a text listing of the profile and its packages.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using EvteTo.net.ImageBuilder.Rbd;

namespace EvteTo.net.ImageBuilder.Impl
{
    public class IfServer
    {
        public static readonly IfServer Instance = new IfServer();

        public DepotManager DepotManager { get; private set; }
        public ImageProfileEngine ImageProfileEngine { get; private set; }
        public ImageBuilder ImageBuilder { get; private set; }

        IfServer()
        {
            DepotManager = new DepotManager();
            ImageProfileEngine = new ImageProfileEngine(DepotManager);
            ImageBuilder = new ImageBuilder(ImageProfileEngine);
        }
    }

    /// <summary>
    /// Work running on a background thread; WaitUntilDone rethrows the work's failure.
    /// </summary>
    public class Task
    {
        readonly Thread thread;
        object result;
        Exception error;

        internal Task(Func<object> work)
        {
            thread = new Thread(() =>
            {
                try
                {
                    result = work();
                }
                catch (Exception e)
                {
                    error = e;
                }
            }) { IsBackground = true };
            thread.Start();
        }

        public object Result
        {
            get { return result; }
        }

        public void WaitUntilDone()
        {
            thread.Join();
            if (error != null)
                throw new InvalidOperationException(error.Message, error);
        }
    }

    public class ImageProfileEngine
    {
        // Acceptance levels from least to most trusted; anything else (none) ranks below all.
        static readonly string[] levels = { "community", "partner", "accepted", "certified" };
        readonly DepotManager depotManager;

        internal ImageProfileEngine(DepotManager depotManager)
        {
            this.depotManager = depotManager;
        }

        /// <summary>
        /// Returns a copy of the profile with the packages (by guid, from the connected depots) added; replace lets a
        /// package take the place of the one of the same name.
        /// </summary>
        public ImagefactoryPkgImageProfile AddVib(ImagefactoryPkgImageProfile profile, string[] vibids, bool replace)
        {
            ImagefactoryPkgImageProfile result = profile.Copy();
            List<ImagefactoryPkgVibPackageSpec> list = result.viblist.ToList();
            foreach (string id in vibids)
            {
                ImagefactoryPkgVibPackageSpec vib;
                lock (depotManager.sync)
                    vib = depotManager.packages.FirstOrDefault(p => p.guid == id);
                if (vib == null)
                    throw new ArgumentException("Package " + id + " is not in any connected depot.");
                if (!replace && list.Any(p => p.name == vib.name))
                    throw new InvalidOperationException("Image profile " + profile.name + " already has a package " + vib.name + ".");
                list.RemoveAll(p => p.name == vib.name);
                list.Add(vib);
            }
            result.viblist = list.ToArray();
            return result;
        }

        /// <summary>
        /// Lists packages whose dependencies are not in the profile (unless force) and packages below the profile's
        /// acceptance level (unless noacceptancecheck).
        /// </summary>
        public string[] ValidateProfile(ImagefactoryPkgImageProfile profile, bool force, bool noacceptancecheck)
        {
            List<string> errors = new List<string>();
            ImagefactoryPkgVibPackageSpec[] vibs = profile.viblist ?? new ImagefactoryPkgVibPackageSpec[0];
            int level = Array.IndexOf(levels, profile.acceptanceLevel);
            foreach (ImagefactoryPkgVibPackageSpec vib in vibs)
            {
                if (!force)
                    foreach (string dependency in (vib.depends ?? new string[0]).Where(d => !vibs.Any(p => p.name == d)))
                        errors.Add(string.Format("Package {0} depends on {1}, which is not in image profile {2}.", vib.guid, dependency, profile.name));
                if (!noacceptancecheck && Array.IndexOf(levels, vib.acceptanceLevel) < level)
                    errors.Add(string.Format("Package {0} has acceptance level {1}, below the level {2} of image profile {3}.", vib.guid, vib.acceptanceLevel, profile.acceptanceLevel, profile.name));
            }
            return errors.ToArray();
        }

        public ImagefactoryPkgImageProfileDiff DiffProfile(ImagefactoryPkgImageProfile left, ImagefactoryPkgImageProfile right)
        {
            ImagefactoryPkgVibPackageSpec[] l = left.viblist ?? new ImagefactoryPkgVibPackageSpec[0], r = right.viblist ?? new ImagefactoryPkgVibPackageSpec[0];
            Func<ImagefactoryPkgVibPackageSpec, ImagefactoryPkgVibPackageSpec[], bool> hasName = (p, list) => list.Any(o => o.name == p.name);
            Func<ImagefactoryPkgVibPackageSpec, ImagefactoryPkgVibPackageSpec[], bool> hasVib = (p, list) => list.Any(o => o.guid == p.guid);
            ImagefactoryPkgVibPackageSpec[] changed = l.Where(p => hasName(p, r) && !hasVib(p, r)).ToArray();
            return new ImagefactoryPkgImageProfileDiff
            {
                onlyInLeft = l.Where(p => !hasName(p, r)).ToArray(),
                onlyInRight = r.Where(p => !hasName(p, l)).ToArray(),
                differentVersionLeft = changed,
                differentVersionRight = changed.Select(p => r.First(o => o.name == p.name)).ToArray(),
                same = l.Where(p => hasVib(p, r)).ToArray()
            };
        }

        public Task ExportProfile(ImagefactoryPkgImageProfile profile, string filePath, ImageBuilderBundleExportCustomisationSpec spec)
        {
            return WriteListing("bundle", profile, filePath, spec.forceSpecified && spec.force, spec.noacceptancecheckSpecified && spec.noacceptancecheck);
        }

        internal Task WriteListing(string kind, ImagefactoryPkgImageProfile profile, string filePath, bool force, bool noacceptancecheck)
        {
            profile = profile.Copy();
            return new Task(() =>
            {
                string[] errors = ValidateProfile(profile, force, noacceptancecheck);
                if (errors.Length > 0)
                    throw new InvalidOperationException(string.Join(Environment.NewLine, errors));
                List<string> lines = new List<string> { kind + " " + profile.name, "vendor " + profile.vendor, "acceptance " + profile.acceptanceLevel, "description " + profile.description };
                lines.AddRange(profile.viblist.Select(p => string.Join(" ", "package", p.guid, p.name, p.version, p.vendor, p.acceptanceLevel)));
                File.WriteAllLines(filePath, lines);
                return filePath;
            });
        }
    }

    public class ImageBuilder
    {
        readonly ImageProfileEngine engine;

        internal ImageBuilder(ImageProfileEngine engine)
        {
            this.engine = engine;
        }

        public Task CreateIso(ImagefactoryPkgImageProfile profile, string filePath, ImageBuilderIsoCustomisationSpec spec)
        {
            return engine.WriteListing("iso", profile, filePath, spec.forceSpecified && spec.force, spec.noacceptancecheckSpecified && spec.noacceptancecheck);
        }
    }
}
