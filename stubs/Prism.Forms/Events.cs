// Stand-in for Prism.Core (Prism.Events): only the publisher-thread option, no filters, no SubscriptionToken; subscribers held weakly as in Prism's default.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Prism.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    internal class EventAggregator : IEventAggregator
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

    public abstract class EventBase { }

    public class PubSubEvent<TPayload> : EventBase
    {
        readonly List<(WeakReference Target, MethodInfo Method)> _subscriptions = new List<(WeakReference, MethodInfo)>();

        public void Subscribe(Action<TPayload> action)
        {
            lock (_subscriptions) _subscriptions.Add((action.Target == null ? null : new WeakReference(action.Target), action.Method));
        }

        public void Unsubscribe(Action<TPayload> subscriber)
        {
            lock (_subscriptions)
            {
                var i = _subscriptions.FindIndex(s => s.Method == subscriber.Method && s.Target?.Target == subscriber.Target);
                if (i >= 0) _subscriptions.RemoveAt(i);
            }
        }

        public void Publish(TPayload payload)
        {
            var live = new List<Action<TPayload>>();
            lock (_subscriptions)
                _subscriptions.RemoveAll(s =>
                {
                    var target = s.Target?.Target;
                    if (s.Target != null && target == null) return true;
                    live.Add((Action<TPayload>)s.Method.CreateDelegate(typeof(Action<TPayload>), target));
                    return false;
                });
            foreach (var action in live) action(payload);
        }
    }
}
