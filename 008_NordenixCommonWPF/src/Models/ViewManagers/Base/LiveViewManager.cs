/*
 * Relays live-recording activity from the recording service to views. The constructor subscribes
 * private handlers to four service events, each re-raising the matching public event with the
 * original sender and arguments, and Dispose removes them. Marker requests go to the service, and
 * the predefined-marker helpers do nothing outside recording mode.
 */
using Nordenix.Common.WPF.Models.DocumentManagers;
using Nordenix.CoreUtils.LiveRecording;
using MelroTor.Scenarios.Models;
using System;
using Nordenix.Common.CascadeProcessing;

namespace Nordenix.Common.WPF.Models.ViewManagers.Base
{
    public class LiveViewManager : NFViewManagerBase
    {
        #region view manager commands
        /// <summary>
        /// Each public event can fire only while its service subscription is in place, that is
        /// between construction and Dispose.
        /// </summary>
        public event EventHandler<RecordingStartedArgs> RecordingStartedEvent;
        public event EventHandler<SignalUpdateArgs> SignalUpdateEvent;
        public event EventHandler<RecordingTimeArgs> TimeUpdateEvent;
        public event EventHandler<PlayStopStateEventModel> PlayStopStateChangedEvent;
        #endregion

        #region public properties and methods

        public override bool? isLiveManager => true;

        #endregion


        #region Constructor
        /// <summary>
        /// The service's events hold references to these handlers, so the service keeps this
        /// manager reachable until Dispose unsubscribes them.
        /// </summary>
        public LiveViewManager(NFServices services) : base(services)
        {
            Services.RecordingService.RecordingStartedEvent +=
                RecordingServiceOnRecordingStartedEvent;
            Services.RecordingService.SignalUpdateEvent +=
                RecordingServiceOnSignalUpdateEvent;
            Services.RecordingService.TimeUpdateEvent +=
                RecordingServiceOnTimeUpdateEvent;
            Services.RecordingService.PlayStopStateChangedEvent +=
                PlayStopStateChangedEventHandler;
        }

        private void PlayStopStateChangedEventHandler(object sender, PlayStopStateEventModel e)
        {
            PlayStopStateChangedEvent?.Invoke(sender, e);
        }

        private void RecordingServiceOnRecordingStartedEvent(object sender, RecordingStartedArgs e)
        {
            RecordingStartedEvent?.Invoke(sender, e);
            
        }

        private void RecordingServiceOnSignalUpdateEvent(object sender, SignalUpdateArgs e)
        {
            SignalUpdateEvent?.Invoke(sender, e);
            
        }

        private void RecordingServiceOnTimeUpdateEvent(object sender, RecordingTimeArgs e)
        {
            TimeUpdateEvent?.Invoke(sender, e);
            
        }

        #endregion


        public RecordingStartedArgs CurrentRecording => Services.RecordingService.CurrentRecording;
        public bool HasHeartData => Services.RecordingService.HasHeartData;
        public double AllocationTime => Services.RecordingService.AllocationTime;
        public void JumpToSpecificTimeInPlayback(double value)
        {
            Services.RecordingService.JumpToSpecificTimeInPlayback(value);
        }
        /// <summary>
        /// Sends straight to the service with no recording-mode check, unlike the two helpers
        /// below.
        /// </summary>
        public void SendPredefinedMarker(PredefinedMarkerRequest request)
        {
            Services.RecordingService.SendPredefinedMarker(request);
        }

        /// <summary>
        /// Returns without doing anything when not in recording mode; otherwise it sends a request
        /// that carries only the marker's name, with SecondsAgo left unset.
        /// </summary>
        public void AddPredefinedMarker(PredefinedLiveMarkerDefinition definition)
        {
            if (!IsRecordingMode)
            {
                return;
            }

            SendPredefinedMarker(new PredefinedMarkerRequest
            {
                MarkerName = definition.Name
            });
        }

        /// <summary>
        /// Uses the same recording-mode guard as AddPredefinedMarker, but also carries secondsAgo
        /// in the request unchanged.
        /// </summary>
        public void AddPredefinedMarkerAtPosition(PredefinedLiveMarkerDefinition definition, double secondsAgo)
        {
            if (!IsRecordingMode)
            {
                return;
            }

            SendPredefinedMarker(new PredefinedMarkerRequest
            {
                MarkerName = definition.Name,
                SecondsAgo = secondsAgo
            });
        }

        public void CancelLastPredefinedMarker()
        {
            Services.RecordingService.CancelLastPredefinedMarker();
        }


        /// <summary>
        /// The base is disposed first, then the four handlers are detached so the service no longer
        /// raises events into this manager.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            Services.RecordingService.RecordingStartedEvent -= RecordingServiceOnRecordingStartedEvent;
            Services.RecordingService.SignalUpdateEvent -= RecordingServiceOnSignalUpdateEvent;
            Services.RecordingService.TimeUpdateEvent -= RecordingServiceOnTimeUpdateEvent;
            Services.RecordingService.PlayStopStateChangedEvent -= PlayStopStateChangedEventHandler;
        }
       

    }
}
