/*
 * Adds an extension that publishes a GenesisSleepInterComponentEvent through Prism's event
 * aggregator, packing the event type and the optional payload into a new args object; Data stays
 * null when no payload is given.
 */
using Nordenix.GenesisSleep.WPF.Models.Enums;
using Nordenix.GenesisSleep.WPF.Models.Events;
using Prism.Events;

namespace Nordenix.GenesisSleep.WPF.Helpers;

public static class GenesisSleepPrismHelper
{
    public static void PublishGenesisSleepInterComponentEvent(this IEventAggregator eventAggregator, GenesisSleepInterComponentEventType eventType, object data = null)
    {
        eventAggregator.GetEvent<GenesisSleepInterComponentEvent>().Publish(new GenesisSleepInterComponentEventArgs()
        {
            EventType = eventType,
            Data = data
        });
    }
}
