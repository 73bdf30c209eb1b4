/*
 * Outcome of a spike export: a success flag and the settings CSV lines collected.
 */
using System.Collections.Generic;

namespace Zalbezo.CoreUtils.SignalProcessing.SpikeDetect
{
    public class BinSpikeExportResult
    {
        public bool Result { get; set; }
        public List<string> SettingLines { get; set; }
    }
}
