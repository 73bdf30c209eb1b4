/*
 * Relays six kinds of live analysis updates from the recording service to view-side subscribers.
 * The constructor casts the shared recording service to the EEG-specific interface and attaches
 * one private forwarding handler per event. Each handler re-raises the matching public event with
 * the original sender and arguments unchanged. Dispose calls the base Dispose and then detaches
 * the same six handlers, so a disposed manager no longer receives updates through them.
 */
using System;
using Nordenix.Common.WPF.Models.DocumentManagers;
using Nordenix.Common.WPF.Models.ViewManagers.Base;
using MelroTor.Scenarios.Recording;
using MelroTor.WPF.Interfaces;

namespace MelroTor.WPF.Models.ViewManagers
{
    public class EEGLiveViewManager : LiveViewManager
    {
        /// <summary>
        /// Set once in the constructor by a direct cast, which throws InvalidCastException if the
        /// recording service in the services object does not implement the EEG interface.
        /// </summary>
        private readonly IEEGRecordingService _recordingService;

        public EEGLiveViewManager(NFServices services) : base(services)
        {
            _recordingService = (IEEGRecordingService)services.RecordingService;

            // Each subscription here has a matching unsubscribe in Dispose. A new event needs both
            // lines, otherwise the service keeps calling, and keeping alive, a disposed manager.
            _recordingService.SpectrumUpdateEvent += _onSpectrumUpdate;
            _recordingService.PowerMapUpdateEvent += _onPowerMapUpdate;
            _recordingService.BrainUpdateEvent += _onBrainUpdate;
            _recordingService.AreaActivityUpdateEvent += _onAreaActivityUpdate;
            _recordingService.HeartRateUpdateEvent += _onHeartRateUpdate;
            _recordingService.HeartSpectrumUpdateEvent += _onHeartSpectrumUpdate;
        }

        /// <summary>
        /// These public events stay null until a view subscribes, and the null-conditional Invoke
        /// in each handler covers that case.
        /// </summary>
        public event EventHandler<SpectrumUpdateArgs> SpectrumUpdateEvent;
        public event EventHandler<PowerMapUpdateArgs> PowerMapUpdateEvent;
        public event EventHandler<BrainUpdateArgs> BrainUpdateEvent;
        public event EventHandler<AreaActivityUpdateArgs> AreaActivityUpdateEvent;
        public event EventHandler<HeartRateUpdateArgs> HeartRateUpdateEvent;
        public event EventHandler<HeartSpectrumUpdateArgs> HeartSpectrumUpdateEvent;
        
        /// <summary>
        /// Reads through to the service on every access, so a view that subscribes after a spectrum
        /// has arrived can still fetch the latest one without waiting for the next event.
        /// </summary>
        public SpectrumUpdateArgs LastSpectrum => _recordingService.LastSpectrum;

        /// <summary>
        /// Passes the service's sender on rather than this, so subscribers see the recording
        /// service as the origin of the update.
        /// </summary>
        private void _onSpectrumUpdate(object? sender, SpectrumUpdateArgs e)
        {
            SpectrumUpdateEvent?.Invoke(sender, e);
        }

        private void _onPowerMapUpdate(object? sender, PowerMapUpdateArgs e)
        {
            PowerMapUpdateEvent?.Invoke(sender, e);
        }

        private void _onBrainUpdate(object? sender, BrainUpdateArgs e)
        {
            BrainUpdateEvent?.Invoke(sender, e);
        }

        private void _onAreaActivityUpdate(object? sender, AreaActivityUpdateArgs e)
        {
            AreaActivityUpdateEvent?.Invoke(sender, e);
        }

        private void _onHeartRateUpdate(object? sender, HeartRateUpdateArgs e)
        {
            HeartRateUpdateEvent?.Invoke(sender, e);
        }

        private void _onHeartSpectrumUpdate(object? sender, HeartSpectrumUpdateArgs e)
        {
            HeartSpectrumUpdateEvent?.Invoke(sender, e);
        }

        /// <summary>
        /// Base cleanup runs first, then the six handlers are removed in the same order they were
        /// added.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            _recordingService.SpectrumUpdateEvent -= _onSpectrumUpdate;
            _recordingService.PowerMapUpdateEvent -= _onPowerMapUpdate;
            _recordingService.BrainUpdateEvent -= _onBrainUpdate;
            _recordingService.AreaActivityUpdateEvent -= _onAreaActivityUpdate;
            _recordingService.HeartRateUpdateEvent -= _onHeartRateUpdate;
            _recordingService.HeartSpectrumUpdateEvent -= _onHeartSpectrumUpdate;
        }
    }
}
