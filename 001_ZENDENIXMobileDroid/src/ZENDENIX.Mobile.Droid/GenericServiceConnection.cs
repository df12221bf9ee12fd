/*
 * Client side of a service binding: it keeps the GenericServiceBinder that Android hands back and
 * reports connects and disconnects through ConnectionChanged.
 */
using System;
using Android.Content;
using Android.OS;
using Java.Interop;

namespace ZENDENIX.Mobile.Droid
{
	public class GenericServiceConnection<TService> : Java.Lang.Object, IServiceConnection  where TService : class 
	{
		GenericServiceBinder<TService> binder;

		public event EventHandler<ServiceConnectionEventArgs> ConnectionChanged;

		public TService Service
		{
			// Null until connected and again after a disconnect.
			get { return binder == null ? default(TService) : binder.Service; }
		}

		public void OnServiceConnected(ComponentName name, IBinder service)
		{
			// A binder of any other type is ignored: nothing is stored and no event fires.
			var b = service as GenericServiceBinder<TService>;
			if (b != null)
			{
				this.binder = b;
				if (ConnectionChanged != null)
				{
					ConnectionChanged (this, new ServiceConnectionEventArgs (true));
				}
			}
		}

		public void OnServiceDisconnected(ComponentName name)
		{
			// Handlers run before binder is cleared, so they can still read Service.
			if (ConnectionChanged != null)
			{
				ConnectionChanged (this, new ServiceConnectionEventArgs (false));
			}
			binder = null;
		}
	}
}
