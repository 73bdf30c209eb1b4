/*
 * Declares the contract for live recording and playback. Listeners subscribe to error, play/stop,
 * start, signal-update and time events. Callers drive the session through play, pause or resume,
 * an asynchronous stop, seeking and predefined markers. The contract also exposes the current
 * recording, the channel names and the filtering and montage options in use.
 */
using Zalbezo.Common.DataTypes;
using Nordenix.CoreUtils.DataProcessing;
using Nordenix.CoreUtils.LiveRecording;
using Nordenix.Common.CascadeProcessing;
using MelroTor.Scenarios.Models;
using System;
using System.Threading.Tasks;

namespace MelroTor.Presenter.Interfaces
{

    public interface IRecordingService
    {
        event EventHandler RecordingErrorEvent;
        event EventHandler<PlayStopStateEventModel> PlayStopStateChangedEvent;
        event EventHandler<RecordingStartedArgs> RecordingStartedEvent;
        event EventHandler<SignalUpdateArgs> SignalUpdateEvent;
        event EventHandler<RecordingTimeArgs> TimeUpdateEvent;
        RecordingStartedArgs CurrentRecording { get; }
        double AllocationTime { get; set; }
        string RecordedVideoPath { get; }
        void JumpToSpecificTimeInPlayback(double value);
        void SendPredefinedMarker(PredefinedMarkerRequest request);
        void CancelLastPredefinedMarker();
        bool IsPlaying { get; }
        PlayStopState PlayPauseOrResume();
        /// <summary>
        /// Stopping runs asynchronously and yields the resulting PlayStopState, while IsStopping
        /// reports stopping as a separate flag.
        /// </summary>
        Task<PlayStopState> StopAsync();
        PlayStopState GetPlayStopState();
        bool HasHeartData { get; }
        string[] GetChannelNames();
        string[] GetChannelNames(bool includeHR);
        bool IsStopping { get; }
        void ReloadProperties();
        BasicFilteringOptions FilteringOptions { get; }
        MontageOptions MontageOptions { get; }
        bool CanSaveVideo();
    }
}
