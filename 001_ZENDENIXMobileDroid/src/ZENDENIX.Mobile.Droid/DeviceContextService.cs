/*
 * Answers device questions for shared code by passing through to Android helper classes: identity,
 * OS, model, screen format and density, connectivity, app version and lock-screen security.
 */
using Android.Content;
using Android.Content.PM;
using Android.Telephony;

using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

using ActivityCompat = AndroidX.Core.App.ActivityCompat;

namespace ZENDENIX.Mobile.Droid
{
    public class DeviceContextService : IDeviceContextService
    {
        public string DeviceId
        {
            get
            {
                return DeviceHelper.DeviceId;
            }
        }
        public string DeviceName
        {
            get
            {
                return DeviceHelper.DeviceName;
            }
        }
        public MobileDeviceFormat Format
        {
            get
            {
                // Any device that the screen helper does not report as a tablet counts as a phone.
                if (!ScreenHelper.IsTablet)
                    return MobileDeviceFormat.Phone;
                return MobileDeviceFormat.Tablet;
            }
        }

        public string OSName
        {
            get
            {
                return "Android";
            }
        }
        public string OSVersion
        {
            get
            {
                return DeviceHelper.OSVersion;
            }
        }
        public string ModelName
        {
            get
            {
                return DeviceHelper.ModelName;
            }
        }
        public float DisplayDensity
        {
            get
            {
                return ScreenHelper.GetDisplayDensity();
            }
        }
        public bool IsOnline
        {
            get
            {
                // Blocks the calling thread until the asynchronous connectivity check finishes.
                return NetworkHelper.IsOnlineAsync(true).Result;
            }
        }

        public DeviceViewModel GetDevice()
        {
            // IsLinked is true whenever the stored access token has not expired.
            return new DeviceViewModel
            {
                DeviceId = DeviceId,
                DeviceName = DeviceName,
                IsLinked = !AuthContext.IsAccessTokenExpired,
            };
        }

        public string AppVersion
        {
            get
            {
                // Joins the version name and code, so name 2.3 with code 45 gives "2.3 (45)".
                return "{0} ({1})".WithFormat(PackageHelper.VersionName, PackageHelper.VersionCode);
            }
        }

        public bool IsDeviceSecure
        {
            get
            {
                return DeviceHelper.IsSecured;
            }
        }
    }
}
