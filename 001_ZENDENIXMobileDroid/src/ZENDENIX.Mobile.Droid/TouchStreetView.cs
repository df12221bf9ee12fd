/*
 * A Street View panorama view that keeps its parent from taking over drags and lets the host
 * create it once. Create forwards to OnCreate only on its first call and reports whether it did.
 * Touch dispatch catches IllegalArgumentException and returns true.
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
    public class TouchStreetView : StreetViewPanoramaView
    {
        protected TouchStreetView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            
        }

        public TouchStreetView(Context context) : base(context)
        { }

        public TouchStreetView(Context context, IAttributeSet attrs) : base(context, attrs)
        { }

        public TouchStreetView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        { }

        public bool Created { get; set; } = false;
        
        /// <summary>
        /// Repeat calls return false and do nothing.
        /// </summary>
        public bool Create(Bundle savedInstanceState = null)
        {
            if (!Created)
            {
                base.OnCreate(savedInstanceState);
                Created = true;
                return true;
            }

            return false;
        }

        public override bool DispatchTouchEvent(MotionEvent e)
        {
            MotionEventActions action = e.ActionMasked;

            switch (action)
            {
                case MotionEventActions.Down:
                    // On touch down the parent is told not to intercept until touch up releases
                    // it, so an enclosing scrolling or drawer view does not take over panning of
                    // the panorama.
                    Parent.RequestDisallowInterceptTouchEvent(true);
                    break;
                case MotionEventActions.Up:
                    Parent.RequestDisallowInterceptTouchEvent(false);
                    break;
            }

            try
            {
                return base.DispatchTouchEvent(e);
            }
            catch (IllegalArgumentException)
            {
                return true;
            }
        }
    }
}
