// Stand-in for Android.Content.Context and ContextWrapper (Mono.Android).
using System;
using System.Collections.Generic;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;

namespace Android.Content
{
    public abstract partial class Context : Java.Lang.Object
    {
        public const string LayoutInflaterService = "layout_inflater";
        public const string PowerService = "power";
        public const string KeyguardService = "keyguard";
        public const string ConnectivityService = "connectivity";
        public const string FingerprintService = "fingerprint";
        public const string InputMethodService = "input_method";
        public const string LocationService = "location";
        public const string NotificationService = "notification";
        public const string WindowService = "window";
        public const string TelephonyService = "phone";
        public const string ClipboardService = "clipboard";
        public const string AudioService = "audio";
        public const string VibratorService = "vibrator";
        public const string SensorService = "sensor";

        public const string DefaultPackageName = "com.zendenix.mobile";

        // The framework class behind each service name: made on first request, by its (Context) or parameterless constructor.
        private static readonly Dictionary<string, string> ServiceTypes = new Dictionary<string, string>
        {
            { LayoutInflaterService, "Android.Views.LayoutInflater" },
            { PowerService, "Android.OS.PowerManager" },
            { KeyguardService, "Android.App.KeyguardManager" },
            { ConnectivityService, "Android.Net.ConnectivityManager" },
            { FingerprintService, "Android.Hardware.Fingerprints.FingerprintManager" },
            { InputMethodService, "Android.Views.InputMethods.InputMethodManager" },
            { LocationService, "Android.Locations.LocationManager" },
            { NotificationService, "Android.App.NotificationManager" },
            { WindowService, "Android.Views.IWindowManager" },
            { TelephonyService, "Android.Telephony.TelephonyManager" },
            { ClipboardService, "Android.Content.ClipboardManager" },
            { AudioService, "Android.Media.AudioManager" },
            { VibratorService, "Android.OS.Vibrator" },
            { SensorService, "Android.Hardware.SensorManager" }
        };

        private static readonly Dictionary<string, Java.Lang.Object> SharedServices = new Dictionary<string, Java.Lang.Object>();
        private static readonly Resources SharedResources = new Resources();
        private static readonly PackageManager SharedPackageManager = new PackageManager();
        private static readonly ContentResolver SharedContentResolver = new ContentResolver();
        private readonly Dictionary<string, Java.Lang.Object> ownServices = new Dictionary<string, Java.Lang.Object>();
        private Resources.Theme theme;

        protected Context() { }

        protected Context(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        // Hook for the host: answers GetSystemService before the defaults (return null to fall through).
        public static Func<Context, string, Java.Lang.Object> SystemServiceOverride;

        public virtual Resources Resources => SharedResources;
        public virtual Resources.Theme Theme => theme ??= new Resources.Theme(Resources);
        public virtual PackageManager PackageManager => SharedPackageManager;
        public virtual string PackageName => DefaultPackageName;
        public virtual ContentResolver ContentResolver => SharedContentResolver;
        public virtual AssetManager Assets { get; } = new AssetManager();
        public virtual Looper MainLooper => Looper.MainLooper;
        public virtual ApplicationInfo ApplicationInfo => PackageManager.GetApplicationInfo(PackageName, 0);

        // The device's data folder: ZENDENIX_DEVICE_DATA, else a folder under the temp dir.
        public static string DataDirectory
        {
            get
            {
                string path = System.Environment.GetEnvironmentVariable("ZENDENIX_DEVICE_DATA");
                if (string.IsNullOrEmpty(path))
                {
                    path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "zendenix-device");
                }
                System.IO.Directory.CreateDirectory(path);
                return path;
            }
        }

        public virtual Java.IO.File DataDir => Folder("data");
        public virtual Java.IO.File FilesDir => Folder("files");
        public virtual Java.IO.File CacheDir => Folder("cache");
        public virtual Java.IO.File ExternalCacheDir => Folder("external/cache");

        public virtual Java.IO.File GetExternalFilesDir(string type) => Folder(type == null ? "external/files" : "external/files/" + type);

        public virtual Java.IO.File GetDir(string name, FileCreationMode mode) => Folder("app_" + name);

        private static Java.IO.File Folder(string relative)
        {
            string path = System.IO.Path.Combine(DataDirectory, relative);
            System.IO.Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            return SharedPreferences.Open(System.IO.Path.Combine(Folder("shared_prefs").Path, name + ".xml"));
        }

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            Java.Lang.Object service = SystemServiceOverride?.Invoke(this, name);
            if (service != null || name == null)
            {
                return service;
            }
            if (name == LayoutInflaterService)
            {
                lock (ownServices)
                {
                    if (!ownServices.TryGetValue(name, out service))
                    {
                        service = CreateService(name, this);
                        ownServices[name] = service;
                    }
                    return service;
                }
            }
            lock (SharedServices)
            {
                if (!SharedServices.TryGetValue(name, out service))
                {
                    service = CreateService(name, Android.App.Application.Context ?? this);
                    SharedServices[name] = service;
                }
                return service;
            }
        }

