/*
 * Shows a text summary of the loaded NFB session, together with a loading flag. The constructor
 * subscribes to FeedbackInterComponentEvent on the UI thread, and a LoadingSession event sets
 * IsLoading to true. The view manager's NFBSessionLoadedEvent sets IsLoading back to false.
 * Whenever IsLoading becomes false while a session is loaded, SummaryText is refreshed from that
 * session's ToString(). If a session is already loaded when the view model is built, IsLoading
 * starts false, so the summary is filled straight away. Dispose removes the event subscription and
 * then disposes the base class.
 */
using Nordenix.Common.WPF.ViewModels.Base;
using Nordenix.Feedback.Models.Enums;
using Nordenix.Feedback.Models.Events;
using Nordenix.Feedback.Models.ViewManagers;
using Nordenix.Feedback.Models.ViewManagers.Base;
using Nordenix.Feedback.ViewModels.Base;
using Prism.Events;
using System;

namespace Nordenix.Feedback.ViewModels.Dashboard
{
    public class OfflineDashboardViewModel : NordenixCommonDocumentComponent<FeedbackFileViewManager>
    {
        #region Private Variables

        public string _summaryText;
        public bool _isLoading;

        #endregion

        #region Public Properties

        public string SummaryText
        {
            get { return _summaryText; }
            set
            {
                _summaryText = value;
                RaisePropertyChanged(nameof(SummaryText));
            }
        }

        /// <summary>
        /// PropertyChanged is raised on every set, even when the value is unchanged. Setting true
        /// never touches SummaryText, so the old summary stays in place while a new session loads.
        /// </summary>
        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                RaisePropertyChanged(nameof(IsLoading));

                // SummaryText is left as it was when no view manager or no loaded session exists.
                // Setting false with a session loaded refreshes it, so turning loading off is what
                // brings the text up to date.
                if (!value && ViewManager != null && ViewManager.LoadedNFBSession != null)
                {
                    SummaryText = ViewManager.LoadedNFBSession.ToString();
                }
            }
        }

        #endregion

        #region Constructors

        public OfflineDashboardViewModel()
        {
            EventAggregator.GetEvent<FeedbackInterComponentEvent>().Subscribe(_feedbackInterComponentEventSubscription, ThreadOption.UIThread);
            // A null LoadedNFBSession gives true, and the view waits for NFBSessionLoadedEvent. A
            // loaded session gives false, and the setter fills SummaryText at once.
            IsLoading = ViewManager.LoadedNFBSession == null;
        }

        #endregion

        #region Override Methods

        /// <summary>
        /// The base class registers its own handlers first; then the NFBSessionLoadedEvent handler
        /// is removed when shallUnRegister is true and added otherwise.
        /// </summary>
        protected override void RegisterViewManagerEvents(bool shallUnRegister)
        {
            base.RegisterViewManagerEvents(shallUnRegister);

            if (shallUnRegister)
            {
                ViewManager.NFBSessionLoadedEvent -= ViewManager_NFBSessionLoadedEvent;
                return;
            }

            ViewManager.NFBSessionLoadedEvent += ViewManager_NFBSessionLoadedEvent;
        }

        #endregion

        #region Private Methods

        private void ViewManager_NFBSessionLoadedEvent(object? sender, EventArgs e)
        {
            IsLoading = false;
        }

        /// <summary>
        /// Only LoadingSession events are acted on; every other event type is ignored here.
        /// </summary>
        private void _feedbackInterComponentEventSubscription(FeedbackInterComponentEventArgs eventArgs)
        {
            if(eventArgs.EventType == FeedbackInterComponentEventType.LoadingSession)
            {
                IsLoading = true;
            }
        }

        #endregion
        public override void Dispose()
        {
            // The subscription is removed before base.Dispose runs.
            EventAggregator.GetEvent<FeedbackInterComponentEvent>().Unsubscribe(_feedbackInterComponentEventSubscription);
            base.Dispose();
        }
    }
}
