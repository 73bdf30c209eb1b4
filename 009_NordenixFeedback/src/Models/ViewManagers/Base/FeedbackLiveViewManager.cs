/*
 * Relays the recording service's live events to view code. It caches two values from that service:
 * the protocol ranges and the feedback sampling rate. Both are read once at construction and
 * refreshed from state changes. The rate is refreshed on entering FeedbackRecording, and the
 * ranges on entering ReadyForFeedback when the state payload is a ProtocolRanges. Filter,
 * session-type and session-mode queries are forwarded to the data-processing and app services.
 */
using Nordenix.Arction.Control.Models.Enums;
using Nordenix.CoreUtils.Neurofeedback;
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using Nordenix.Common.Scenarios;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.Models.Enums;
using Nordenix.Common.WPF.Models.ViewManagers.Base;
using Nordenix.Feedback.Interfaces;
using Nordenix.Feedback.Models.Enums;
using Prism.Ioc;
using System;
using System.Collections.Generic;

namespace Nordenix.Feedback.Models.ViewManagers.Base
{
    /// <summary>
    /// The ViewManager for all live Feedback related content, providing an interface between View and Model or ViewModel and Model.
    /// </summary>
    public class FeedbackLiveViewManager : LiveViewManager
    {
        #region properties and fields

        public event EventHandler<NFBUpdateArgs> NewFeedbackDataArrivedEvent;

        public event EventHandler<NewStateArgs> NewStateArrivedEvent;
        public event EventHandler<double> FeedbackSamplingRateChangedEvent;
        public event EventHandler NFBProtocolLoadedEvent;
        /// <summary>
        /// Protected so that subclasses can call the recording service directly.
        /// </summary>
        protected readonly IFeedbackRecordingService FeedbackRecordingService;
        private IFeedbackDataProcessingService _feedbackDataProcessingService;
        private IFeedbackDocumentService _feedbackDocumentService;
        private IFeedbackAppService _feedbackAppService;

        public ProtocolRanges ProtocolRanges { get; private set; }
        public double FeedbackSamplingRate { get; private set; }

        #endregion properties and fields
        public FeedbackLiveViewManager(Common.WPF.Models.DocumentManagers.NFServices services) : base(services)
        {
            FeedbackRecordingService = ContainerLocator.Container.Resolve<IFeedbackRecordingService>();
            _feedbackDataProcessingService = ContainerLocator.Container.Resolve<IFeedbackDataProcessingService>();
            _feedbackDocumentService = ContainerLocator.Current.Resolve<IFeedbackDocumentService>();
            _feedbackAppService = ContainerLocator.Current.Resolve<IFeedbackAppService>();

            // Subscriptions are made before the initial reads, so a change that arrives after
            // subscribing still updates the cached values.
            FeedbackRecordingService.NewFeedbackDataArrivedEvent += _raiseNewFeedbackDataArrivedEvent;
            FeedbackRecordingService.NewStateArrivedEvent += _raiseNewStateArrivedEvent;
            FeedbackRecordingService.NFBProtocolLoadedEvent += _raiseNFBProtocolLoaded;
            // Starting values. Later values come from _raiseNewStateArrivedEvent.
            ProtocolRanges = FeedbackRecordingService.GetProtocolRanges();
            FeedbackSamplingRate = FeedbackRecordingService.GetFeedbackSamplingRate();
        }

        public SessionMode GetSessionMode()
        {
            return _feedbackAppService.GetSessionMode();
        }

        public NFBState GetCurrentNFBState()
        {
            return FeedbackRecordingService.GetCurrentNFBState();
        }

        protected override List<string> GetChannels()
        {
            return FeedbackRecordingService.GetChannels();
        }

        private void _raiseNewStateArrivedEvent(object sender, NewStateArgs e)
        {
            // When recording starts, the rate is read again and announced with a null sender, so
            // subscribers must use the double argument and not the sender.
            if (e.NewState == NFBState.FeedbackRecording)
            {
                FeedbackSamplingRate = FeedbackRecordingService.GetFeedbackSamplingRate();
                FeedbackSamplingRateChangedEvent?.Invoke(null, FeedbackSamplingRate);
            }

            // The ranges are replaced only if Data is a ProtocolRanges. Any other payload leaves
            // the previous ranges in place.
            if (e.NewState == NFBState.ReadyForFeedback)            
                if (e.Data is ProtocolRanges ranges) ProtocolRanges = ranges;            
             
            // Raised after both caches are updated, so handlers see the new rate and ranges. The
            // service's original sender is passed on.
            NewStateArrivedEvent?.Invoke(sender, e);
        }

        private void _raiseNFBProtocolLoaded(object sender, EventArgs e)
        {
            // Passes the protocol-loaded notification on with the original sender and args.
            NFBProtocolLoadedEvent?.Invoke(sender, e);
        }

        private void _raiseNewFeedbackDataArrivedEvent(object sender, NFBUpdateArgs e)
        {

            // Passes each live data update on unchanged, with the service's sender.
            NewFeedbackDataArrivedEvent?.Invoke(sender, e);
        }

        public void SetFeedbackEEGFilterType(FeedbackEEGFilterType feedbackEEGDataViewType)
        {
            _feedbackDataProcessingService.SetFeedbackEEGFilterType(feedbackEEGDataViewType);
        }

        public FeedbackEEGFilterType GetFeedbackEEGFilterType()
        {
            return _feedbackDataProcessingService.GetFeedbackEEGFilterType();
        }

        public void SetFeedbackEEGSessionType(FeedbackEEGSessionType feedbackEEGDataViewType)
        {
            _feedbackDataProcessingService.SetFeedbackEEGSessionType(feedbackEEGDataViewType);
        }

        public FeedbackEEGSessionType GetFeedbackEEGSessionType()
        {
            return _feedbackDataProcessingService.GetFeedbackEEGSessionType();
        }

        /// <summary>
        /// After the base cleanup, detaches the data and state handlers from the recording service.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            FeedbackRecordingService.NewFeedbackDataArrivedEvent -= _raiseNewFeedbackDataArrivedEvent;
            FeedbackRecordingService.NewStateArrivedEvent -= _raiseNewStateArrivedEvent;
        }

        /// <summary>
        /// Here the protocol comes from the recording service, whereas the file manager reads it
        /// from the document service.
        /// </summary>
        public NFBProtocol GetNFBProtocol()
        {
            return FeedbackRecordingService.GetNFBProtocol();
        }
    }
}
