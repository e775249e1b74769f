// Stand-in for the image-factory engine's message types (WSDL-style data classes with public lower-case fields).
using System;

namespace EvteTo.net.ImageBuilder.Rbd
{
    [Serializable]
    public class ConnectResult
    {
        public string errMsg;
    }

    [Serializable]
    public class DepotManagerDepotSpec
    {
        public string depotIndexUrl;
    }

    [Serializable]
    public class DepotManagerChannelSpec
    {
        public string channelId;
        public string channelName;
        public string depotUrl;
    }

    [Serializable]
    public class ChannelFilterSpec
    {
        public string[] matchDepotUrl;
    }

    [Serializable]
    public class ImageFactoryProfileFilterSpec
    {
        public string[] matchName;
        public string[] matchVendor;
        public string[] matchAcceptanceLevel;
        public string[] matchChannel;
    }

    [Serializable]
    public class VibPackageFilterSpec
    {
        public string[] matchName;
        public string[] matchVendor;
        public string[] matchVersion;
        public string[] matchAcceptanceLevel;
        public string[] matchChannel;
        public bool matchNewest;
        public bool matchNewestSpecified;
        public DateTime matchReleasedAfter;
        public bool matchReleasedAfterSpecified;
        public DateTime matchReleasedBefore;
        public bool matchReleasedBeforeSpecified;
    }

    [Serializable]
    public class ImagefactoryPkgVibPackageSpec
    {
        public string guid;
        public string name;
        public string vendor;
        public string version;
        public string description;
        public string acceptanceLevel;
        public DateTime releaseDate;
        public string[] depends;
        public string[] channel;
        public string depotUrl;
    }

    [Serializable]
    public class ImagefactoryPkgImageProfile
    {
        public string profileId;
        public string name;
        public string vendor;
        public string description;
        public string acceptanceLevel;
        public bool readOnly;
        public DateTime creationTime;
        public DateTime modifiedTime;
        public ImagefactoryPkgVibPackageSpec[] viblist;
        public string[] channel;
        public string depotUrl;

        internal ImagefactoryPkgImageProfile Copy()
        {
            ImagefactoryPkgImageProfile copy = (ImagefactoryPkgImageProfile)MemberwiseClone();
            copy.viblist = viblist == null ? new ImagefactoryPkgVibPackageSpec[0] : (ImagefactoryPkgVibPackageSpec[])viblist.Clone();
            return copy;
        }
    }

    /// <summary>
    /// Result of DiffProfile, by package name: differentVersionLeft[i] and differentVersionRight[i] share a name.
    /// </summary>
    [Serializable]
    public class ImagefactoryPkgImageProfileDiff
    {
        public ImagefactoryPkgVibPackageSpec[] onlyInLeft;
        public ImagefactoryPkgVibPackageSpec[] onlyInRight;
        public ImagefactoryPkgVibPackageSpec[] differentVersionLeft;
        public ImagefactoryPkgVibPackageSpec[] differentVersionRight;
        public ImagefactoryPkgVibPackageSpec[] same;
    }

    [Serializable]
    public class ImageBuilderBundleExportCustomisationSpec
    {
        public bool force;
        public bool forceSpecified;
        public bool noacceptancecheck;
        public bool noacceptancecheckSpecified;
    }

    [Serializable]
    public class ImageBuilderIsoCustomisationSpec
    {
        public bool force;
        public bool forceSpecified;
        public bool noacceptancecheck;
        public bool noacceptancecheckSpecified;
    }
}
