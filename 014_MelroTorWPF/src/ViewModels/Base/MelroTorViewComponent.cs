/*
 * Base for view components that receive InterComponentEvent. The constructor subscribes through
 * the shared EventAggregator with delivery on the UI thread, each event is passed to
 * OnInterComponentEvent for subclasses to override, and Dispose removes the subscription.
 */
using Nordenix.Common.WPF.ViewModels.Base;
using Nordenix.Common.WPF.Models.ViewManagers.Base;
using MelroTor.WPF.Models.Events;
using Prism.Events;

namespace MelroTor.WPF.ViewModels.Base
{
    public abstract class MelroTorViewComponent<TViewManager> : NordenixCommonViewComponent<TViewManager> where TViewManager : NFViewManagerBase
    {
        public override string Header => string.Empty;

        protected MelroTorViewComponent()
            : base()
        {
            EventAggregator.GetEvent<InterComponentEvent>().Subscribe(InterComponentEventSubscription, ThreadOption.UIThread);
        }

        /// <summary>
        /// This is the delegate that was registered, so Dispose can unsubscribe this same method.
        /// </summary>
        protected virtual void InterComponentEventSubscription(InterComponentEventArgs eventArgs)
        {
            OnInterComponentEvent(eventArgs);
        }

        protected virtual void OnInterComponentEvent(InterComponentEventArgs eventArgs)
        {
        }

        public override void Dispose()
        {
            EventAggregator.GetEvent<InterComponentEvent>().Unsubscribe(InterComponentEventSubscription);
        }
    }
}
