/*
 * Wraps a depot spec from the deploy server and keeps only the URL of its depot index.
 */
using System;
using ImagefactoryApi = EvteTo.net.ImageBuilder.Rbd;

namespace EvteTo.net.ImageBuilder.Types
{
    [Serializable]
    public class SoftwareDepot
    {
        public string DepotUrl { get; private set; }

        public SoftwareDepot(ImagefactoryApi.DepotManagerDepotSpec spec)
        {
            DepotUrl = spec.depotIndexUrl;
        }
    }
}
