/*
 * Adds to the play and stop controls the task parameters a page exposes: filtering, task scheme,
 * stimulation enables, go and visual probabilities, stimulus duration, licence state and the
 * connected device chain.
 */
using Zalbezo.CoreUtils.SignalProcessing.Filters;
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;
using Zalbezo.Common.DataTypes.Devices.Nordenix;
using Zalbezo.Common.DataTypes.Enums;
using Nordenix.Common;
using Nordenix.Common.CascadeProcessing.Settings;
using SelbeLor;

namespace SelbeLor.Interfaces
{
    public interface IIndicatorPage : IPlayStopContainer
    {
        FilterPackIIRSettings DigitalFiltering { get; }

        ERPTaskScheme ERPTaskScheme { get; }

        StimulationEnable StimulationEnables { get; }

        double GoProbability { get; }
        double VisualStimProbability { get; }

        int StimDurationTime { get; }

        bool IsLicenceActivated { get; }
        NordenixDeviceChainList GetDevices();
    }
}
