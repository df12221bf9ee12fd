// Stand-in for AndroidX.Fragment.App.Fragment and FragmentActivity (Xamarin.AndroidX.Fragment).
// The app's screens use Android.App's fragments; these exist for the files that import the namespace.
using System;
using Android.Runtime;

namespace AndroidX.Fragment.App
{
    public partial class Fragment : Java.Lang.Object
    {
        public Fragment()
        {
        }

        protected Fragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    public partial class FragmentActivity : Android.App.Activity
    {
        public FragmentActivity()
        {
        }

        protected FragmentActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}
