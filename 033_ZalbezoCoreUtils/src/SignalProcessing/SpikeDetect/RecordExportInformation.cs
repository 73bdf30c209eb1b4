/*
 * Export parameters for a recording: channel names, highest sampling rate and target file path.
 */
using System.Collections.Generic;


namespace Zalbezo.CoreUtils.SignalProcessing.SpikeDetect
{
    public class RecordExportInformation
    {
        public List<string> ChannelNames { get; set; }
        public int MaximumSamplingRate { get; set; }
        public string FilePath { get; set; }
    }
}
