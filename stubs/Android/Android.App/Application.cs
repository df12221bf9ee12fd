// Stand-in for Android.App.Application and KeyguardManager (Mono.Android).
using System;
using Android.Content;

namespace Android.App
{
    public partial class Application : ContextWrapper
    {
        private static Context current;

        public Application() : base(null)
        {
            current = this;
        }

        protected Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            current = this;
        }

        // The application's context (android.app.Application.getApplicationContext of the running app).
        public static Context Context
        {
            get => current;
            set => current = value;
        }

        public virtual void OnCreate() { }
        public virtual void OnTerminate() { }
        public virtual void OnLowMemory() { }
        public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) { }
    }

    public partial class KeyguardManager : Java.Lang.Object
    {
        // The stand-in device has a screen lock (fingerprint sign-in needs one).
        public bool IsKeyguardSecure { get; set; } = true;
        public bool IsDeviceSecure => IsKeyguardSecure;
        public bool IsKeyguardLocked { get; set; }
    }
}
