// Stands in for Prism's event aggregator (Prism.Events), which is not served here: events by type,
// handlers called at once on the publishing thread.
using System;
using System.Collections.Generic;

namespace Prism.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out EventBase found))
                {
                    found = new TEventType();
                    _events[typeof(TEventType)] = found;
                }
                return (TEventType)found;
            }
        }
    }

    public abstract class EventBase
    {
        protected readonly List<Delegate> Handlers = new List<Delegate>();

        protected void Add(Delegate handler)
        {
            lock (Handlers) Handlers.Add(handler);
        }

        protected Delegate[] Current()
        {
            lock (Handlers) return Handlers.ToArray();
        }
    }

    public class PubSubEvent : EventBase
    {
        public void Subscribe(Action action) => Add(action);

        public void Unsubscribe(Action action)
        {
            lock (Handlers) Handlers.Remove(action);
        }

        public void Publish()
        {
            foreach (Action a in Current()) a();
        }
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public void Subscribe(Action<TPayload> action) => Add(action);

        public void Unsubscribe(Action<TPayload> action)
        {
            lock (Handlers) Handlers.Remove(action);
        }

        public void Publish(TPayload payload)
        {
            foreach (Action<TPayload> a in Current()) a(payload);
        }
    }
}
