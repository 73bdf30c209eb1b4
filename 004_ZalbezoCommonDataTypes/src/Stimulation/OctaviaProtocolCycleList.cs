/*
 * Holds the Octavia settings of a stimulation cycle as a list of cycles, each split into
 * per-channel entries keyed by a channel name.
 */
using System.Collections.Generic;

namespace Zalbezo.Common.DataTypes.Stimulation
{
    public class OctaviaProtocolCycleList : List<OctaviaProtocolCycle>
    {
        public OctaviaProtocolCycleList() : base()
        {
        }
    }
    public class OctaviaProtocolCycle
    {
        /// <summary>
        /// Not initialised here, so it is null until assigned.
        /// </summary>
        public List<OctaviaProtocolChannelCycle> OctaviaProtocolChannelCycles { get; set; }
    }
    public class OctaviaProtocolChannelCycle
    {
        public string Channel { get; set; }
        public bool MagStimEnable { get; set; }
        public int MagStimWaveformType { get; set; }
        public double MagStimFreqHz { get; set; }
        public int MagStimTimemsec { get; set; }
        public int MagStimAmplitudeVolts { get; set; }
    }
}
