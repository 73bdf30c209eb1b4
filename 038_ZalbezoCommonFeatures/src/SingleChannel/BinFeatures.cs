/*
 * Groups the feature lists of several channels, one ChannelFeatures per channel, for one bin.
 */
using System.Collections.Generic;

namespace Zalbezo.Common.Features.SingleChannel
{
    public class BinFeatures : List<ChannelFeatures>
    {
        public BinFeatures(int nchannels) : base(nchannels)
        {
        }

        public BinFeatures()
        {
        }
    }
}
