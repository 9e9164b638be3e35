// Stand-in for Prism.Events (Prism is not served here): an event aggregator with publisher-thread delivery.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prism.Events
{
    public abstract class EventBase
    {
        protected readonly List<Delegate> Subscriptions = new();

        /// <summary>
        /// Subscriptions are held as strong references here, and Subscribe returns nothing. Prism's
        /// Subscribe uses weak references by default and returns a SubscriptionToken.
        /// </summary>
        protected void Add(Delegate action) { lock (Subscriptions) Subscriptions.Add(action); }

        protected void Remove(Delegate action) { lock (Subscriptions) Subscriptions.Remove(action); }

        protected IEnumerable<T> Current<T>() where T : Delegate { lock (Subscriptions) return Subscriptions.OfType<T>().ToList(); }
    }

    public class PubSubEvent : EventBase
    {
        public void Subscribe(Action action) => Add(action);

        public void Unsubscribe(Action action) => Remove(action);

        public virtual void Publish() { foreach (var a in Current<Action>()) a(); }
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public void Subscribe(Action<TPayload> action) => Add(action);

        public void Unsubscribe(Action<TPayload> action) => Remove(action);

        public virtual void Publish(TPayload payload) { foreach (var a in Current<Action<TPayload>>()) a(payload); }
    }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        readonly Dictionary<Type, EventBase> events = new();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (events)
            {
                if (!events.TryGetValue(typeof(TEventType), out var e)) events[typeof(TEventType)] = e = new TEventType();
                return (TEventType)e;
            }
        }
    }
}
