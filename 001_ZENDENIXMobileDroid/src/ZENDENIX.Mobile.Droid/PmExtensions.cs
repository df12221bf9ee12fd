/*
 * Checks a permission result array through PermissionHelper.VerifyPermissions.
 */
#region

using Android.Content.PM;

#endregion

namespace ZENDENIX.Mobile.Droid
{
	public static class PmExtensions
	{
		public static bool AllGranted(this Permission[] permissions)
		{
			return PermissionHelper.VerifyPermissions(permissions);
		}
	}
}
