/*
 * Helpers for stacked multi-channel plots: SetChannels builds one ChannelInfo per channel, all
 * sharing a scale, and CalculatePlotValue uses those fields to place a raw sample on that
 * channel's row of a shared Y axis.
 */
using Nordenix.Arction.Control.Models;
using System.Collections.Generic;
using System.Windows.Media;

namespace Nordenix.Arction.Control.Helpers
{
    public static class SeriesChartHelper
    {
        public static double CalculatePlotValue(double originalValue, ChannelInfo channelInfo, int maxChannelIndex)
        {
            // Scales the value by the channel's center and division, then offsets it so lower
            // channel indices sit higher; e.g. value 150, center 100, division 50, maxChannelIndex
            // 4, ChannelIndex 1 gives 1 + 4 - 1 - 1 = 3.
            return (originalValue - channelInfo.Center) / channelInfo.Division + maxChannelIndex - 1 - channelInfo.ChannelIndex;
        }

        /// <summary>
        /// Each dictionary key pair supplies the channel index (Key) and name (Value), the
        /// dictionary value supplies the color, and every channel gets the same division and
        /// center; list order follows the dictionary's enumeration order.
        /// </summary>
        public static List<ChannelInfo> SetChannels(Dictionary<KeyValuePair<int, string>, Color> channelInfos, double division, int center)
        {
            List<ChannelInfo> channels = new();
            foreach (var info in channelInfos)
            {
                var keyValue = info.Key;
                var channelIndex = keyValue.Key;
                var channelName = keyValue.Value;
                channels.Add(new()
                {
                    Name = channelName,
                    ChannelIndex = channelIndex,
                    Color = info.Value,
                    Division = division,
                    Center = center,
                });
            }
            return channels;
        }
    }
}
