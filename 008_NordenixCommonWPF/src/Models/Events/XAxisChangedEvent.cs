/*
 * Parameterless Prism pub-sub event that signals an x-axis change and carries no data.
 */
namespace Nordenix.Common.WPF.Models.Events
{
    public class XAxisChangedEvent : Prism.Events.PubSubEvent
    {
    }
}
