using System;
using System.Linq;
using EvteTo.net.ImageBuilder.Impl;
using ImagefactoryApi = EvteTo.net.ImageBuilder.Rbd;

namespace EvteTo.net.ImageBuilder.Types
{
    /// <summary>
    /// An image profile: a named, vendor-owned set of software packages with an acceptance level. ProfileId is the
    /// engine's id of the stored profile, set by ServerSync.
    /// </summary>
    [Serializable]
    public class ImageProfile
    {
        public string Name { get; set; }
        public string Vendor { get; set; }
        public string Description { get; set; }
        public AcceptanceLevels AcceptanceLevel { get; set; }
        public bool ReadOnly { get; set; }
        public SoftwarePackage[] VibList { get; set; }
        public DateTime CreationTime { get; set; }
        public DateTime ModifiedTime { get; set; }
        public string ProfileId { get; private set; }

        public ImageProfile(ImageProfile profile)
        {
            Name = profile.Name;
            Vendor = profile.Vendor;
            Description = profile.Description;
            AcceptanceLevel = profile.AcceptanceLevel;
            ReadOnly = profile.ReadOnly;
            VibList = (SoftwarePackage[])profile.VibList.Clone();
            CreationTime = profile.CreationTime;
            ModifiedTime = profile.ModifiedTime;
            ProfileId = profile.ProfileId;
        }

        public ImageProfile(ImagefactoryApi.ImagefactoryPkgImageProfile profile)
        {
            Name = profile.name;
            Vendor = profile.vendor;
            Description = profile.description;
            AcceptanceLevel = ParseLevel(profile.acceptanceLevel);
            ReadOnly = profile.readOnly;
            VibList = ComponentSpecListToSoftwarePackages(profile.viblist);
            CreationTime = profile.creationTime;
            ModifiedTime = profile.modifiedTime;
            ProfileId = profile.profileId;
        }

        internal static AcceptanceLevels ParseLevel(string level)
        {
            AcceptanceLevels result;
            return Enum.TryParse(level, true, out result) ? result : AcceptanceLevels.none;
        }

        public static SoftwarePackage[] ComponentSpecListToSoftwarePackages(ImagefactoryApi.ImagefactoryPkgVibPackageSpec[] specs)
        {
            return specs == null ? new SoftwarePackage[0] : specs.Select(spec => new SoftwarePackage(spec)).ToArray();
        }

        public ImagefactoryApi.ImagefactoryPkgImageProfile ToWsdlImageProfile()
        {
            return new ImagefactoryApi.ImagefactoryPkgImageProfile
            {
                profileId = ProfileId, name = Name, vendor = Vendor, description = Description,
                acceptanceLevel = AcceptanceLevel.ToString(), readOnly = ReadOnly, creationTime = CreationTime,
                modifiedTime = ModifiedTime, viblist = VibList.Select(p => p.ToWsdl()).ToArray()
            };
        }

        /// <summary>
        /// Returns the engine's validation errors (empty when valid); force ignores dependency errors.
        /// </summary>
        public string[] Validate(ImageProfileEngine engine, bool force)
        {
            return engine.ValidateProfile(ToWsdlImageProfile(), force, false);
        }

        /// <summary>
        /// Stores the profile in the engine: update replaces the stored profile with this id, create adds it as a new
        /// user profile and takes the new id.
        /// </summary>
        public void ServerSync(DepotManager depotManager, bool update, bool create)
        {
            ProfileId = depotManager.SyncProfile(ToWsdlImageProfile(), update, create).profileId;
        }

        public void UpdateModifiedTime()
        {
            ModifiedTime = DateTime.Now;
        }
    }
}
