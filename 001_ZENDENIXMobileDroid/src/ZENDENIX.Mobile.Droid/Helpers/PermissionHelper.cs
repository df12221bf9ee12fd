/*
 * Checks Android runtime permissions and requests any that are missing, for either an activity or
 * a fragment. Each overload fills in the current activity, wraps a single permission into an
 * array, or turns a rationale string resource ID into text, then forwards to one of two core
 * methods. True means every permission is already granted. False means a request or rationale
 * dialog was started, or the request was left out. The result then arrives later in the permission
 * result callback under the given request code, where VerifyPermissions can check it.
 */
using System.Linq;

using Android.Content.PM;
using Android.Runtime;
using Android.App;
using Android.Content;

using ZENDENIX.Mobile.Droid.Activities;

using AndroidX.Core.Content;
using AndroidX.Core.App;
using AndroidX.Legacy.App;

using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using Permission = Android.Content.PM.Permission;

namespace ZENDENIX.Mobile.Droid
{
    public static class PermissionHelper
    {
        #region Activity

        /// <summary>
        /// A resource ID of 0 or less means no rationale; otherwise the string is loaded from the
        /// application context.
        /// </summary>
        public static bool Check(string permission, int requestCode, int rationaleResourceId = 0, bool requestPermissions = true)
        {
            return Check(ApplicationContext.Activity,
                         permission,
                         requestCode,
                         rationaleResourceId > 0 ? Application.Context.GetString(rationaleResourceId) : null,
                         requestPermissions);
        }

        public static bool Check(string[] permissions, int requestCode, int rationaleResourceId = 0, bool requestPermissions = true)
        {
            return Check(ApplicationContext.Activity,
                         permissions,
                         requestCode,
                         rationaleResourceId > 0 ? Application.Context.GetString(rationaleResourceId) : null,
                         requestPermissions);

        }

        public static bool Check(string permission, int requestCode, string rationale = null, bool requestPermissions = true)
        {
            return Check(ApplicationContext.Activity, permission, requestCode, rationale, requestPermissions);
        }

        public static bool Check(Activity activity, string[] permissions, int requestCode, int rationaleResourceId = 0, bool requestPermissions = true)
        {
            return Check(activity,
                         permissions,
                         requestCode,
                         rationaleResourceId > 0 ? Application.Context.GetString(rationaleResourceId) : null,
                         requestPermissions);
        }

        public static bool Check(Activity activity, string permission, int requestCode, string rationale = null, bool requestPermissions = true)
        {
            return Check(activity, new[] { permission }, requestCode, rationale, requestPermissions);
        }

        /// <summary>
        /// Below API 23, permissions are granted at install time, so the method returns true
        /// without checking. Example: for two permissions, one denied and previously refused by the
        /// user, a non-empty rationale shows a dialog whose button sends the request, and the
        /// method returns false. This rationale dialog appears even when requestPermissions is
        /// false. Without a rationale, the request is posted to the UI thread only if
        /// requestPermissions is true.
        /// </summary>
        public static bool Check(Activity activity, string[] permissions, int requestCode, string rationale, bool requestPermissions = true)
        {
            if (DeviceHelper.OSFlavor >= Android.OS.BuildVersionCodes.M && permissions.Any(p => ContextCompat.CheckSelfPermission(activity, p) != Permission.Granted))
            {
                if (!string.IsNullOrEmpty(rationale) && permissions.Any(p => activity.ShouldShowRequestPermissionRationale(p)))
                {
                    // The dialog has no negative button and ignores taps outside it, so its only
                    // button is the positive one, which sends the request.
                    activity.CustomDialogBuilder()
                        .Show(new NotificationArgs
                        {
                            PositiveAction = () => ActivityCompat.RequestPermissions(activity, permissions, requestCode),
                            Message = rationale,
                            HideNegativeButton = true,
                            CancelOnTouchOutside = false
                        });

                    return false;
                }

                if (requestPermissions)
                {
                    activity.RunOnUi(() => ActivityCompat.RequestPermissions(activity, permissions, requestCode));
                }

                return false;
            }

            return true;
        }

        #endregion

        #region Fragment

        public static bool Check(Fragment fragment, string permission, int requestCode, int rationaleResourceId = 0, bool requestPermissions = true)
        {
            return Check(fragment,
                         new[] { permission },
                         requestCode,
                         rationaleResourceId > 0 ? Application.Context.GetString(rationaleResourceId) : null,
                         requestPermissions);
        }

        public static bool Check(Fragment fragment, string permission, int requestCode, string rationale = null, bool requestPermissions = true)
        {
            return Check(fragment, new[] { permission }, requestCode, rationale, requestPermissions);
        }

        public static bool Check(Fragment fragment, string[] permissions, int requestCode, int rationaleResourceId = 0, bool requestPermissions = true)
        {
            return Check(fragment,
                         permissions,
                         requestCode,
                         rationaleResourceId > 0 ? Application.Context.GetString(rationaleResourceId) : null,
                         requestPermissions);
        }

        /// <summary>
        /// Same checks as the activity version, with two differences: the rationale dialog is only
        /// considered when requestPermissions is true, and the request goes through FragmentCompat
        /// so the result is delivered to the fragment. Permission state is checked against the
        /// fragment's activity, so the fragment must be attached.
        /// </summary>
        public static bool Check(Fragment fragment, string[] permissions, int requestCode, string rationale = null, bool requestPermissions = true)
        {
            if (DeviceHelper.OSFlavor >= Android.OS.BuildVersionCodes.M && permissions.Any(p => ContextCompat.CheckSelfPermission(fragment.Activity, p) != Permission.Granted))
            {
                if (requestPermissions)
                {
                    if (!string.IsNullOrEmpty(rationale) && permissions.Any(p => fragment.ShouldShowRequestPermissionRationale(p)))
                    {
                        fragment.Activity.CustomDialogBuilder()
                           .Show(new NotificationArgs
                           {
                               PositiveAction = () => FragmentCompat.RequestPermissions(fragment, permissions, requestCode),
                               Message = rationale,
                               HideNegativeButton = true,
                               CancelOnTouchOutside = false
                           });

                        return false;
                    }

                    FragmentCompat.RequestPermissions(fragment, permissions, requestCode);
                }

                return false;
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Takes the grant results from a permission callback. An empty array, which Android
        /// delivers when the request was interrupted, returns false; otherwise every entry must be
        /// Granted. Example: [Granted, Denied] returns false at the second entry.
        /// </summary>
        public static bool VerifyPermissions(Permission[] permissions)
        {
            if (permissions.Length < 1)
            {
                return false;
            }

            foreach (var permission in permissions)
            {
                if (permission != Permission.Granted)
                {
                    return false;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Process-wide static slots with public setters. Nothing here clears them, so each value stays
    /// until it is overwritten.
    /// </summary>
    public static class PermissionRequestData
    {
        public static string PhoneNumber
        {
            get; set;
        }

        public static ReportBaseViewModel Report
        {
            get; set;
        }

        public static string PropertyAddress
        {
            get; set;
        }

        public static string PlatMapUrl
        {
            get; set;
        }

    }
}
