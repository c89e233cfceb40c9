// Stand-in for Prism.Events (Prism.Core, not served here): an event aggregator holding one event object per
// event type; Publish calls every subscriber at once on the publisher's thread. Subscribers are held
// strongly (Prism holds them weakly by default).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prism.Events
{
    public enum ThreadOption { PublisherThread, UIThread, BackgroundThread }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var e)) _events[typeof(TEventType)] = e = new TEventType();
                return (TEventType)e;
            }
        }
    }

    public class SubscriptionToken { }

    public abstract class EventBase
    {
        readonly List<KeyValuePair<SubscriptionToken, Delegate>> _subscriptions = new List<KeyValuePair<SubscriptionToken, Delegate>>();

        protected SubscriptionToken Add(Delegate action)
        {
            var token = new SubscriptionToken();
            lock (_subscriptions) _subscriptions.Add(new KeyValuePair<SubscriptionToken, Delegate>(token, action));
            return token;
        }

        protected void Remove(Delegate action)
        {
            lock (_subscriptions) _subscriptions.RemoveAll(s => Equals(s.Value, action));
        }

        public void Unsubscribe(SubscriptionToken token)
        {
            lock (_subscriptions) _subscriptions.RemoveAll(s => s.Key == token);
        }

        protected IList<Delegate> Subscribers()
        {
            lock (_subscriptions) return _subscriptions.Select(s => s.Value).ToList();
        }
    }

    public class PubSubEvent : EventBase
    {
        public SubscriptionToken Subscribe(Action action) => Add(action);
        /// <summary>
        /// The thread option is ignored in this stub, so UIThread and BackgroundThread subscribers
        /// also run on the publisher's thread. Prism dispatches those to the UI thread or to a
        /// background thread.
        /// </summary>
        public SubscriptionToken Subscribe(Action action, ThreadOption threadOption) => Add(action);
        public void Unsubscribe(Action action) => Remove(action);
        public void Publish()
        {
            foreach (Action action in Subscribers()) action();
        }
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action) => Add(action);
        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption) => Add(action);
        public void Unsubscribe(Action<TPayload> action) => Remove(action);
        public void Publish(TPayload payload)
        {
            foreach (Action<TPayload> action in Subscribers()) action(payload);
        }
    }
}
