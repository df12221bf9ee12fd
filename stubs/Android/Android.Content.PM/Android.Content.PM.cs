// Stand-in for Android.Content.PM (Mono.Android): the package manager of the stand-in device and its enums.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
        User = 2,
        Behind = 3,
        Sensor = 4,
        Nosensor = 5,
        SensorLandscape = 6,
        SensorPortrait = 7,
        FullSensor = 10,
        Locked = 14
    }

    [Flags]
    public enum ConfigChanges
    {
        Mcc = 0x1,
        Mnc = 0x2,
        Locale = 0x4,
        Touchscreen = 0x8,
        Keyboard = 0x10,
        KeyboardHidden = 0x20,
        Navigation = 0x40,
        Orientation = 0x80,
        ScreenLayout = 0x100,
        UiMode = 0x200,
        ScreenSize = 0x400,
        SmallestScreenSize = 0x800,
        Density = 0x1000,
        LayoutDirection = 0x2000,
        FontScale = 0x40000000
    }

    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 0x1,
        Receivers = 0x2,
        Services = 0x4,
        Providers = 0x8,
        Instrumentation = 0x10,
        Signatures = 0x40,
        MetaData = 0x80,
        MatchDefaultOnly = 0x10000,
        MatchAll = 0x20000
    }

    public partial class PackageItemInfo : Java.Lang.Object
    {
        public string Name { get; set; }
        public string PackageName { get; set; }
    }

    public partial class ApplicationInfo : PackageItemInfo
    {
        public string SourceDir { get; set; }
        public Android.OS.Bundle MetaData { get; set; }
        public string DataDir { get; set; }
    }

    public partial class ComponentInfo : PackageItemInfo
    {
        public ApplicationInfo ApplicationInfo { get; set; }
    }

    public partial class ActivityInfo : ComponentInfo
    {
    }

    public partial class ResolveInfo : Java.Lang.Object
    {
        public ActivityInfo ActivityInfo { get; set; }
    }

    public partial class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
        public long FirstInstallTime { get; set; }
        public long LastUpdateTime { get; set; }
        public ApplicationInfo ApplicationInfo { get; set; }
    }

    public partial class PackageManager : Java.Lang.Object
    {
        // The installed app's version; taken from the app's assembly unless the host sets them.
        public static string AppVersionName;
        public static int? AppVersionCode;

        /// <summary>
        /// Both install times are the moment this type is initialized in the process, not real
        /// install records.
        /// </summary>
        private static readonly long InstallTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        public virtual PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            // Any package but the app's own throws NameNotFoundException.
            if (packageName != (Android.App.Application.Context?.PackageName ?? Context.DefaultPackageName))
            {
                throw new NameNotFoundException(packageName);
            }
            Version version = (Android.App.Application.Context?.GetType().Assembly ?? Assembly.GetEntryAssembly())?.GetName().Version ?? new Version(1, 0);
            return new PackageInfo
            {
                PackageName = packageName,
                VersionName = AppVersionName ?? version.ToString(3),
                VersionCode = AppVersionCode ?? Math.Max(1, version.Major * 10000 + version.Minor * 100 + Math.Max(0, version.Build)),
                FirstInstallTime = InstallTime,
                LastUpdateTime = InstallTime,
                ApplicationInfo = GetApplicationInfo(packageName, flags)
            };
        }

        public virtual ApplicationInfo GetApplicationInfo(string packageName, PackageInfoFlags flags)
        {
            // Never throws for an unknown package name, unlike Android, and MetaData stays null
            // even when the MetaData flag is passed.
            return new ApplicationInfo
            {
                PackageName = packageName,
                Name = Android.App.Application.Context?.GetType().FullName,
                SourceDir = (Android.App.Application.Context?.GetType().Assembly ?? Assembly.GetEntryAssembly())?.Location,
                DataDir = Context.DataDirectory
            };
        }

        // The stand-in device has a phone's dialer (tel: links), a camera and a file picker (the Device's `pick FILE`), and no other app: otherwise only the app's own activities answer.
        public virtual IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags)
        {
            List<ResolveInfo> found = new List<ResolveInfo>();
            if (intent?.Component != null)
            {
                found.Add(new ResolveInfo { ActivityInfo = new ActivityInfo { Name = intent.Component.ClassName, PackageName = intent.Component.PackageName } });
            }
            else if (intent?.Data?.Scheme == "tel" && (intent.Action == Intent.ActionDial || intent.Action == Intent.ActionCall))
            {
                found.Add(new ResolveInfo { ActivityInfo = new ActivityInfo { Name = "com.android.dialer.DialtactsActivity", PackageName = "com.android.dialer" } });
            }
            else if (IsPick(intent))
            {
                found.Add(new ResolveInfo { ActivityInfo = new ActivityInfo { Name = "device.Picker", PackageName = "device" } });
            }
            return found;
        }

        // A camera, gallery or file request (a chooser's too), which the device answers with a file.
        public static bool IsPick(Intent intent)
        {
            if (intent?.Action == Intent.ActionChooser)
            {
                intent = intent.GetParcelableExtra(Intent.ExtraIntent) as Intent;
            }
            string action = intent?.Action;
            return action == Android.Provider.MediaStore.ActionImageCapture || action == Intent.ActionGetContent;
        }

        public virtual ResolveInfo ResolveActivity(Intent intent, PackageInfoFlags flags)
        {
            IList<ResolveInfo> found = QueryIntentActivities(intent, flags);
            return found.Count == 0 ? null : found[0];
        }

        /// <summary>
        /// Always true, whatever the feature; on Android only features the device has give true.
        /// </summary>
        public virtual bool HasSystemFeature(string name) => true;

        public partial class NameNotFoundException : Android.Util.AndroidException
        {
            public NameNotFoundException() { }
            public NameNotFoundException(string name) : base(name) { }
        }
    }
}
