/*
 * Per-channel settings, where each item's position in the list is the channel index that
 * SingleOctaviaAPI.Start uses.
 */
using System.Collections.Generic;

namespace Zalbezo.Common.Devices.Minozo.Octavia
{
    public class OctaviaChannelSettings:List<OctaviaSingleChannelSetting>
    {
    }
}
