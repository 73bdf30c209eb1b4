using Nordenix.Common.WPF.ViewModels.Base;
using Nordenix.Common.WPF.Models.ViewManagers.Base;
using MelroTor.WPF.Models.Events;
using Prism.Events;

namespace MelroTor.WPF.ViewModels.Base
{
    /// <summary>
    /// Base view model for all reusable dockable, document display ViewModels 
    /// Each one will have its own ViewManager count such as HeadMap, HeartRate, 
    /// OfflineEEGPlot, EEGPlot, BrainMap etc.
    /// </summary>
    public class NordenixDocumentComponent<TViewManager> : NordenixCommonDocumentComponent<TViewManager> where TViewManager : NFViewManagerBase
    {
        public NordenixDocumentComponent()
            : base()
        {
            // Handlers run on the UI thread, whatever thread published the event.
            EventAggregator.GetEvent<InterComponentEvent>().Subscribe(InterComponentEventSubscription, ThreadOption.UIThread);
        }

        /// <summary>
        /// Destroys all resources for this component
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            // Unsubscribing keeps the aggregator from calling a disposed component.
            EventAggregator.GetEvent<InterComponentEvent>().Unsubscribe(InterComponentEventSubscription);
        }

        protected virtual void OnInterComponentEvent(InterComponentEventArgs eventArgs)
        {
        }

        protected virtual void InterComponentEventSubscription(InterComponentEventArgs eventArgs)
        {
            // Events are dropped while the component is unavailable unless PassComponentAvailable
            // lets them through.
            if (!IsComponentAvailable && !PassComponentAvailable)
            {
                return;
            }

            OnInterComponentEvent(eventArgs);
        }
    }
}
