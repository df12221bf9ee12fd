/*
 * Gathers messenger hub subscription tokens, each under an optional key, so they can be ended by
 * key or all at once. The list is locked whenever it changes, and tokens are disposed only after
 * leaving the lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// The messenger subscriptions of a screen or service, ended together when it goes away
    /// </summary>
    public class SubscriptionList : IDisposable
    {
        /// <summary>
        /// Key and token pairs in the order added; unkeyed entries hold a null key and duplicate
        /// keys are allowed.
        /// </summary>
        private readonly List<KeyValuePair<string, TinyMessageSubscriptionToken>> subscriptions = new List<KeyValuePair<string, TinyMessageSubscriptionToken>>();

        public void Add(TinyMessageSubscriptionToken token)
        {
            Add(null, token);
        }

        public void Add<TMessage>(Action<TMessage> deliveryAction) where TMessage : class, ITinyMessage
        {
            Add(null, deliveryAction);
        }

        public void Add<TMessage>(string key, Action<TMessage> deliveryAction) where TMessage : class, ITinyMessage
        {
            var hub = ServiceLocator.Get<ITinyMessengerHub>();
            // Without a registered hub nothing is subscribed and no error is raised.
            if (hub == null)
            {
                return;
            }

            Add(key, hub.Subscribe(deliveryAction, true));
        }

        /// <summary>
        /// Ends the subscriptions added under the key
        /// </summary>
        public void RemoveAndDispose(string key)
        {
            // The matching entries are taken out under the lock and disposed outside it, so
            // disposal never runs while the lock is held.
            List<KeyValuePair<string, TinyMessageSubscriptionToken>> removed;
            lock (subscriptions)
            {
                // Uses ==, so a null key ends all unkeyed subscriptions.
                removed = subscriptions.Where(s => s.Key == key).ToList();
                subscriptions.RemoveAll(s => s.Key == key);
            }

            removed.ForEach(s => s.Value.Dispose());
        }

        /// <summary>
        /// Snapshots then clears, so a second call disposes nothing. Adding after this still works,
        /// and those tokens stay alive until the next Dispose.
        /// </summary>
        public void Dispose()
        {
            List<KeyValuePair<string, TinyMessageSubscriptionToken>> removed;
            lock (subscriptions)
            {
                removed = subscriptions.ToList();
                subscriptions.Clear();
            }

            removed.ForEach(s => s.Value.Dispose());
        }

        /// <summary>
        /// A null token is dropped, so a failed subscribe leaves no entry.
        /// </summary>
        private void Add(string key, TinyMessageSubscriptionToken token)
        {
            if (token == null)
            {
                return;
            }

            lock (subscriptions)
            {
                subscriptions.Add(new KeyValuePair<string, TinyMessageSubscriptionToken>(key, token));
            }
        }
    }
}
