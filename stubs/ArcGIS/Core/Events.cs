// Stand-in for the ArcGIS Pro SDK (ArcGIS.Core.Events): events with subscription tokens.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ArcGIS.Core.Events
{
    /// <summary>
    /// Identifies one subscription.
    /// </summary>
    public sealed class SubscriptionToken
    {
        internal SubscriptionToken()
        {
        }
    }

    /// <summary>
    /// Base of the events the event aggregator holds.
    /// </summary>
    public abstract class EventBase
    {
    }

    /// <summary>
    /// An event with a payload of type T. Subscribers are held strongly whatever
    /// keepSubscriberAlive says, and are called on the UI thread.
    /// </summary>
    public class CompositePresentationEvent<T> : EventBase
    {
        private readonly List<KeyValuePair<SubscriptionToken, Action<T>>> _subscribers =
            new List<KeyValuePair<SubscriptionToken, Action<T>>>();

        public SubscriptionToken Register(Action<T> action, bool keepSubscriberAlive)
        {
            var token = new SubscriptionToken();
            lock (_subscribers)
            {
                _subscribers.Add(new KeyValuePair<SubscriptionToken, Action<T>>(token, action));
            }

            return token;
        }

        public void Unregister(Action<T> action)
        {
            lock (_subscribers)
            {
                int index = _subscribers.FindIndex(s => s.Value == action);
                if (index >= 0)
                {
                    _subscribers.RemoveAt(index);
                }
            }
        }

        public void Unregister(SubscriptionToken token)
        {
            lock (_subscribers)
            {
                _subscribers.RemoveAll(s => s.Key == token);
            }
        }

        /// <summary>
        /// Calls every subscriber registered at the time of the call, in order of registration.
        /// </summary>
        public void Broadcast(T payload)
        {
            List<KeyValuePair<SubscriptionToken, Action<T>>> snapshot;
            lock (_subscribers)
            {
                snapshot = _subscribers.ToList();
            }

            UiThread.Run(() =>
            {
                foreach (var subscriber in snapshot)
                {
                    subscriber.Value(payload);
                }
            });
        }
    }
}
