/*
 * An extension method that wraps an event type and an optional payload into one args object and
 * publishes it on the shared FeedbackInterComponentEvent channel.
 */
using Nordenix.Feedback.Models.Enums;
using Nordenix.Feedback.Models.Events;
using Prism.Events;

namespace Nordenix.Feedback.Helpers
{
    public static class FeedbackPrismHelper
    {
        /// <summary>
        /// Data defaults to null, for event types that need no payload.
        /// </summary>
        public static void PublishFeedbackInterComponentEvent(this IEventAggregator eventAggregator, FeedbackInterComponentEventType eventType, object data = null)
        {
            eventAggregator.GetEvent<FeedbackInterComponentEvent>().Publish(new FeedbackInterComponentEventArgs{ EventType = eventType, Data = data});
        }
    }
}
