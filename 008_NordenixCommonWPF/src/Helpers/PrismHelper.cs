/*
 * Extension method that publishes a CommonInterComponentEvent through a Prism event aggregator,
 * packing the event type and optional data into its arguments.
 */
using Nordenix.Common.WPF.Models.Events;
using Prism.Events;

namespace Nordenix.Common.WPF.Helpers;

public static class PrismHelper
{
    public static void PublishCommonInterComponentEvent(this IEventAggregator eventAggregator,
        CommonInterComponentEventType eventType, object? data = null)
    {
        eventAggregator.GetEvent<CommonInterComponentEvent>().Publish(new CommonInterComponentEventArgs
            {
                EventType = eventType, Data = data
            }
        );
    }
}
