/*
 * Base class for feedback document view models that react to FeedbackInterComponentEvent. The
 * constructor subscribes on the UI thread, and Dispose removes the subscription after the base
 * class has disposed. An incoming event reaches OnInterComponentEvent only while the component is
 * available or PassComponentAvailable is set. Derived classes handle events by overriding that
 * hook.
 */
using Nordenix.Common.WPF.ViewModels.Base;
using Nordenix.Feedback.Models.Events;
using Prism.Events;
using Nordenix.Common.WPF.Models.ViewManagers.Base;

namespace Nordenix.Feedback.ViewModels.Base
{
    public abstract class NordenixFeedbackDocumentComponent<TViewManager> : NordenixCommonDocumentComponent<TViewManager>, IDocumentComponent, IDockingComponent, IViewComponent
        where TViewManager : NFViewManagerBase
    {
        #region Constructors

        public NordenixFeedbackDocumentComponent()
        {
            // ThreadOption.UIThread runs the handler on the UI thread, so overrides can touch
            // bound properties directly.
            EventAggregator.GetEvent<FeedbackInterComponentEvent>().Subscribe(FeedbackInterComponentEventSubscription, ThreadOption.UIThread);
        }

        #endregion

        #region Override Methods

        public override void Dispose()
        {
            base.Dispose();
            EventAggregator.GetEvent<FeedbackInterComponentEvent>().Unsubscribe(FeedbackInterComponentEventSubscription);
        }

        #endregion

        #region Protected Methods

        protected virtual void OnInterComponentEvent(FeedbackInterComponentEventArgs eventArgs) { }

        protected virtual void FeedbackInterComponentEventSubscription(FeedbackInterComponentEventArgs eventArgs)
        {
            // An event passes only while IsComponentAvailable or PassComponentAvailable is true;
            // when both are false it is dropped and the hook never sees it.
            if (!IsComponentAvailable && !PassComponentAvailable)
            {
                return;
            }

            OnInterComponentEvent(eventArgs);
        }

        #endregion
    }
}
