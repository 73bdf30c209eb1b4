/*
 * Gives file-view code access to a stored session through four feedback services resolved from the
 * Prism container. Most calls are forwarded one to one. The manager also re-raises the recording
 * service's state changes and the document service's session loads, with itself as sender.
 * LoadedNFBSession starts from whatever the document service holds when the manager is built, and
 * each later session-loaded notification replaces it.
 */
using Nordenix.Arction.Control.Models.Enums;
using Nordenix.CoreUtils.Neurofeedback;
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using MelroTor.Presenter.Interfaces;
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
    public class FeedbackFileViewManager : FileViewManager
    {
        private IFeedbackRecordingService _feedbackRecordingService;
        private IFeedbackDataProcessingService _feedbackDataProcessingService;
        private IFeedbackDocumentService _feedbackDocumentService;
        private IFeedbackAppService _feedbackAppService;

        public event EventHandler<NFBUpdateArgs> NewFeedbackDataArrivedEvent;
        public event EventHandler<NewStateArgs> NewStateArrivedEvent;
        public event EventHandler NFBSessionLoadedEvent;
        public event EventHandler<double> FeedbackSamplingRateChangedEvent;
        public LoadedNFBSession LoadedNFBSession { get; private set; }
        public ProtocolRanges ProtocolRanges { get; private set; }

        /// <summary>
        /// Read from the document service on every access rather than cached, so it always reflects
        /// the current document.
        /// </summary>
        public double FeedbackSamplingRate => _feedbackDocumentService.FeedbackSamplingRate;

        public FeedbackFileViewManager(Common.WPF.Models.DocumentManagers.NFServices services) : base(services)
        {
            // Services are fetched from ContainerLocator, so the container must be initialised
            // before this constructor runs.
            _feedbackRecordingService = ContainerLocator.Current.Resolve<IFeedbackRecordingService>();
            _feedbackDataProcessingService = ContainerLocator.Current.Resolve<IFeedbackDataProcessingService>();
            _feedbackDocumentService = ContainerLocator.Current.Resolve<IFeedbackDocumentService>();
            _feedbackAppService = ContainerLocator.Current.Resolve<IFeedbackAppService>();

            _feedbackRecordingService.NewStateArrivedEvent += _feedbackRecordingService_NewStateArrivedEvent;
            _feedbackDocumentService.NFBSessionLoadedEvent += _nfbSessionLoadedEvent;

            // Later loads replace this starting value through _nfbSessionLoadedEvent.
            LoadedNFBSession = _feedbackDocumentService.LoadedNFBSession;
        }


        public SessionMode GetSessionMode()
        {
            return _feedbackAppService.GetSessionMode();
        }

        /// <summary>
        /// Supplies the base class's channel list from the recording service instead of the base's
        /// own source.
        /// </summary>
        protected override List<string> GetChannels()
        {
            return _feedbackRecordingService.GetChannels();
        }

        public List<double[]> GetBaselineCleanData()
        {
            return _feedbackRecordingService.GetBaselineCleanData();
        }

        public List<double[]> GetBaselineFilteredData()
        {
            return _feedbackRecordingService.GetBaselineFilteredData();
        }

        public NFBState GetCurrentNFBState()
        {
            return _feedbackRecordingService.GetCurrentNFBState();
        }

        /// <summary>
        /// The session is stored before the event is raised, so subscribers that read
        /// LoadedNFBSession in their handler already see the new one. The event itself carries no
        /// payload.
        /// </summary>
        private void _nfbSessionLoadedEvent(object sender, LoadedNFBSession e)
        {
            LoadedNFBSession = e;
            NFBSessionLoadedEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Forwards the state args unchanged but puts this manager in place of the original sender.
        /// </summary>
        private void _feedbackRecordingService_NewStateArrivedEvent(object sender, NewStateArgs e)
        {
            NewStateArrivedEvent?.Invoke(this, e);
        }

        /// <summary>
        /// Filter and session type go straight to the data-processing service here.
        /// FeedbackViewManagerBase instead routes session-type changes through the event
        /// aggregator.
        /// </summary>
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

        public override void Dispose()
        {
            base.Dispose();
        }

        /// <summary>
        /// The protocol comes from the document service, which is the stored session, not from the
        /// recording service.
        /// </summary>
        public NFBProtocol GetNFBProtocol()
        {
            return _feedbackDocumentService.GetNFBProtocol();
        }

        public List<ProtocolStatistics> GetFeedbackData()
        {
            return _feedbackDocumentService.GetFeedbackData();
        }
    }
}
