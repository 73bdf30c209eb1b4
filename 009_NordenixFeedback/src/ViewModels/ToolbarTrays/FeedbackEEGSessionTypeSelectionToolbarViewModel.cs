/*
 * Lets the user pick the EEG session type for feedback and keeps that choice in sync across
 * components. The constructor resolves the data-processing and app services, reads the stored type
 * and subscribes to inter-component events. A user selection or an incoming
 * ChangeFeedbackEEGSessionTypeSelectionTo event both run the same handler. That handler stores the
 * type in the data-processing service and publishes FeedbackEEGSessionTypeSelectionChanged.
 * IsOpenSessionMode asks the app service each time it is read, so InvalidatePage raises its
 * notification to refresh the binding.
 */
using Nordenix.Common.WPF.Models.Enums;
using Nordenix.Common.WPF.Models.ViewManagers.Base;
using Nordenix.Common.WPF.ViewModels.Base;
using Nordenix.Feedback.Helpers;
using Nordenix.Feedback.Interfaces;
using Nordenix.Feedback.Models.Enums;
using Nordenix.Feedback.Models.Events;
using Nordenix.Feedback.ViewModels.Base;
using Prism.Commands;
using Prism.Ioc;

namespace Nordenix.Feedback.ViewModels.ToolbarTrays
{
    /// <summary>
    /// Toolbar view model for selecting the EEG session type
    /// </summary>
    internal class FeedbackEEGSessionTypeSelectionToolbarViewModel : NordenixFeedbackViewComponent<NFViewManagerBase>
    {

        #region Data Members
        private readonly IFeedbackDataProcessingService _feedbackDataProcessingService;
        private readonly IFeedbackAppService _feedbackAppService;
        #endregion

        /// <summary>
        /// The setter raises no change notification, so code that assigns it raises
        /// SelectedFeedbackEEGSessionType itself.
        /// </summary>
        public FeedbackEEGSessionType SelectedFeedbackEEGSessionType { get; set; }

        public DelegateCommand OnSelectionChangedCommand { get; set; }

        public bool IsOpenSessionMode
        {
            get
            {
                // The value is computed on each read rather than cached, so it reflects the app
                // service's current session mode.
                var sessionMode = _feedbackAppService.GetSessionMode();
                return sessionMode == SessionMode.OpenSession;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public FeedbackEEGSessionTypeSelectionToolbarViewModel()
        {
            //Dependency injection resolution
            _feedbackDataProcessingService = ContainerLocator.Current.Resolve<IFeedbackDataProcessingService>();
            _feedbackAppService = ContainerLocator.Current.Resolve<IFeedbackAppService>();
            //Set data to UI
            SelectedFeedbackEEGSessionType = _feedbackDataProcessingService.GetFeedbackEEGSessionType();

            //Initialize command here
            OnSelectionChangedCommand = new DelegateCommand(_onSelectionChangedCommandHandler);

            //Event subscription
            EventAggregator.GetEvent<FeedbackInterComponentEvent>().Subscribe(FeedbackInterComponentEventSubscription);

            //Refresh component
            InvalidatePage();
        }

        /// <inheritdoc/>
        protected override void FeedbackInterComponentEventSubscription(FeedbackInterComponentEventArgs eventArgs)
        {
            base.FeedbackInterComponentEventSubscription(eventArgs);
            // Only this event type is handled here. Data that is not a FeedbackEEGSessionType is
            // ignored.
            if (eventArgs.EventType == FeedbackInterComponentEventType.ChangeFeedbackEEGSessionTypeSelectionTo)
            {
                if (eventArgs.Data is FeedbackEEGSessionType feedbackEEGSessionType)
                {
                    SelectedFeedbackEEGSessionType = feedbackEEGSessionType;
                    RaisePropertyChanged(nameof(SelectedFeedbackEEGSessionType));
                    // Running the command handler stores the new type and publishes a change
                    // event. That is a different event type, so this handler does not react to it
                    // again.
                    _onSelectionChangedCommandHandler();
                }
            }
        }

        private void _onSelectionChangedCommandHandler()
        {
            //Save data 
            _feedbackDataProcessingService.SetFeedbackEEGSessionType(SelectedFeedbackEEGSessionType);
            //Publish event to change data in Other UI Components Full Screen/Docking
            FeedbackPrismHelper.PublishFeedbackInterComponentEvent(EventAggregator,
                FeedbackInterComponentEventType.FeedbackEEGSessionTypeSelectionChanged, SelectedFeedbackEEGSessionType);
        }

        public override void InvalidatePage()
        {
            // IsOpenSessionMode has no backing field, so raising its notification is what makes
            // the view re-read it.
            RaisePropertyChanged(nameof(IsOpenSessionMode));
            base.InvalidatePage();
        }
    }
}
