// Stand-in for Android.Content dialog interfaces, broadcast receivers, intent filters, service
// connections, the content resolver and content provider operations (Mono.Android).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;

namespace Android.Content
{
    public partial interface IDialogInterface : Android.Runtime.IJavaObject
    {
        void Cancel();
        void Dismiss();
    }

    public partial interface IDialogInterfaceOnClickListener : Android.Runtime.IJavaObject
    {
        void OnClick(IDialogInterface dialog, int which);
    }

    public partial interface IDialogInterfaceOnCancelListener : Android.Runtime.IJavaObject
    {
        void OnCancel(IDialogInterface dialog);
    }

    public partial interface IDialogInterfaceOnDismissListener : Android.Runtime.IJavaObject
    {
        void OnDismiss(IDialogInterface dialog);
    }

    public partial interface IDialogInterfaceOnShowListener : Android.Runtime.IJavaObject
    {
        void OnShow(IDialogInterface dialog);
    }

    public partial interface IDialogInterfaceOnKeyListener : Android.Runtime.IJavaObject
    {
        bool OnKey(IDialogInterface dialog, Android.Views.Keycode keyCode, Android.Views.KeyEvent e);
    }

    public partial class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public static partial class DialogButtonType
    {
        public const int Positive = -1;
        public const int Negative = -2;
        public const int Neutral = -3;
    }

    public partial class IntentFilter : Java.Lang.Object
    {
        private readonly List<string> actions = new List<string>();
        private readonly List<string> categories = new List<string>();

        public IntentFilter() { }
        public IntentFilter(string action) { AddAction(action); }

        public void AddAction(string action) { actions.Add(action); }
        public void AddCategory(string category) { categories.Add(category); }
        public bool HasAction(string action) => actions.Contains(action);
        public int CountActions() => actions.Count;
    }

    public abstract partial class BroadcastReceiver : Java.Lang.Object
    {
        private static readonly List<(Context Context, BroadcastReceiver Receiver, IntentFilter Filter)> Registered = new List<(Context, BroadcastReceiver, IntentFilter)>();

        public abstract void OnReceive(Context context, Intent intent);

        internal static void Register(Context context, BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (Registered)
            {
                Registered.Add((context, receiver, filter));
            }
        }

        internal static void Unregister(BroadcastReceiver receiver)
        {
            lock (Registered)
            {
                Registered.RemoveAll(r => r.Receiver == receiver);
            }
        }

        // Delivers the broadcast, on the UI queue, to the receivers whose filter has its action.
        internal static void Send(Context context, Intent intent)
        {
            List<(Context Context, BroadcastReceiver Receiver, IntentFilter Filter)> targets;
            lock (Registered)
            {
                // Matching here checks only the action, unlike Android, which also checks the
                // filter's categories and data against the intent.
                targets = Registered.Where(r => r.Filter != null && r.Filter.HasAction(intent.Action)).ToList();
            }
            foreach (var target in targets)
            {
                UiQueue.Post(() => target.Receiver.OnReceive(target.Context, intent));
            }
        }
    }

    public sealed partial class IntentSender : Java.Lang.Object
    {
        private IntentSender() { }

        public partial class SendIntentException : Android.Util.AndroidException
        {
            public SendIntentException() { }
            public SendIntentException(string message) : base(message) { }
        }
    }

    public partial interface IServiceConnection : Android.Runtime.IJavaObject
    {
        void OnServiceConnected(ComponentName name, IBinder service);
        void OnServiceDisconnected(ComponentName name);
    }

    public partial class ContentResolver : Java.Lang.Object
    {
        private readonly List<ContentProviderOperation> applied = new List<ContentProviderOperation>();

        // The operations applied so far (e.g. contacts the app added), for the host to show.
        public IReadOnlyList<ContentProviderOperation> AppliedOperations
        {
            get
            {
                lock (applied)
                {
                    return applied.ToArray();
                }
            }
        }

        /// <summary>
        /// Operations are only recorded here and no provider runs them; each result holds the
        /// operation's index in the recorded list as its count, unlike Android, where an insert's
        /// result holds the new row's uri.
        /// </summary>
        public ContentProviderResult[] ApplyBatch(string authority, IList<ContentProviderOperation> operations)
        {
            lock (applied)
            {
                int start = applied.Count;
                applied.AddRange(operations);
                return operations.Select((op, i) => new ContentProviderResult(start + i)).ToArray();
            }
        }

        // Opens file:// content (and plain paths); no content provider runs on the stand-in device.
        public System.IO.Stream OpenInputStream(Android.Net.Uri uri)
        {
            string path = LocalPath(uri);
            if (path == null || !System.IO.File.Exists(path))
            {
                throw new Java.IO.FileNotFoundException("No content provider: " + uri);
            }
            return System.IO.File.OpenRead(path);
        }

        public System.IO.Stream OpenOutputStream(Android.Net.Uri uri)
        {
            string path = LocalPath(uri);
            if (path == null)
            {
                throw new Java.IO.FileNotFoundException("No content provider: " + uri);
            }
            return System.IO.File.Create(path);
        }

        /// <summary>
        /// Always null here; Android gives null only when no provider for the uri can be reached.
        /// </summary>
        public Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) => null;

        private static string LocalPath(Android.Net.Uri uri)
        {
            string text = uri?.ToString();
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            if (text.StartsWith("file://", StringComparison.Ordinal))
            {
                return new Uri(text).LocalPath;
            }
            if (text.StartsWith("content://", StringComparison.Ordinal))
            {
                return AndroidX.Core.Content.FileProvider.PathOf(uri);
            }
            return text.StartsWith("/", StringComparison.Ordinal) ? text : null;
        }
    }

    public partial class ContentProviderResult : Java.Lang.Object
    {
        public ContentProviderResult(int count) { Count = count; }
        public int Count { get; }
    }

    public partial class ContentProviderOperation : Java.Lang.Object
    {
        private ContentProviderOperation(Builder builder)
        {
            Uri = builder.Uri;
            Values = new Dictionary<string, object>(builder.Values);
            BackReferences = new Dictionary<string, int>(builder.BackReferences);
        }

        public Android.Net.Uri Uri { get; }
        public IReadOnlyDictionary<string, object> Values { get; }
        public IReadOnlyDictionary<string, int> BackReferences { get; }

        public static Builder NewInsert(Android.Net.Uri uri) => new Builder(uri);

        public partial class Builder : Java.Lang.Object
        {
            internal Builder(Android.Net.Uri uri) { Uri = uri; }

            internal Android.Net.Uri Uri { get; }
            internal Dictionary<string, object> Values { get; } = new Dictionary<string, object>();
            internal Dictionary<string, int> BackReferences { get; } = new Dictionary<string, int>();

            public Builder WithValue(string key, Java.Lang.Object value)
            {
                Values[key] = value?.ToNetObject();
                return this;
            }

            public Builder WithValueBackReference(string key, int previousResult)
            {
                BackReferences[key] = previousResult;
                return this;
            }

            public ContentProviderOperation Build() => new ContentProviderOperation(this);
        }
    }
}
