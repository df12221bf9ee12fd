// Stand-in for AndroidX.Core.Content.ContextCompat and FileProvider (Xamarin.AndroidX.Core).
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;

namespace AndroidX.Core.Content
{
    public partial class ContextCompat : Java.Lang.Object
    {
        public static Permission CheckSelfPermission(Context context, string permission)
        {
            return context.CheckSelfPermission(permission);
        }

        public static ColorStateList GetColorStateList(Context context, int id)
        {
            return context.GetColorStateList(id);
        }
    }

    // Files are shared as content URIs: content://AUTHORITY/NAME; the provider remembers which file each names,
    // so the ContentResolver (and the Device's camera) can open it.
    public partial class FileProvider : Java.Lang.Object
    {
        private static readonly System.Collections.Concurrent.ConcurrentDictionary<string, string> Files = new System.Collections.Concurrent.ConcurrentDictionary<string, string>();

        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            Android.Net.Uri uri = Android.Net.Uri.Parse("content://" + authority + "/" + System.Uri.EscapeDataString(file.Name));
            Files[uri.ToString()] = file.AbsolutePath;
            return uri;
        }

        // The file a content URI of this provider stands for (null if it made no such URI).
        public static string PathOf(Android.Net.Uri uri) => uri != null && Files.TryGetValue(uri.ToString(), out string path) ? path : null;
    }
}
