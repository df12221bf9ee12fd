/*
 * Reads device identity and state from Android build properties and system services. The display
 * name and hashed device id are computed lazily on first read and then reused; the other
 * properties query the platform on every access.
 */
using System;
using System.Threading;
using Android.OS;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
    public static class DeviceHelper
    {
        /// <summary>
        /// PublicationOnly lets concurrent first readers each run the factory and keeps the first
        /// result. A thrown exception is not cached, so the next read tries again.
        /// </summary>
        private static Lazy<string> deviceNameGenerator = new Lazy<string>(() =>
        {
            var manufacturer = Build.Manufacturer;
            var model = Build.Model;

            // When the model string already starts with the manufacturer (culture-sensitive
            // comparison), only the model is returned, so the maker is not repeated.
            if (model.StartsWith(manufacturer, StringComparison.CurrentCulture))
            {
                return model.Capitalize();
            }
            return $"{manufacturer.Capitalize()} {model}";
        }, LazyThreadSafetyMode.PublicationOnly);

        private static Lazy<string> deviceUUIDGenerator = new Lazy<string>(() =>
        {
            var androidId = Android.Provider.Settings.Secure.GetString(Android.App.Application.Context.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
            // Hashes the UTF-8 Android ID with SHA-256 and keeps only the first four bytes as a
            // signed Int32, so the id is a decimal string that can be negative.
            return System.BitConverter.ToInt32(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(androidId.EnsureNotNull())), 0).ToString();
        }, LazyThreadSafetyMode.PublicationOnly);

        public static string DeviceName => deviceNameGenerator.Value;

        public static string DeviceId => deviceUUIDGenerator.Value;

        public static string ModelName => Build.Model;

        public static string OSVersion => Build.VERSION.Release;

        public static BuildVersionCodes OSFlavor => Build.VERSION.SdkInt;

        public static bool IsEmulator => Build.Product.Contains("sdk") || Build.Product.Contains("vbox");

        public static bool IsSecured
        {
            get
            {
                var activity = ApplicationContext.Activity;

                // With no current activity, the device is reported as not secured.
                if (activity == null)
                    return false;
                var keyguardManager = (Android.App.KeyguardManager)activity.GetSystemService(Android.Content.Context.KeyguardService);

                if (keyguardManager == null)
                    return false;

                return keyguardManager.IsKeyguardSecure;
            }
        }
    }
}
