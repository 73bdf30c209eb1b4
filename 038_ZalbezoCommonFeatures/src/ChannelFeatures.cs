/*
 * Holds one channel's feature vectors as a list, one float array per epoch.
 */
using System.Collections.Generic;

namespace Zalbezo.Common.Features
{
    public class ChannelFeatures : List<float[]>
    {
        public ChannelFeatures(int nepochs) : base(nepochs)
        {
        }

        public ChannelFeatures()
        {
        }
    }
}
