using Android.App;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// A background service of the app, with the app's logging at hand.
    /// </summary>
    public abstract class ServiceBase : Service
    {
        /// <summary>
        /// Looked up on every access, not cached.
        /// </summary>
        protected ILoggingService Log => ServiceLocator.Get<ILoggingService>();
    }
}
