/*
 * Declares the Prism pub/sub event used between components and its argument type, which pairs an
 * event-type value with an untyped payload.
 */
using Nordenix.Feedback.Models.Enums;
using Prism.Events;
using System;

namespace Nordenix.Feedback.Models.Events
{
    public class FeedbackInterComponentEvent : PubSubEvent<FeedbackInterComponentEventArgs>
    {
    }

    public class FeedbackInterComponentEventArgs : EventArgs
    {
        public FeedbackInterComponentEventType EventType { get; set; }
        /// <summary>
        /// Receivers must cast Data to the type that goes with EventType.
        /// </summary>
        public object Data { get; set; }
    }
}
