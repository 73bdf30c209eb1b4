/*
 * Finds the position of each required channel name within a list of channel names.
 */
using Zalbezo.Common.DataTypes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zalbezo.CoreUtils.Helpers
{
    public static class ChannelHelper
    {
        public static int[] GetChannelMask(List<string> channelNames, List<string> requiredChannelNames)
        {
            if (channelNames == null || requiredChannelNames == null)
            {
                throw new ArgumentException("Channel name lists cannot be null");
            }

            // Indexes come out in the order of requiredChannelNames, names that are not found are
            // dropped, and matching is exact and case-sensitive: [Fp1, Cz, O1] with required [O1,
            // X, Fp1] gives [2, 0].
            var mask = requiredChannelNames.Select(protocolChannel => channelNames.IndexOf(protocolChannel))
                                           .Where(index => index >= 0)
                                           .ToArray();

            return mask;
        }
    }
}
