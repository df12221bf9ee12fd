/*
 * Base contract for hub messages: each one exposes its sender as an object.
 */
namespace ZENDENIX.Mobile.Shared
{
    public interface ITinyMessage
    {
        object Sender { get; }
    }
}
