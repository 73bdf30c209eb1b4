/*
 * A shared view manager that relays the recording service's events, tracks the feedback sampling
 * rate and drives session operations. Session mode goes to the app service. Opening a session file
 * first announces LoadingSession on the event aggregator, then awaits the document service, and
 * reports success by whether a session ended up loaded. Changes of EEG session type are published
 * as inter-component events rather than applied directly. Reads of filter and session type come
 * from the data-processing service.
 */
using Zalbezo.Common.DataTypes.Results;
using Nordenix.Arction.Control.Models.Enums;
using Nordenix.CoreUtils.Neurofeedback;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.Models.Enums;
using Nordenix.Common.WPF.Models.ViewManagers.Base;
using Nordenix.Feedback.Helpers;
using Nordenix.Feedback.Interfaces;
using Nordenix.Feedback.Models.Enums;
using Prism.Events;
using Prism.Ioc;
using System;
using System.Threading.Tasks;

namespace Nordenix.Feedback.Models.ViewManagers.Base
{
    public class FeedbackViewManagerBase : NFViewManagerBase
    {
        public event EventHandler<NFBUpdateArgs> NewFeedbackDataArrivedEvent;
        public event EventHandler<NewStateArgs> NewStateArrivedEvent;
        public event EventHandler<double> FeedbackSamplingRateChangedEvent;
        public event EventHandler NFBProtocolLoadedEvent;

        /// <summary>
        /// Set at construction and refreshed only when the state becomes FeedbackRecording.
        /// </summary>
        public double FeedbackSamplingRate { get; private set; }

        protected IFeedbackRecordingService FeedbackRecordingService;
        private IFeedbackAppService _feedbackAppService;
        protected IFeedbackDocumentService FeedbackDocumentService;
        protected IFeedbackDataProcessingService FeedbackDataProcessingService;
        private IEventAggregator _eventAggregator;

        public FeedbackViewManagerBase(Common.WPF.Models.DocumentManagers.NFServices services) : base(services)
        {
            FeedbackRecordingService = ContainerLocator.Current.Resolve<IFeedbackRecordingService>();
            FeedbackDocumentService = ContainerLocator.Current.Resolve<IFeedbackDocumentService>();
            FeedbackDataProcessingService = ContainerLocator.Current.Resolve<IFeedbackDataProcessingService>();
            _feedbackAppService = ContainerLocator.Current.Resolve<IFeedbackAppService>();
            _eventAggregator = ContainerLocator.Current.Resolve<IEventAggregator>();

            FeedbackRecordingService.NewFeedbackDataArrivedEvent += _raiseNewFeedbackDataArrivedEvent;
            FeedbackRecordingService.NewStateArrivedEvent += _raiseNewStateArrivedEvent;
            FeedbackRecordingService.NFBProtocolLoadedEvent += _raiseNFBProtocolLoaded;
            FeedbackSamplingRate = FeedbackRecordingService.GetFeedbackSamplingRate();
        }

        /// <summary>
        /// Switching to OpenSession also asks for the Session view type. That request goes through
        /// the aggregator, so it takes effect only where a subscriber handles it.
        /// </summary>
        public void SetSessionMode(SessionMode sessionMode)
        {
            _feedbackAppService.SetSessionMode(sessionMode);
            if (sessionMode == SessionMode.OpenSession)
                SetFeedbackEEGSessionType(FeedbackEEGSessionType.Session);
        }

        public SessionMode GetSessionMode()
        {
            return _feedbackAppService.GetSessionMode();
        }

        /// <summary>
        /// LoadingSession is published before the load starts, so listeners can react while the
        /// await is pending. Any exception from the load is stored on the result and then rethrown,
        /// so callers get the exception and not a failed Result.
        /// </summary>
        public async Task<Result> FeedbackOpenDocumentFromFile(string filePath)
        {
            Result result = new();

            _eventAggregator.PublishFeedbackInterComponentEvent(FeedbackInterComponentEventType.LoadingSession);

            try
            {
                await FeedbackDocumentService.FeedbackOpenDocumentFromFile(filePath);
                if (result.Exception != null)
                    throw result.Exception;
            }
            catch (Exception ex)
            {
                result.Exception = ex;
                // A bare throw keeps the original stack trace.
                throw;
            }

            // If the load completes but the document service still holds no session, the method
            // returns normally with IsSuccessful set to false.
            result.IsSuccessful = FeedbackDocumentService.LoadedNFBSession != null;

            return result;
        }

        public NFBState GetCurrentNFBState()
        {
            return FeedbackRecordingService.GetCurrentNFBState();
        }

        private void _raiseNewStateArrivedEvent(object sender, NewStateArgs e)
        {
            if (e.NewState == NFBState.FeedbackRecording)
            {
                // The rate is read again only on entering FeedbackRecording and announced with a
                // null sender. Other states pass through with no rate change.
                FeedbackSamplingRate = FeedbackRecordingService.GetFeedbackSamplingRate();
                FeedbackSamplingRateChangedEvent?.Invoke(null, FeedbackSamplingRate);
            }

            // Raised after the rate update, so handlers see the refreshed FeedbackSamplingRate.
            NewStateArrivedEvent?.Invoke(sender, e);
        }

        private void _raiseNFBProtocolLoaded(object sender, EventArgs e)
        {
            NFBProtocolLoadedEvent?.Invoke(sender, e);
        }

        private void _raiseNewFeedbackDataArrivedEvent(object sender, NFBUpdateArgs e)
        {

            NewFeedbackDataArrivedEvent?.Invoke(sender, e);
        }

        public void SetFeedbackEEGFilterType(FeedbackEEGFilterType feedbackEEGDataViewType)
        {
            FeedbackDataProcessingService.SetFeedbackEEGFilterType(feedbackEEGDataViewType);
        }

        public FeedbackEEGFilterType GetFeedbackEEGFilterType()
        {
            return FeedbackDataProcessingService.GetFeedbackEEGFilterType();
        }

        public void SetFeedbackEEGSessionType(FeedbackEEGSessionType feedbackEEGDataViewType)
        {
            // The new type travels as the event's Data. GetFeedbackEEGSessionType reads the
            // data-processing service, which this method does not call, so that getter changes
            // only once a subscriber applies the type.
            _eventAggregator.PublishFeedbackInterComponentEvent(FeedbackInterComponentEventType.ChangeFeedbackEEGSessionTypeSelectionTo, feedbackEEGDataViewType);
        }

        public FeedbackEEGSessionType GetFeedbackEEGSessionType()
        {
            return FeedbackDataProcessingService.GetFeedbackEEGSessionType();
        }

        public void DisposeNFBController()
        {
            // Forwarded to the recording service, separately from Dispose.
            FeedbackRecordingService.DisposeNFBController();
        }

        public override void Dispose()
        {
            base.Dispose();
            // After the base cleanup, detaches the data and state handlers from the recording
            // service.
            FeedbackRecordingService.NewFeedbackDataArrivedEvent -= _raiseNewFeedbackDataArrivedEvent;
            FeedbackRecordingService.NewStateArrivedEvent -= _raiseNewStateArrivedEvent;
        }
    }
}
