/*
 * A drawer layout that records the last disallow-intercept request from its children and, for
 * multi-touch events, briefly lifts it so the drawer's own touch handling still runs. Any
 * ArrayIndexOutOfBoundsException thrown by the base touch handling is caught, and the event is
 * reported as not handled.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using AndroidX.DrawerLayout.Widget;
using Java.Lang;

namespace ZENDENIX.Mobile.Droid
{
    public class InsulatedDrawerLayout : DrawerLayout
    {
        public InsulatedDrawerLayout(Context context) : base(context)
        {
        }

        public InsulatedDrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public InsulatedDrawerLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        /// <summary>
        /// Mirrors the last value passed to RequestDisallowInterceptTouchEvent.
        /// </summary>
        private bool disallowInterceptInner;

        public override void RequestDisallowInterceptTouchEvent(bool disallowIntercept)
        {
            disallowInterceptInner = disallowIntercept;
            base.RequestDisallowInterceptTouchEvent(disallowIntercept);
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            try
            {
                // With two or more pointers while a child holds the disallow flag, the flag is
                // cleared for the base call and set again afterwards, so the child keeps its
                // request.
                if (e.PointerCount > 1 && disallowInterceptInner)
                {
                    RequestDisallowInterceptTouchEvent(false);
                    var result = base.OnTouchEvent(e);
                    RequestDisallowInterceptTouchEvent(true);
                    return result;
                }

                return base.OnTouchEvent(e);
            }
            catch (ArrayIndexOutOfBoundsException)
            {
                return false;
            }
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            try
            {
                return base.OnInterceptTouchEvent(ev);
            }
            catch (ArrayIndexOutOfBoundsException)
            {
                return false;
            }
        }
    }
}
