/*
 * Fragment versions of the activity helpers: intent launching that reports a missing handler as
 * false, permission checks through PermissionHelper, and lifecycle forwarding. Unlike the activity
 * versions, lifecycle events go only to the fragment's own LifetimeListeners, with no global
 * listener. Create, initialize and save-state also pass the Bundle to the listeners.
 */
#region

using Android.App;
using Android.Content;
using Android.OS;
using ZENDENIX.Mobile.Droid.Fragments;

#endregion

namespace ZENDENIX.Mobile.Droid
{
	public static class FragmentExtensions
	{

		public static bool TryLaunchIntent(this Fragment fragment, Intent intent)
		{
			try
			{
				fragment.StartActivity(intent);
				return true;
			}
			catch (ActivityNotFoundException)
			{
				return false;
			}
		}


		public static bool TryLaunchIntentForResult(this Fragment fragment, Intent intent, int requestCode)
		{
			try
			{
				fragment.StartActivityForResult(intent, requestCode);
				return true;
			}
			catch (ActivityNotFoundException)
			{
				return false;
			}
		}


		public static bool CheckPermissions(this Fragment fragment, string[] permissions, int requestCode,
			int rationaleResourceId = 0, bool requestPermissions = true)
		{
			return PermissionHelper.Check(fragment, permissions, requestCode, rationaleResourceId, requestPermissions);
		}

		public static bool CheckPermissions(this Fragment fragment, string permission, int requestCode,
			int rationaleResourceId = 0, bool requestPermissions = true)
		{
			// The single permission is passed unchanged to a PermissionHelper.Check overload
			// rather than wrapped in an array.
			return PermissionHelper.Check(fragment, permission, requestCode, rationaleResourceId, requestPermissions);
		}


		public static void OnViewCreate(this FragmentBase view, Bundle bundle)
		{
			view.LifetimeListeners.ForEach(l => l.OnCreate(view, bundle));
		}


		public static void OnViewInitialize(this FragmentBase view, Bundle bundle)
		{
			view.LifetimeListeners.ForEach(l => l.OnInitialize(view, bundle));
		}


		/// <summary>
		/// Listeners are notified before the list is cleared, so each one hears the destroy and
		/// none hears any later event.
		/// </summary>
		public static void OnViewDestroy(this FragmentBase view)
		{
			view.LifetimeListeners.ForEach(l => l.OnDestroy(view));
			view.LifetimeListeners.Clear();
		}


		public static void OnViewSaveInstanceState(this FragmentBase view, Bundle outState)
		{
			view.LifetimeListeners.ForEach(l => l.OnSaveInstanceState(view, outState));
		}


		public static void OnViewResume(this FragmentBase view)
		{
			view.LifetimeListeners.ForEach(l => l.OnResume(view));
		}


		public static void OnViewPause(this FragmentBase view)
		{
			view.LifetimeListeners.ForEach(l => l.OnPause(view));
		}


		public static void OnViewLowMemory(this FragmentBase view)
		{
			view.LifetimeListeners.ForEach(l => l.OnLowMemory(view));
		}
	}
}
