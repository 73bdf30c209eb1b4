/*
 * Holds the Genesis settings of a stimulation cycle as a list of entries, each with enable flags,
 * waveform and filter identifiers, frequency, time, amplitude, pulsed-mode and noise settings.
 */
using System.Collections.Generic;

namespace Zalbezo.Common.DataTypes.Stimulation
{
    /// <summary>
    /// A plain List with no added members; each ProtocolCycle holds one.
    /// </summary>
    public class GenesisProtocolCycleList : List<GenesisProtocolCycle>
    {
        public GenesisProtocolCycleList() : base()
        {
        }
    }
    /// <summary>
    /// Units appear only in the property names, and nothing here checks ranges.
    /// </summary>
    public class GenesisProtocolCycle
    {
        public bool CurrentStimEnable { get; set; }
        public int CurrentStimWaveformType { get; set; }
        public double CurrentStimFreqHz { get; set; }
        public int CurrentStimTimemsec { get; set; }
        public double CurrentStimAmplitudemAmps { get; set; }
        public int CurrentStimPulsedModePeriodinmsec { get; set; }
        public int CurrentStimPulsedModeNumCycles { get; set; }
        public int CurrentStimDCLevelmAmps { get; set; }
        public bool CurrentStimGenesisEnableNoise { get; set; }
        public int CurrentStimGenesisFilterType { get; set; }
        public int CurrentStimGenesisLowPassID { get; set; }
        public int CurrentStimGenesisHighPassID { get; set; }
        public int CurrentStimGenesisFreqDivider { get; set; }
    }
}