        private static Java.Lang.Object CreateService(string name, Context context)
        {
            if (!ServiceTypes.TryGetValue(name, out string typeName))
            {
                return null;
            }
            Type type = typeof(Context).Assembly.GetType(typeName);
            if (type == null || type.IsAbstract)
            {
                return null;
            }
            const System.Reflection.BindingFlags Flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
            System.Reflection.ConstructorInfo withContext = type.GetConstructor(Flags, null, new[] { typeof(Context) }, null);
            if (withContext != null)
            {
                return (Java.Lang.Object)withContext.Invoke(new object[] { context });
            }
            System.Reflection.ConstructorInfo plain = type.GetConstructor(Flags, null, Type.EmptyTypes, null);
            return plain == null ? null : (Java.Lang.Object)plain.Invoke(null);
        }

        public string GetString(int resId) => Resources.GetString(resId);
        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);
        public string GetText(int resId) => Resources.GetText(resId);
        public Java.Lang.ICharSequence GetTextFormatted(int resId) => Resources.GetTextFormatted(resId);
        public int GetColor(int id) => Resources.GetColor(id);
        public ColorStateList GetColorStateList(int id) => Resources.GetColorList(id);
        public Android.Graphics.Drawables.Drawable GetDrawable(int id) => Resources.GetDrawable(id);

        /// <summary>
        /// Values come only from attributes in the set whose names match the requested ones. Theme
        /// and style defaults are not consulted, unlike Android, and a null set leaves every value
        /// null.
        /// </summary>
        public TypedArray ObtainStyledAttributes(Android.Util.IAttributeSet set, int[] attrs)
        {
            string[] values = new string[attrs?.Length ?? 0];
            if (set != null && attrs != null)
            {
                for (int i = 0; i < attrs.Length; i++)
                {
                    string name = ResourceValues.GetResourceName(attrs[i]);
                    if (name == null)
                    {
                        continue;
                    }
                    string attribute = name.Substring(name.LastIndexOf('/') + 1);
                    for (int j = 0; j < set.AttributeCount; j++)
                    {
                        string setName = set.GetAttributeName(j);
                        if (setName == attribute || setName.EndsWith(":" + attribute, StringComparison.Ordinal))
                        {
                            values[i] = set.GetAttributeValue(j);
                        }
                    }
                }
            }
            return new TypedArray(values, Resources.DisplayMetrics);
        }

        public virtual void StartActivity(Intent intent)
        {
            Android.App.DeviceHooks.RequestStartActivity(this, intent, -1);
        }

        public virtual void StartActivity(Type type) => StartActivity(new Intent(this, type));

        public virtual ComponentName StartService(Intent service) => Android.App.Service.Start(this, service);

        public virtual bool StopService(Intent service) => Android.App.Service.Stop(service);

        /// <summary>
        /// The flags are not passed on, so AutoCreate and the others change nothing, unlike
        /// Android.
        /// </summary>
        public virtual bool BindService(Intent service, IServiceConnection conn, Bind flags) => Android.App.Service.BindTo(this, service, conn);

        public virtual void UnbindService(IServiceConnection conn) => Android.App.Service.Unbind(conn);

        public virtual void SendBroadcast(Intent intent) => BroadcastReceiver.Send(this, intent);

        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            BroadcastReceiver.Register(this, receiver, filter);
            // Always returns null, where Android returns the first matching sticky broadcast, if
            // there is one.
            return null;
        }

        public virtual void UnregisterReceiver(BroadcastReceiver receiver) => BroadcastReceiver.Unregister(receiver);

        // The stand-in device grants what the manifest asks for.
        public virtual Permission CheckSelfPermission(string permission) => Permission.Granted;

        /// <summary>
        /// Grants nothing, unlike Android.
        /// </summary>
        public virtual void GrantUriPermission(string toPackage, Android.Net.Uri uri, ActivityFlags modeFlags) { }

        /// <summary>
        /// Does nothing, so Theme keeps whatever it first resolved to; Android applies the given
        /// style resource.
        /// </summary>
        public virtual void SetTheme(int resid) { }
    }

    public partial class ContextWrapper : Context
    {
        public ContextWrapper(Context @base) { BaseContext = @base; }

        protected ContextWrapper(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Context BaseContext { get; private set; }

        /// <summary>
        /// Overwrites any base already set, where Android throws IllegalStateException once a base
        /// context is set.
        /// </summary>
        protected void AttachBaseContext(Context @base) { BaseContext = @base; }
    }

    public enum FileCreationMode
    {
        Private = 0,
        WorldReadable = 1,
        WorldWriteable = 2,
        Append = 32768,
        MultiProcess = 4
    }

    [Flags]
    public enum Bind
    {
        None = 0,
        AutoCreate = 1,
        DebugUnbind = 2,
        NotForeground = 4
    }
}
