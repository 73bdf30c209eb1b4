using System;
using Nordenix.Common.Scenarios.DataProcessing;
using MelroTor.Presenter.Interfaces;
using MelroTor.Scenarios.DataProcessing;
using MelroTor.Scenarios.Recording;

namespace MelroTor.WPF.Interfaces
{
    public interface IEEGRecordingService : IRecordingService
    {
        /// <summary>
        /// Each event carries one kind of live result, so subscribers attach only to the results
        /// they need.
        /// </summary>
        event EventHandler<SpectrumUpdateArgs> SpectrumUpdateEvent;
        event EventHandler<PowerMapUpdateArgs> PowerMapUpdateEvent;
        event EventHandler<BrainUpdateArgs> BrainUpdateEvent;
        event EventHandler<AreaActivityUpdateArgs> AreaActivityUpdateEvent;
        event EventHandler<HeartRateUpdateArgs> HeartRateUpdateEvent;
        event EventHandler<HeartSpectrumUpdateArgs> HeartSpectrumUpdateEvent;

        /// <summary>
        /// The last spectrum update
        /// </summary>
        SpectrumUpdateArgs LastSpectrum { get; }

        /// <summary>
        /// Sub Loreta Options that are part of live processing
        /// </summary>
        SubLoretaOptions SubLoretaOptions { get; }
        /// <summary>
        /// Powermap options that are part of live processing
        /// </summary>
        PowerMapOptions PowerMapOptions { get; }
    }
}
