/*
 * Implements an in-process publish/subscribe hub. Subscribe wraps a handler, a filter and a
 * delivery proxy into one entry of a locked list, and returns a token whose Dispose or Unsubscribe
 * removes that entry again. Publish chooses the matching entries under the lock, then hands the
 * message to each entry's proxy outside the lock. The default proxy calls the handler at once on
 * the publishing thread. Messages hold their sender, tokens hold their hub, and weak subscriptions
 * hold their handler only through weak references, so none of these keeps the other alive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ZENDENIX.Mobile.Shared
{
    public class TinyMessageBase : ITinyMessage
    {
        /// <summary>
        /// This is weak so that a message kept around does not keep its sender alive. Sender
        /// becomes null once the sender is collected.
        /// </summary>
        private readonly WeakReference sender;

        public TinyMessageBase(object sender)
        {
            if (sender == null)
            {
                throw new ArgumentNullException(nameof(sender));
            }

            this.sender = new WeakReference(sender);
        }

        public object Sender => sender?.Target;
    }

    public class GenericTinyMessage<TContent> : TinyMessageBase
    {
        public GenericTinyMessage(object sender, TContent content)
            : base(sender)
        {
            Content = content;
        }

        public TContent Content { get; protected set; }
    }

    public sealed class TinyMessageSubscriptionToken : IDisposable
    {
        /// <summary>
        /// This is weak so that a token left undisposed does not keep the hub alive. Disposing the
        /// token after the hub is collected does nothing.
        /// </summary>
        private readonly WeakReference hub;

        public TinyMessageSubscriptionToken(TinyMessengerHub hub)
        {
            this.hub = new WeakReference(hub);
        }

        public void Dispose()
        {
            (hub.Target as TinyMessengerHub)?.Remove(this);
        }
    }

    /// <summary>
    /// Delivers synchronously on the caller's thread. The shared instance is the proxy for every
    /// Subscribe overload that takes no proxy.
    /// </summary>
    public sealed class DefaultTinyMessageProxy : ITinyMessageProxy
    {
        public static DefaultTinyMessageProxy Instance { get; } = new DefaultTinyMessageProxy();

        public void Deliver(ITinyMessage message, ITinyMessageSubscription subscription)
        {
            subscription.Deliver(message);
        }
    }

    /// <summary>
    /// Messenger hub: delivers published messages to the subscribers of their type
    /// </summary>
    public sealed class TinyMessengerHub : ITinyMessengerHub
    {
        private sealed class Subscription<TMessage> : ITinyMessageSubscription
            where TMessage : class, ITinyMessage
        {
            /// <summary>
            /// Holds either the delegate itself or a WeakReference to it, as useStrongReferences
            /// chooses. When the weak delegate is collected, Action becomes null and the entry
            /// stops receiving messages, but it stays in the list until its token is removed.
            /// </summary>
            private readonly object deliveryAction;
            private readonly Func<TMessage, bool> messageFilter;

            public Subscription(TinyMessageSubscriptionToken token, Action<TMessage> deliveryAction, Func<TMessage, bool> messageFilter, bool useStrongReferences)
            {
                SubscriptionToken = token;
                this.deliveryAction = useStrongReferences ? deliveryAction : new WeakReference(deliveryAction);
                this.messageFilter = messageFilter;
            }

            public TinyMessageSubscriptionToken SubscriptionToken { get; }

            private Action<TMessage> Action => deliveryAction as Action<TMessage> ?? (deliveryAction as WeakReference)?.Target as Action<TMessage>;

            public bool ShouldAttemptDelivery(ITinyMessage message)
            {
                // The type check comes first, so the filter only ever sees a TMessage. Publish
                // calls this inside the hub's lock, so the filter runs while the list is locked.
                return message is TMessage typed && Action != null && messageFilter(typed);
            }

            public void Deliver(ITinyMessage message)
            {
                // The type and the handler are checked again because a proxy may call this later,
                // and a weak handler may have been collected after ShouldAttemptDelivery.
                if (message is TMessage typed)
                {
                    Action?.Invoke(typed);
                }
            }
        }

        private sealed class SubscriptionItem
        {
            public ITinyMessageProxy Proxy;
            public ITinyMessageSubscription Subscription;
        }

        /// <summary>
        /// Subscribe, Remove and Publish guard this list by locking the list itself.
        /// </summary>
        private readonly List<SubscriptionItem> subscriptions = new List<SubscriptionItem>();

        /// <summary>
        /// The shorter overloads fill in an accept-all filter, strong references and the default
        /// proxy.
        /// </summary>
        public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : class, ITinyMessage
            => Subscribe(deliveryAction, m => true, true, DefaultTinyMessageProxy.Instance);

        public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, ITinyMessageProxy proxy) where TMessage : class, ITinyMessage
            => Subscribe(deliveryAction, m => true, true, proxy);

        public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, bool useStrongReferences) where TMessage : class, ITinyMessage
            => Subscribe(deliveryAction, m => true, useStrongReferences, DefaultTinyMessageProxy.Instance);

        public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, bool useStrongReferences, ITinyMessageProxy proxy) where TMessage : class, ITinyMessage
            => Subscribe(deliveryAction, m => true, useStrongReferences, proxy);

        public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, Func<TMessage, bool> messageFilter) where TMessage : class, ITinyMessage
            => Subscribe(deliveryAction, messageFilter, true, DefaultTinyMessageProxy.Instance);

        public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, Func<TMessage, bool> messageFilter, ITinyMessageProxy proxy) where TMessage : class, ITinyMessage
            => Subscribe(deliveryAction, messageFilter, true, proxy);

        public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, Func<TMessage, bool> messageFilter, bool useStrongReferences) where TMessage : class, ITinyMessage
            => Subscribe(deliveryAction, messageFilter, useStrongReferences, DefaultTinyMessageProxy.Instance);

        public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, Func<TMessage, bool> messageFilter, bool useStrongReferences, ITinyMessageProxy proxy) where TMessage : class, ITinyMessage
        {
            if (deliveryAction == null || messageFilter == null || proxy == null)
            {
                throw new ArgumentNullException(deliveryAction == null ? nameof(deliveryAction) : messageFilter == null ? nameof(messageFilter) : nameof(proxy));
            }

            // Each call gets a new token, and Remove matches tokens by reference, so a token
            // removes exactly the one entry created here.
            var token = new TinyMessageSubscriptionToken(this);
            lock (subscriptions)
            {
                subscriptions.Add(new SubscriptionItem { Proxy = proxy, Subscription = new Subscription<TMessage>(token, deliveryAction, messageFilter, useStrongReferences) });
            }

            return token;
        }

        /// <summary>
        /// The type argument plays no part here; removal goes by the token alone.
        /// </summary>
        public void Unsubscribe<TMessage>(TinyMessageSubscriptionToken subscriptionToken) where TMessage : class, ITinyMessage
        {
            Remove(subscriptionToken);
        }

        internal void Remove(TinyMessageSubscriptionToken subscriptionToken)
        {
            lock (subscriptions)
            {
                subscriptions.RemoveAll(s => s.Subscription.SubscriptionToken == subscriptionToken);
            }
        }

        public void Publish<TMessage>(TMessage message) where TMessage : class, ITinyMessage
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            // The matching entries are copied under the lock and delivered outside it. Handlers
            // may therefore subscribe, unsubscribe or publish without changing the list being
            // read. An entry removed after the copy still receives this message.
            List<SubscriptionItem> targets;
            lock (subscriptions)
            {
                targets = subscriptions.Where(s => s.Subscription.ShouldAttemptDelivery(message)).ToList();
            }

            foreach (var target in targets)
            {
                target.Proxy.Deliver(message, target.Subscription);
            }
        }

        public void PublishAsync<TMessage>(TMessage message) where TMessage : class, ITinyMessage
        {
            PublishAsync(message, null);
        }

        public void PublishAsync<TMessage>(TMessage message, AsyncCallback callback) where TMessage : class, ITinyMessage
        {
            // Returns at once and runs Publish on the thread pool. An exception from a handler or
            // from the null check stays in the task, and the task is handed to the callback as its
            // IAsyncResult.
            var task = Task.Run(() => Publish(message));
            if (callback != null)
            {
                task.ContinueWith(t => callback(t));
            }
        }
    }
}
