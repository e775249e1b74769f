/*
 * Holds the engine's package comparison of two profiles. The constructor turns each of the
 * engine's five spec lists into a SoftwarePackage array.
 */
using System;
using ImagefactoryApi = EvteTo.net.ImageBuilder.Rbd;

namespace EvteTo.net.ImageBuilder.Types
{
    /// <summary>
    /// Package differences of two profiles (left = reference). DifferentVersionLeft[i] and DifferentVersionRight[i]
    /// are the two versions of one package name.
    /// </summary>
    [Serializable]
    public class ImageProfileDiff
    {
        public SoftwarePackage[] OnlyInLeft { get; private set; }
        public SoftwarePackage[] OnlyInRight { get; private set; }
        public SoftwarePackage[] DifferentVersionLeft { get; private set; }
        public SoftwarePackage[] DifferentVersionRight { get; private set; }
        public SoftwarePackage[] Same { get; private set; }

        /// <summary>
        /// Every list goes through ComponentSpecListToSoftwarePackages, so a list that is null from
        /// the engine becomes an empty array. None of the five properties is null after
        /// construction. diff itself must not be null.
        /// </summary>
        public ImageProfileDiff(ImagefactoryApi.ImagefactoryPkgImageProfileDiff diff)
        {
            OnlyInLeft = ImageProfile.ComponentSpecListToSoftwarePackages(diff.onlyInLeft);
            OnlyInRight = ImageProfile.ComponentSpecListToSoftwarePackages(diff.onlyInRight);
            DifferentVersionLeft = ImageProfile.ComponentSpecListToSoftwarePackages(diff.differentVersionLeft);
            DifferentVersionRight = ImageProfile.ComponentSpecListToSoftwarePackages(diff.differentVersionRight);
            Same = ImageProfile.ComponentSpecListToSoftwarePackages(diff.same);
        }
    }
}
