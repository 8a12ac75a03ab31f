/*
 * Game service for publish and subscribe keyed by type: each event type T maps to one multicast
 * delegate of Action<T> handlers. Subscribe combines a handler in, and Unsubscribe removes it and
 * drops the key once none remain. Publish calls the handlers for exactly the static type T given,
 * so publishing a subtype doesn't reach handlers of its base type. Destroy clears all
 * subscriptions.
 */
using System;
using System.Collections.Generic;
using Moonfrost.Services;

namespace Moonfrost
{
    public class EventBus : IGameService
    {
        private readonly Dictionary<Type, Delegate> _subscribers = new Dictionary<Type, Delegate>();

        public void Initialize(Action<bool> callback)
        {
            callback?.Invoke(true);
        }

        public void Destroy()
        {
            _subscribers.Clear();
        }

        public void Subscribe<T>(Action<T> handler)
        {
            _subscribers.TryGetValue(typeof(T), out Delegate current);
            // For a new type, current is null and Delegate.Combine returns just the handler.
            _subscribers[typeof(T)] = Delegate.Combine(current, handler);
        }

        public void Unsubscribe<T>(Action<T> handler)
        {
            if (!_subscribers.TryGetValue(typeof(T), out Delegate current))
            {
                return;
            }

            Delegate remaining = Delegate.Remove(current, handler);
            if (remaining == null)
            {
                _subscribers.Remove(typeof(T));
            }
            else
            {
                _subscribers[typeof(T)] = remaining;
            }
        }

        public void Publish<T>(T args)
        {
            if (_subscribers.TryGetValue(typeof(T), out Delegate handlers))
            {
                ((Action<T>)handlers).Invoke(args);
            }
        }
    }
}
