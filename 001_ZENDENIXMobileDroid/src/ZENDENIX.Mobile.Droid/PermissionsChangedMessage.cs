/*
 * Wraps a permission request result. The request code is both the content and RequestCode, and the
 * permission and grant-result arrays are stored as passed, with matching positions.
 */
using ZENDENIX.Mobile.Shared;
using Android.Content.PM;

namespace ZENDENIX.Mobile.Droid
{
	public class PermissionsChangedMessage : GenericTinyMessage<int>
	{
		public PermissionsChangedMessage (object sender, int requestCode, string[] permissions, Permission[] grantResults) : base (sender, requestCode)
		{
			RequestCode = requestCode;
			Permissions = permissions;
			GrantResults = grantResults;
		}

		public int RequestCode { get; set; }
		public string[] Permissions { get; set; }
		public Permission[] GrantResults { get; set; }
	}
}
