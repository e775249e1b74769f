/*
 * Turns the engine's package spec into an object that is read-only from outside, and back again.
 * Equality and hashing use only the Guid, so two specs with the same Guid but different versions
 * count as one package in hash sets and Contains checks.
 */
using System;
using ImagefactoryApi = EvteTo.net.ImageBuilder.Rbd;

namespace EvteTo.net.ImageBuilder.Types
{
    /// <summary>
    /// A software package of a depot; packages are equal when their Guid is.
    /// </summary>
    [Serializable]
    public class SoftwarePackage
    {
        public string Guid { get; private set; }
        public string Name { get; private set; }
        public string Vendor { get; private set; }
        public string Version { get; private set; }
        public string Description { get; private set; }
        public AcceptanceLevels AcceptanceLevel { get; private set; }
        public DateTime ReleaseDate { get; private set; }
        public string[] Depends { get; private set; }

        public SoftwarePackage(ImagefactoryApi.ImagefactoryPkgVibPackageSpec spec)
        {
            Guid = spec.guid;
            Name = spec.name;
            Vendor = spec.vendor;
            Version = spec.version;
            Description = spec.description;
            AcceptanceLevel = ImageProfile.ParseLevel(spec.acceptanceLevel);
            ReleaseDate = spec.releaseDate;
            // The array is cloned so later changes to the spec's array do not reach this package.
            // A null list becomes an empty one, which ToWsdl needs when it clones Depends.
            Depends = spec.depends == null ? new string[0] : (string[])spec.depends.Clone();
        }

        internal ImagefactoryApi.ImagefactoryPkgVibPackageSpec ToWsdl()
        {
            // The level goes back as the enum member name, so a level that ParseLevel did not
            // recognise comes back out as "none".
            return new ImagefactoryApi.ImagefactoryPkgVibPackageSpec
            {
                guid = Guid, name = Name, vendor = Vendor, version = Version, description = Description,
                acceptanceLevel = AcceptanceLevel.ToString(), releaseDate = ReleaseDate, depends = (string[])Depends.Clone()
            };
        }

        public override bool Equals(object obj)
        {
            SoftwarePackage other = obj as SoftwarePackage;
            // Two packages whose Guids are both null count as equal, and GetHashCode gives 0 for
            // each of them, so the two methods stay consistent.
            return other != null && other.Guid == Guid;
        }

        public override int GetHashCode()
        {
            return Guid == null ? 0 : Guid.GetHashCode();
        }

        public override string ToString()
        {
            return Name + " " + Version;
        }
    }
}
