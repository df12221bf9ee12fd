/*
 * Binder that wraps a service instance so a bound client can reach that same object through
 * Service.
 */
using Android.App;
using Android.OS;

namespace ZENDENIX.Mobile.Droid
{
	/// <summary>
	/// Generic service binder.
	/// </summary>
	public class GenericServiceBinder<TService> : Binder
	{
		public TService Service { get; private set; }

		public GenericServiceBinder(TService service)
		{
			this.Service = service;
		}
	}
}
