/*
 * Horizontal scroll view that turns a mostly horizontal drag between down and up into SwipedLeft
 * or SwipedRight events. OnTouchEvent and OnInterceptTouchEvent both return false, so the view
 * neither consumes nor intercepts touches itself. Detection runs in DispatchTouchEvent before the
 * event is passed on. A handler can set Handled on the SwipeEventArgs to stop the up event at this
 * view.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace ZENDENIX.Mobile.Droid
{
    public class SwipeableHorizontalScrollView : HorizontalScrollView
    {
        private const int MIN_DISTANCE_TO_SWIPE = 20;

        /// <summary>
        /// Down coordinates are kept between events and compared with the up coordinates when the
        /// finger lifts.
        /// </summary>
        float downX;
        float downY;
        float upX;
        float upY;

        public event EventHandler<SwipeEventArgs> SwipedLeft;
        public event EventHandler<SwipeEventArgs> SwipedRight;

        protected SwipeableHorizontalScrollView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public SwipeableHorizontalScrollView(Context context) : base(context) { }

        public SwipeableHorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public SwipeableHorizontalScrollView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        public override bool OnTouchEvent(MotionEvent e) { return false; }

        public override bool OnInterceptTouchEvent(MotionEvent ev) { return false; }
        
        public override bool DispatchTouchEvent(MotionEvent e)
        {
            if (e == null) { 
                return false;
            }
            switch (e.ActionMasked)
            {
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
                        // The drag must be more horizontal than vertical and longer than 20
                        // pixels: down at 300 and up at 250 gives deltaX 50, a left swipe, while
                        // down at 250 and up at 300 gives -50, a right swipe.
                        if (Math.Abs(deltaX) > MIN_DISTANCE_TO_SWIPE)
                        {
                            var args = new SwipeEventArgs() { DownX = downX, UpX = upX };
                            if (deltaX < 0) { this.OnSwipedRight(this, args); }
                            if (deltaX > 0) { this.OnSwipedLeft(this, args); }

                            // When a handler sets Handled, the method returns true without passing
                            // the up event on, so children never see the release.
                            if (args.Handled) { 
                                return true;
                            }
                        }
                    }
                    break;
            }
            // Any exception thrown during normal dispatch is swallowed, and the event is reported
            // as not handled.
            try
            {
                return base.DispatchTouchEvent(e);
            }
            catch (Exception) {
                return false;
            }
        }

        protected void OnSwipedLeft(object sender, SwipeEventArgs e)
        {
            SwipedLeft?.Invoke(sender, e);
        }

        protected void OnSwipedRight(object sender, SwipeEventArgs e)
        {
            SwipedRight?.Invoke(sender, e);
        }

    }

    /// <summary>
    /// Plain data object rather than EventArgs; subscribers set Handled, and the scroll view reads
    /// it back after invoking them.
    /// </summary>
    public class SwipeEventArgs {
        public bool Handled { get; set; }
        public float DownX { get; set; }
        public float UpX { get; set; }
    }
}
