/*
 * Defines a Prism pub/sub event whose payload pairs an event type with an optional untyped data
 * object.
 */
using System;
using Prism.Events;

namespace MelroTor.WPF.Models.Events
{
    public class InterComponentEventArgs : EventArgs
    {
        public InterComponentEventType EventType { get; set; }
        public object? Data { get; set; }
    }

    public class InterComponentEvent : PubSubEvent<InterComponentEventArgs>
    {

    }
}
