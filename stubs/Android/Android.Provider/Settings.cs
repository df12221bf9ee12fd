// Stand-in for Android.Provider.Settings (Mono.Android): the system settings of a fresh device.
// Nothing has been set but the device id, so a setting reads as the caller's default.
using Android.Content;

namespace Android.Provider
{
    public sealed partial class Settings : Java.Lang.Object
    {
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";

        public sealed partial class Global : Java.Lang.Object
        {
            public const string AirplaneModeOn = "airplane_mode_on";

            public static int GetInt(ContentResolver cr, string name, int def) => def;
        }

        public sealed partial class System : Java.Lang.Object
        {
            public const string AccelerometerRotation = "accelerometer_rotation";

            public static int GetInt(ContentResolver cr, string name, int def) => def;
        }

        public sealed partial class Secure : Java.Lang.Object
        {
            public const string AndroidId = "android_id";

            // The device id: 64 bits in hex, derived from this machine and user, as Android makes one per device.
            public static string GetString(ContentResolver cr, string name)
            {
                if (name != AndroidId)
                {
                    return null;
                }
                string seed = global::System.Environment.MachineName + "/" + global::System.Environment.UserName;
                var hash = global::System.Security.Cryptography.SHA256.HashData(global::System.Text.Encoding.UTF8.GetBytes(seed));
                return global::System.Convert.ToHexString(hash, 0, 8).ToLowerInvariant();
            }
        }
    }
}
