/*
 * Keeps a list of callbacks for each key and invokes them when that key is triggered. Subscribe
 * creates the list on first use and ignores a callback that is already in it. Unsubscribe drops
 * the key once its list empties, and Trigger calls the callbacks in subscription order.
 */
using System.Collections.Generic;

namespace Moonfrost.Common.EventSubscription
{
    public class EventSubscriberGeneric<TKey, TCallbackParam>
    {
        private Dictionary<TKey, List<System.Action<TCallbackParam>>> m_subscriptions = new Dictionary<TKey, List<System.Action<TCallbackParam>>>();

        public void Subscribe(TKey key, System.Action<TCallbackParam> subscriptionCallback)
        {
            List<System.Action<TCallbackParam>> subscriptions = null;
            if (m_subscriptions.ContainsKey(key))
            {
                subscriptions = m_subscriptions[key];
            } 
            
            if (subscriptions == null)
            {
                subscriptions = new List<System.Action<TCallbackParam>>();
                m_subscriptions[key] = subscriptions;
            }

            // The duplicate check uses delegate equality, so subscribing the same method on the
            // same target twice adds it only once.
            if (!subscriptions.Contains(subscriptionCallback))
            {
                subscriptions.Add(subscriptionCallback);
            }
        }

        public void Unsubscribe(TKey key, System.Action<TCallbackParam> subscriptionCallback)
        {
            if (m_subscriptions.TryGetValue(key, out List<System.Action<TCallbackParam>> subscriptions))
            {
                subscriptions.Remove(subscriptionCallback);
                if (subscriptions.Count == 0)
                {
                    m_subscriptions.Remove(key);
                }
            }
        }

        public void Trigger(TKey key, TCallbackParam callbackParam)
        {
            if (m_subscriptions.TryGetValue(key, out List<System.Action<TCallbackParam>> subscriptions))
            {
                if (subscriptions != null)
                {
                    // Iterates over a copy, so callbacks may subscribe or unsubscribe during a
                    // trigger without breaking the loop; such changes take effect from the next
                    // trigger.
                    foreach (var subscriptionCallback in subscriptions.ToArray())
                    {
                        subscriptionCallback.Invoke(callbackParam);
                    }
                }
            }
        }
    }
}
