/*
 * Wraps each MapView lifecycle override in a catch-all that hands any exception to
 * TaskActionsDroid.ProcessError, and drops touch events the map rejects with
 * IllegalArgumentException.
 */
using System;
using Android.Content;
using Android.Gms.Maps;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Java.Lang;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// A map view whose lifecycle calls and touches never bring the screen down: a failure of the maps library is logged and the map is left as it is.
    /// </summary>
    public class MapViewSafe : MapView
    {
        /// <summary>
        /// The handle constructor lets the Android runtime build a managed wrapper around an
        /// existing Java view.
        /// </summary>
        protected MapViewSafe(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public MapViewSafe(Context context) : base(context)
        { }

        public MapViewSafe(Context context, IAttributeSet attrs) : base(context, attrs)
        { }

        public MapViewSafe(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        { }

        /// <summary>
        /// Base calls are passed as delegates so Safely can run them inside its try block; a failed
        /// call is not retried.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState) => Safely(() => base.OnCreate(savedInstanceState));
        public override void OnResume() => Safely(base.OnResume);
        public override void OnPause() => Safely(base.OnPause);
        public override void OnDestroy() => Safely(base.OnDestroy);
        public override void OnLowMemory() => Safely(base.OnLowMemory);
        public override void OnSaveInstanceState(Bundle outState) => Safely(() => base.OnSaveInstanceState(outState));

        public override bool DispatchTouchEvent(MotionEvent e)
        {
            try
            {
                return base.DispatchTouchEvent(e);
            }
            catch (IllegalArgumentException)
            {
                // Returning true marks the event as consumed, so the parent view treats it as
                // handled.
                return true;
            }
        }

        private static void Safely(Action action)
        {
            try
            {
                action();
            }
            catch (System.Exception ex)
            {
                // System.Exception is spelled out because the Java.Lang import also brings in an
                // Exception type.
                TaskActionsDroid.ProcessError(ex);
            }
        }
    }
}
