// Stand-in for AndroidX.Legacy.App.FragmentCompat (Xamarin.AndroidX.Legacy.Support.V13).
namespace AndroidX.Legacy.App
{
    public partial class FragmentCompat : Java.Lang.Object
    {
        public static void RequestPermissions(Android.App.Fragment fragment, string[] permissions, int requestCode)
        {
            fragment.RequestPermissions(permissions, requestCode);
        }
    }
}
