/*
 * Vertical scroll view that watches for horizontal swipes in DispatchTouchEvent and raises
 * SwipedLeft or SwipedRight with the raw up MotionEvent. Every event is still passed on to normal
 * scroll handling, so subscribers cannot stop it.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace ZENDENIX.Mobile.Droid
{
    public class SwipeableScrollView : ScrollView
    {
        private const int MIN_DISTANCE_TO_SWIPE = 100;

        float downX;
        float downY;
        float upX;
        float upY;

        public event EventHandler<MotionEvent> SwipedLeft;
        public event EventHandler<MotionEvent> SwipedRight;

        protected SwipeableScrollView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public SwipeableScrollView(Context context) : base(context) { }

        public SwipeableScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public SwipeableScrollView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        public override bool DispatchTouchEvent(MotionEvent e)
        {
            switch (e.ActionMasked) {
                case MotionEventActions.Down:
                    downX = e.GetX();
                    downY = e.GetY();
                    break;
                case MotionEventActions.Up:
                    upX = e.GetX();
                    upY = e.GetY();

                    float deltaX = downX - upX;
                    float deltaY = downY - upY;

                    //FILTER THE SWIPE FOR VERTICAL DIRECTIONS
                    if (Math.Abs(deltaX) > Math.Abs(deltaY))
                    {
                        // The threshold here is 100 pixels: down at 400 and up at 250 gives deltaX
                        // 150, a left swipe, while a 60-pixel drag raises nothing.
                        if (Math.Abs(deltaX) > MIN_DISTANCE_TO_SWIPE)
                        {
                            if (deltaX < 0) { this.OnSwipedRight(this, e); }
                            if (deltaX > 0) { this.OnSwipedLeft(this, e); }
                            //LEFT OR RIGHT
                        }
                    }
                    break;
            }
            // A Java IllegalArgumentException during dispatch is caught and the event reported as
            // consumed; other exceptions propagate.
            try { 
                return base.DispatchTouchEvent(e);
            } catch (Java.Lang.IllegalArgumentException) {
                return true;
            }
        }

        protected void OnSwipedLeft(object sender, MotionEvent e) {
            SwipedLeft?.Invoke(sender, e);
        }

        protected void OnSwipedRight(object sender, MotionEvent e)
        {
            SwipedRight?.Invoke(sender, e);
        }

    }
}
