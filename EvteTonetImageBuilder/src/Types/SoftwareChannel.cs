using System;
using ImagefactoryApi = EvteTo.net.ImageBuilder.Rbd;

namespace EvteTo.net.ImageBuilder.Types
{
    [Serializable]
    public class SoftwareChannel
    {
        /// <summary>
        /// Id of the channel that holds the profiles made by users (NewProfile, CloneProfile).
        /// </summary>
        public const string userChannel = "user";

        public string ChannelId { get; private set; }
        public string Name { get; private set; }

        public SoftwareChannel(ImagefactoryApi.DepotManagerChannelSpec spec)
        {
            ChannelId = spec.channelId;
            Name = spec.channelName;
        }
    }
}
