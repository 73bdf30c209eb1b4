/*
 * Property bag for an ERP task session: name, save flag, IIR filter settings, go and visual
 * probabilities, stimulus duration, task scheme, stimulation enables and montage options. It holds
 * no logic and no defaults.
 */
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;
using Zalbezo.Common.DataTypes.Enums;
using Nordenix.CoreUtils.DataProcessing;
using Nordenix.Common.CascadeProcessing.Settings;

namespace Nordenix.CoreUtils.ERPProcessing
{
    public class ERPTaskSettings
    {
        public string SessionName { get; set; }
        public bool Save { get; set; }
        public FilterPackIIRSettings DigitalFiltering { get; set; }
        public double GoProbability { get; set; }
        public double VisualStimProbability { get; set; }
        public int StimDurationTime { get; set; }
        public ERPTaskScheme ERPTaskScheme { get; set; }
        public StimulationEnable StimulationEnables { get; set; }
        public MontageOptions MontageOptions { get; set; }
    }
}
