/*
 * Contract for a publish/subscribe hub keyed by message type. The Subscribe overloads combine a
 * delivery action with an optional filter, an optional reference mode and an optional proxy. Each
 * returns a token that Unsubscribe later takes. Publish is declared synchronously, and both
 * PublishAsync overloads return void; one also accepts an AsyncCallback.
 */
using System;

namespace ZENDENIX.Mobile.Shared
{
    public interface ITinyMessengerHub
    {
        /// <summary>
        /// TMessage must be a reference type that implements ITinyMessage; every member of this
        /// interface repeats that constraint.
        /// </summary>
        TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction)
            where TMessage : class, ITinyMessage;

        TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, ITinyMessageProxy proxy)
            where TMessage : class, ITinyMessage;

        /// <summary>
        /// Only the overloads with a bool expose useStrongReferences; the others leave the
        /// reference mode to the implementation.
        /// </summary>
        TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, bool useStrongReferences)
            where TMessage : class, ITinyMessage;

        TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, bool useStrongReferences, ITinyMessageProxy proxy)
            where TMessage : class, ITinyMessage;

        TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, Func<TMessage, bool> messageFilter)
            where TMessage : class, ITinyMessage;

        TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, Func<TMessage, bool> messageFilter, ITinyMessageProxy proxy)
            where TMessage : class, ITinyMessage;

        TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, Func<TMessage, bool> messageFilter, bool useStrongReferences)
            where TMessage : class, ITinyMessage;

        TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, Func<TMessage, bool> messageFilter, bool useStrongReferences, ITinyMessageProxy proxy)
            where TMessage : class, ITinyMessage;

        /// <summary>
        /// Takes the token from a Subscribe call along with the message type parameter.
        /// </summary>
        void Unsubscribe<TMessage>(TinyMessageSubscriptionToken subscriptionToken)
            where TMessage : class, ITinyMessage;

        void Publish<TMessage>(TMessage message)
            where TMessage : class, ITinyMessage;
        
        void PublishAsync<TMessage>(TMessage message)
            where TMessage : class, ITinyMessage;

        void PublishAsync<TMessage>(TMessage message, AsyncCallback callback)
            where TMessage : class, ITinyMessage;
    }
}
