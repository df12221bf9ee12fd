using System;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
	/// <summary>
	/// Proxies messages to the UI thread via Activity.
	/// </summary>
	public class UIDispatcherTinyMessageProxy
	{
        /// <summary>
        /// Held weakly so the proxy does not keep the activity alive; Deliver runs
        /// subscription.Deliver on that activity's UI thread through RunOnUi.
        /// </summary>
        private readonly WeakReference dispatcher;

		/// <summary>
		/// Initializes a new instance of the class capable of sending a TinyMessage through a proxy to the UI thread from an Activity instance. 
		/// </summary>
		/// <param name="activity">The UI thread Activity instance.</param>
        public UIDispatcherTinyMessageProxy(Android.App.Activity activity)
        {
			//Had to use the constructor to avoid an exception when attempting to use a static factory method. 
			this.dispatcher = new WeakReference (activity);

        }

		/// <summary>Delivers the specified message.</summary>
		/// <param name="message">The message.</param>
		/// <param name="subscription">The subscription.</param>
        public void Deliver(ITinyMessage message, ITinyMessageSubscription subscription)
		{
            (dispatcher.Target as Android.App.Activity).RunOnUi(() => subscription.Deliver (message));
        }
	}
}
