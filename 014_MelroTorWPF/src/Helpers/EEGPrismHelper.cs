/*
 * Publishes an InterComponentEvent through Prism's event aggregator, wrapping the event type and
 * an optional payload.
 */
using MelroTor.WPF.Models.Events;
using Prism.Events;

namespace MelroTor.WPF.Helpers
{
    public static class EEGPrismHelper
    {
        public static void PublishInterComponentEvent(this IEventAggregator eventAggregator, InterComponentEventType eventType, object data = null) => eventAggregator.GetEvent<InterComponentEvent>().Publish(new InterComponentEventArgs() { EventType = eventType, Data = data });
    }
}
