/*
 * Declares Prism pub/sub events for broadcasting notifications between components; four carry a
 * bool or string payload, two carry none.
 */
namespace SelbeLor.Models
{
    public class SessionDataChangedEvent : Prism.Events.PubSubEvent<bool>
    {
    }

    public class TopMenuHideEvent : Prism.Events.PubSubEvent<bool>
    {
    }

    public class NavigateToTaskEvent : Prism.Events.PubSubEvent<string>
    {
    }

    public class OpenSessionEvent : Prism.Events.PubSubEvent<string>
    {
    }

    public class LicenceActivatedEvent : Prism.Events.PubSubEvent
    {
    }

    public class SelectedDataSourceChangedEvent : Prism.Events.PubSubEvent
    {
    }
}
