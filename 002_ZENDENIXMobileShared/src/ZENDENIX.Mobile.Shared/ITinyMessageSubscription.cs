/*
 * One subscription: its token, a check on whether to attempt delivery of a message, and the
 * delivery call.
 */
namespace ZENDENIX.Mobile.Shared
{
    public interface ITinyMessageSubscription
    {
        TinyMessageSubscriptionToken SubscriptionToken { get; }

        bool ShouldAttemptDelivery(ITinyMessage message);
        void Deliver(ITinyMessage message);
    }
}
