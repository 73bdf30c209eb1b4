/*
 * Prism pub-sub event that carries CommonInterComponentEventArgs between components through the
 * event aggregator.
 */
using Prism.Events;

namespace Nordenix.Common.WPF.Models.Events
{
    public class CommonInterComponentEvent : PubSubEvent<CommonInterComponentEventArgs>
    {
    }
}
