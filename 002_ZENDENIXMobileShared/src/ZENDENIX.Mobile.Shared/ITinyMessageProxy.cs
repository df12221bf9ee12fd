/*
 * Receives a message together with the subscription it should be delivered to.
 */
namespace ZENDENIX.Mobile.Shared
{
    public interface ITinyMessageProxy
    {
        void Deliver(ITinyMessage message, ITinyMessageSubscription subscription);
    }
}
