// Stand-in for AndroidX.AppCompat.App.AppCompatActivity (Xamarin.AndroidX.AppCompat).
using System;
using Android.Runtime;

namespace AndroidX.AppCompat.App
{
    public partial class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
    {
        public AppCompatActivity()
        {
        }

        protected AppCompatActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}
