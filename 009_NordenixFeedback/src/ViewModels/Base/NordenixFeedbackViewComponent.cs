/*
 * Base class for feedback view components: it gives an empty Header and passes every
 * FeedbackInterComponentEvent it receives to the overridable OnInterComponentEvent. Unlike the
 * document component, it does not check availability first. Dispose removes the event subscription
 * after the base class has disposed.
 */
using Nordenix.Common.WPF.Models.ViewManagers.Base;
using Nordenix.Common.WPF.ViewModels.Base;
using Nordenix.Feedback.Models.Events;
using Prism.Events;

namespace Nordenix.Feedback.ViewModels.Base
{
    public abstract class NordenixFeedbackViewComponent<TViewManager> : NordenixCommonViewComponent<TViewManager>, IViewComponent
        where TViewManager : NFViewManagerBase
    {
        public override string Header
        {
            get
            {
                // Always empty, so these components show no header text.
                return string.Empty;
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            EventAggregator.GetEvent<FeedbackInterComponentEvent>().Unsubscribe(FeedbackInterComponentEventSubscription);
        }

        protected virtual void OnInterComponentEvent(FeedbackInterComponentEventArgs eventArgs) { }

        protected virtual void FeedbackInterComponentEventSubscription(FeedbackInterComponentEventArgs eventArgs)
        {
            OnInterComponentEvent(eventArgs);
        }
    }
}
