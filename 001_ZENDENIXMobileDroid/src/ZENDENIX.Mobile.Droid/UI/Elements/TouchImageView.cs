/*
 * Detects a double tap itself: two Up events no more than 300 ms apart toggle the view's scale
 * between 1 and 2.5. While the view is zoomed, horizontal drags move it sideways, clamped so its
 * edges stay outside the view bounds. On Down, a zoomed view stops its parent from intercepting
 * the touch; on Up, it gives interception back. Only the X axis is ever moved.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// A photo that a double tap zooms in and out of. While zoomed, dragging moves the photo sideways instead of swiping the pager it is in.
    /// </summary>
    public class TouchImageView : CachedImageView
    {
        private const float ZoomedScale = 2.5f;
        private const int DoubleTapMilliseconds = 300;

        /// <summary>
        /// MinValue means no first tap is waiting to be paired.
        /// </summary>
        private DateTime lastTapTime = DateTime.MinValue;
        private float lastX;

        protected TouchImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public TouchImageView(Context context) : base(context)
        {
        }

        public TouchImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public TouchImageView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        /// <summary>
        /// Zoom state is read from ScaleX alone, so setting the scale from outside also changes how
        /// drags and taps behave.
        /// </summary>
        public bool IsZoomed => ScaleX > 1f;

        public void ResetZoom()
        {
            ScaleX = ScaleY = 1f;
            TranslationX = 0;
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            switch (e.ActionMasked)
            {
                case MotionEventActions.Down:
                    lastX = e.GetX();
                    // The choice is made at Down: unzoomed, the parent may still take the gesture
                    // as a swipe.
                    Parent?.RequestDisallowInterceptTouchEvent(IsZoomed);
                    return true;

                case MotionEventActions.Move:
                    if (IsZoomed)
                    {
                        // The scale is about the centre, so overflow is split evenly between both
                        // sides. For example, Width 400 at scale 2.5 gives a 1000-pixel image,
                        // which overflows by 600, so TranslationX stays between -300 and 300.
                        var maxTranslation = Width * (ScaleX - 1f) / 2f;
                        TranslationX = Math.Max(-maxTranslation, Math.Min(maxTranslation, TranslationX + e.GetX() - lastX));
                        lastX = e.GetX();
                        return true;
                    }
                    // Moves while not zoomed go to the base class.
                    break;

                case MotionEventActions.Up:
                    Parent?.RequestDisallowInterceptTouchEvent(false);

                    var now = DateTime.UtcNow;
                    // Time is measured from one Up to the next, so a short drag that ends soon
                    // after a tap also counts as the second tap.
                    if ((now - lastTapTime).TotalMilliseconds <= DoubleTapMilliseconds)
                    {
                        if (IsZoomed)
                        {
                            ResetZoom();
                        }
                        else
                        {
                            ScaleX = ScaleY = ZoomedScale;
                        }

                        // Cleared so that a third quick tap starts a new pair instead of toggling
                        // the zoom again.
                        lastTapTime = DateTime.MinValue;
                    }
                    else
                    {
                        lastTapTime = now;
                    }
                    return true;
            }

            return base.OnTouchEvent(e);
        }
    }
}
