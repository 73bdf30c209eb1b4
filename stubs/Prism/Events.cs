// Stand-in for Prism.Events (Prism library): an event aggregator whose events reach their subscribers.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Prism.Events
{
    public enum ThreadOption
    {
        /// <summary>The subscriber runs on the thread that publishes.</summary>
        PublisherThread,
        /// <summary>The subscriber runs on the thread that created the event aggregator.</summary>
        UIThread,
    }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();
        private readonly SynchronizationContext _uiContext = SynchronizationContext.Current;

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var existing))
                {
                    existing = new TEventType { UIContext = _uiContext };
                    _events.Add(typeof(TEventType), existing);
                }
                return (TEventType)existing;
            }
        }
    }

    public abstract class EventBase
    {
        private readonly List<(Delegate Action, ThreadOption Thread)> _subscriptions = new List<(Delegate, ThreadOption)>();

        internal SynchronizationContext UIContext { get; set; }

        protected void InternalSubscribe(Delegate action, ThreadOption threadOption)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            // Subscriptions hold strong references, and a UIThread subscription is accepted when
            // there is no UI context, unlike Prism, which by default holds the subscriber weakly
            // and throws InvalidOperationException when the aggregator was built without a
            // synchronization context.
            lock (_subscriptions) _subscriptions.Add((action, threadOption));
        }

        protected void InternalUnsubscribe(Delegate action)
        {
            // Every matching subscription is removed, unlike Prism, which removes only the first.
            lock (_subscriptions) _subscriptions.RemoveAll(s => Equals(s.Action, action));
        }

        protected void InternalPublish(Action<Delegate> invoke)
        {
            (Delegate Action, ThreadOption Thread)[] subscriptions;
            lock (_subscriptions) subscriptions = _subscriptions.ToArray();
            foreach (var subscription in subscriptions)
            {
                var context = UIContext;
                if (subscription.Thread == ThreadOption.UIThread && context != null && context != SynchronizationContext.Current)
                    context.Post(_ => invoke(subscription.Action), null);
                else
                    invoke(subscription.Action);
            }
        }
    }

    public class PubSubEvent : EventBase
    {
        public void Subscribe(Action action) => Subscribe(action, ThreadOption.PublisherThread);
        public void Subscribe(Action action, ThreadOption threadOption) => InternalSubscribe(action, threadOption);
        public void Unsubscribe(Action action) => InternalUnsubscribe(action);
        public void Publish() => InternalPublish(action => ((Action)action)());
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public void Subscribe(Action<TPayload> action) => Subscribe(action, ThreadOption.PublisherThread);
        public void Subscribe(Action<TPayload> action, ThreadOption threadOption) => InternalSubscribe(action, threadOption);
        public void Unsubscribe(Action<TPayload> action) => InternalUnsubscribe(action);
        public void Publish(TPayload payload) => InternalPublish(action => ((Action<TPayload>)action)(payload));
    }
}
