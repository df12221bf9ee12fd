/*
 * Exposes facts about the installed app package: version name and code, a build string for
 * display, the install date and a build date read from the APK file. The Lazy-backed values are
 * computed once per process and fall back to DateTime.MinValue or int.MaxValue on failure, and the
 * fallback is cached too. VersionName and PackageName are read again on every access.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Java.Util.Zip;
using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
    public static class PackageHelper
	{
        /// <summary>
        /// The build date is the modification time of the classes.dex entry inside the installed
        /// APK. It needs a current activity; any failure, including having no activity, gives
        /// DateTime.MinValue for the rest of the process.
        /// </summary>
        private static Lazy<DateTime> apkBuildDate = new Lazy<DateTime>(() =>
        {
            ActivityBase activity = ApplicationContext.Activity;
            ZipFile zipFile = null;

            try
            {
                zipFile = new ZipFile(activity.PackageManager.GetApplicationInfo(activity.PackageName, 0).SourceDir);
                return zipFile.GetEntry("classes.dex").Time.FromEpochTime();
            }
            catch
            {
                return DateTime.MinValue;
            }
            finally
            {
                // Closed in finally so the APK file handle is released on both the success and the
                // failure path.
                if (zipFile != null)
                    zipFile.Close();
            }
        });

        public static DateTime ApkBuildDate => apkBuildDate.Value;


        /// <summary>
        /// For example, version 1.2.3 with code 45 gives "v1.2.3 (45) - " followed by the API
        /// environment, which is left empty when there are no settings.
        /// </summary>
        public static string BuildInformation =>
            $"v{VersionName} ({VersionCode}) - {AuthContext.Settings?.ApiEnvironment}";

        public static string PackageName => Application.Context.PackageName;

        /// <summary>
        /// Returns the android app's device-friendly version string. Prefer this value over VersionCode.
        /// </summary>
        public static string VersionName => Application.Context.PackageManager.GetPackageInfo(PackageName, new PackageInfoFlags()).VersionName;

        /// <summary>
        /// Returns the android app's device-specific version number. Use VersionName instead.
        /// </summary>
        private static Lazy<int> versionCode = new Lazy<int>(() =>
        {
            Context context = Application.Context;
            if (context == null)
                return int.MaxValue;

            try
            {
                return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionCode;
            }
            catch
            {
                return int.MaxValue;
            }
        });

        /// <summary>
        /// Use VersionName
        /// </summary>
        public static int VersionCode => versionCode.Value;

        private static Lazy<DateTime> installDate = new Lazy<DateTime>(() =>
        {
            Context context = Application.Context;
            if (context == null)
                return DateTime.MinValue;

            try
            {
                return context.PackageManager.GetPackageInfo(context.PackageName, 0).FirstInstallTime.FromEpochTime();
            }
            catch
            {
                return DateTime.MinValue;
            }
        });

        /// <summary>
        /// Returns the date that the app was first installed by the user.
        /// </summary>
        public static DateTime InstallDate => installDate.Value;
    }
}
