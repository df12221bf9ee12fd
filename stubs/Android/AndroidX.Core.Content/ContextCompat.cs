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

    // Files are shared as content URIs: content://AUTHORITY/NAME.
    public partial class FileProvider : Java.Lang.Object
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            return Android.Net.Uri.Parse("content://" + authority + "/" + System.Uri.EscapeDataString(file.Name));
        }
    }
}
