// Stand-in for Android.Content.Intent, ComponentName and ActivityFlags (Mono.Android).
using System;
using System.Collections.Generic;
using Android.OS;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        GrantWriteUriPermission = 0x2,
        NoHistory = 0x40000000,
        SingleTop = 0x20000000,
        NewTask = 0x10000000,
        MultipleTask = 0x8000000,
        ClearTop = 0x4000000,
        ForwardResult = 0x2000000,
        PreviousIsTop = 0x1000000,
        ExcludeFromRecents = 0x800000,
        BroughtToFront = 0x400000,
        ReorderToFront = 0x20000,
        NoAnimation = 0x10000,
        ClearTask = 0x8000
    }

    public sealed partial class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls)
        {
            PackageName = pkg;
            ClassName = cls;
        }

        /// <summary>
        /// A null context falls back to Context.DefaultPackageName in this stub, whereas Android
        /// throws on a null context.
        /// </summary>
        public ComponentName(Context pkg, Type cls) : this(pkg?.PackageName ?? Context.DefaultPackageName, cls.FullName)
        {
            Type = cls;
        }

        public string PackageName { get; }
        public string ClassName { get; }
        /// <summary>
        /// This stub always gives the full class name. Android shortens it to a leading dot when
        /// the class name starts with the package name, as .MainActivity.
        /// </summary>
        public string ShortClassName => ClassName;

        // The stand-in's own addition: the .NET type of the component when it is known.
        public Type Type { get; }

        public string FlattenToString() => PackageName + "/" + ClassName;
        public override string ToString() => "ComponentInfo{" + FlattenToString() + "}";
    }

    public partial class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionCall = "android.intent.action.CALL";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionPick = "android.intent.action.PICK";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ActionEdit = "android.intent.action.EDIT";
        public const string ActionInsert = "android.intent.action.INSERT";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraTitle = "android.intent.extra.TITLE";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraAllowMultiple = "android.intent.extra.ALLOW_MULTIPLE";

        private Bundle extras;
        private readonly List<string> categories = new List<string>();

        public Intent() { }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Context packageContext, Type type)
        {
            SetClass(packageContext, type);
        }

        public Intent(string action, Android.Net.Uri uri, Context packageContext, Type type) : this(packageContext, type)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Intent o)
        {
            if (o == null)
            {
                return;
            }
            Action = o.Action;
            Data = o.Data;
            Type = o.Type;
            Component = o.Component;
            Package = o.Package;
            Flags = o.Flags;
            ClipData = o.ClipData;
            categories.AddRange(o.categories);
            if (o.extras != null)
            {
                extras = new Bundle(o.extras);
            }
        }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string DataString => Data?.ToString();
        public string Type { get; set; }
        public string Package { get; set; }
        public ComponentName Component { get; set; }
        public ActivityFlags Flags { get; set; }
        public ClipData ClipData { get; set; }
        public ICollection<string> Categories => categories.Count == 0 ? null : categories;

        // A copy of the extras (null when there are none), as Android's getExtras().
        public Bundle Extras => extras == null ? null : new Bundle(extras);

        // The .NET type of the target activity or service, when set by class.
        public Type TargetType => Component?.Type;

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            Type = null;
            return this;
        }

        public Intent SetType(string type)
        {
            Type = type;
            Data = null;
            return this;
        }

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public Intent SetClass(Context packageContext, Type type)
        {
            Component = new ComponentName(packageContext, type);
            return this;
        }

        public Intent SetComponent(ComponentName component)
        {
            Component = component;
            return this;
        }

        public Intent SetPackage(string packageName)
        {
            Package = packageName;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent AddCategory(string category)
        {
            if (!categories.Contains(category))
            {
                categories.Add(category);
            }
            return this;
        }

        public bool HasCategory(string category) => categories.Contains(category);

        /// <summary>
        /// This stub sets only the action, the target and the title. Android also moves the
        /// target's URI grant flags and its ClipData onto the chooser, so the grants reach the app
        /// the user picks.
        /// </summary>
        public static Intent CreateChooser(Intent target, string title)
        {
            Intent chooser = new Intent(ActionChooser);
            chooser.PutExtra(ExtraIntent, target);
            if (title != null)
            {
                chooser.PutExtra(ExtraTitle, title);
            }
            return chooser;
        }

        public static Intent CreateChooser(Intent target, Java.Lang.ICharSequence title) => CreateChooser(target, title?.ToString());

        private Bundle Writable => extras ??= new Bundle();

        public bool HasExtra(string name) => extras != null && extras.ContainsKey(name);
        public bool HasExtras => extras != null && !extras.IsEmpty;

        public Intent PutExtra(string name, string value) { Writable.PutString(name, value); return this; }
        public Intent PutExtra(string name, int value) { Writable.PutInt(name, value); return this; }
        public Intent PutExtra(string name, long value) { Writable.PutLong(name, value); return this; }
        public Intent PutExtra(string name, bool value) { Writable.PutBoolean(name, value); return this; }
        public Intent PutExtra(string name, double value) { Writable.PutDouble(name, value); return this; }
        public Intent PutExtra(string name, float value) { Writable.PutFloat(name, value); return this; }
        public Intent PutExtra(string name, Bundle value) { Writable.PutBundle(name, value); return this; }
        public Intent PutExtra(string name, IParcelable value) { Writable.PutParcelable(name, value); return this; }
        public Intent PutExtra(string name, Java.IO.ISerializable value) { Writable.PutSerializable(name, value); return this; }
        public Intent PutExtra(string name, string[] value) { Writable.PutStringArray(name, value); return this; }
        public Intent PutExtra(string name, int[] value) { Writable.PutIntArray(name, value); return this; }
        public Intent PutStringArrayListExtra(string name, IList<string> value) { Writable.PutStringArrayList(name, value); return this; }

        public Intent PutExtras(Bundle extrasToAdd)
        {
            if (extrasToAdd != null)
            {
                Writable.PutAll(extrasToAdd);
            }
            return this;
        }

        public Intent PutExtras(Intent src)
        {
            if (src?.extras != null)
            {
                Writable.PutAll(src.extras);
            }
            return this;
        }

        public void RemoveExtra(string name) { extras?.Remove(name); }

        public string GetStringExtra(string name) => extras?.GetString(name);
        public int GetIntExtra(string name, int defaultValue) => extras == null ? defaultValue : extras.GetInt(name, defaultValue);
        public long GetLongExtra(string name, long defaultValue) => extras == null ? defaultValue : extras.GetLong(name, defaultValue);
        public bool GetBooleanExtra(string name, bool defaultValue) => extras == null ? defaultValue : extras.GetBoolean(name, defaultValue);
        public double GetDoubleExtra(string name, double defaultValue) => extras == null ? defaultValue : extras.GetDouble(name, defaultValue);
        public float GetFloatExtra(string name, float defaultValue) => extras == null ? defaultValue : extras.GetFloat(name, defaultValue);
        public Bundle GetBundleExtra(string name) => extras?.GetBundle(name);
        public Java.Lang.Object GetParcelableExtra(string name) => extras?.GetParcelable(name);
        public Java.IO.ISerializable GetSerializableExtra(string name) => extras?.GetSerializable(name);
        public string[] GetStringArrayExtra(string name) => extras?.GetStringArray(name);
        public IList<string> GetStringArrayListExtra(string name) => extras?.GetStringArrayList(name);

        public override string ToString()
        {
            return "Intent { " + (Action != null ? "act=" + Action + " " : string.Empty)
                + (Data != null ? "dat=" + Data + " " : string.Empty)
                + (Type != null ? "typ=" + Type + " " : string.Empty)
                + (Component != null ? "cmp=" + Component.FlattenToString() + " " : string.Empty)
                + (extras != null ? "(has extras) " : string.Empty) + "}";
        }
    }

    public partial class ActivityNotFoundException : Java.Lang.RuntimeException
    {
        public ActivityNotFoundException() { }
        public ActivityNotFoundException(string message) : base(message) { }
    }

    public partial class ClipData : Java.Lang.Object
    {
        private readonly List<Item> items = new List<Item>();

        /// <summary>
        /// This stub ignores the MIME types, whereas Android keeps them in the clip's description.
        /// </summary>
        public ClipData(string label, string[] mimeTypes, Item item)
        {
            Label = label;
            items.Add(item);
        }

        public string Label { get; }
        public int ItemCount => items.Count;
        public Item GetItemAt(int index) => items[index];
        public void AddItem(Item item) { items.Add(item); }

        public partial class Item : Java.Lang.Object
        {
            public Item(string text) { Text = text; }
            public Item(Android.Net.Uri uri) { Uri = uri; }
            public string Text { get; }
            public Android.Net.Uri Uri { get; }
        }
    }
}
