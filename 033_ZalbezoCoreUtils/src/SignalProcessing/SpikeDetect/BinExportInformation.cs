/*
 * Adds channel names to spike export settings; they become part of each file name.
 */
using System.Collections.Generic;

namespace Zalbezo.CoreUtils.SignalProcessing.SpikeDetect
{
    public class BinExportInformation : SpikesExportInformation
    {
        public List<string> ChannelNames { get; set; }
    }
}
