// Stand-in for Android.Views.MotionEvent, KeyEvent and their enums (Mono.Android).
using System;

namespace Android.Views
{
    [Flags]
    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
        Outside = 4,
        PointerDown = 5,
        PointerUp = 6,
        Mask = 255,
        PointerIndexMask = 65280
    }

    public partial class MotionEvent : Java.Lang.Object
    {
        private float x;
        private float y;

        public MotionEvent(MotionEventActions action, float x, float y)
        {
            Action = action;
            this.x = x;
            this.y = y;
        }

        public static MotionEvent Obtain(MotionEvent other)
        {
            return new MotionEvent(other.Action, other.x, other.y) { RawX = other.RawX, RawY = other.RawY };
        }

        public MotionEventActions Action { get; set; }
        public MotionEventActions ActionMasked => Action & MotionEventActions.Mask;
        public int ActionIndex => ((int)Action & (int)MotionEventActions.PointerIndexMask) >> 8;
        /// <summary>
        /// There is always one pointer: GetX and GetY ignore the pointer index, and GetPointerId
        /// gives 0 for any index, where Android reports each pointer of a multi-touch event.
        /// </summary>
        public int PointerCount => 1;
        public float RawX { get; set; }
        public float RawY { get; set; }

        public float GetX()
        {
            return x;
        }

        public float GetY()
        {
            return y;
        }

        public float GetX(int pointerIndex)
        {
            return x;
        }

        public float GetY(int pointerIndex)
        {
            return y;
        }

        public int FindPointerIndex(int pointerId)
        {
            return pointerId == 0 ? 0 : -1;
        }

        public int GetPointerId(int pointerIndex)
        {
            return 0;
        }

        public void Recycle()
        {
        }
    }

    public enum KeyEventActions
    {
        Down = 0,
        Up = 1,
        Multiple = 2
    }

    public enum Keycode
    {
        Back = 4,
        Enter = 66
    }

    public partial class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code)
        {
            Action = action;
            KeyCode = code;
        }

        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }
    }

    public partial class VelocityTracker : Java.Lang.Object
    {
        public static VelocityTracker Obtain()
        {
            return new VelocityTracker();
        }

        public float XVelocity { get; private set; }
        public float YVelocity { get; private set; }

        public void AddMovement(MotionEvent e)
        {
        }

        /// <summary>
        /// Computes nothing, so XVelocity and YVelocity stay 0 whatever movements were added;
        /// Android derives them from the tracked events.
        /// </summary>
        public void ComputeCurrentVelocity(int units)
        {
        }

        public void Recycle()
        {
        }
    }

    public partial class ViewConfiguration : Java.Lang.Object
    {
        public static ViewConfiguration Get(Android.Content.Context context)
        {
            return new ViewConfiguration();
        }

        public int ScaledTouchSlop => 8;
        public int ScaledMinimumFlingVelocity => 50;
        public int ScaledMaximumFlingVelocity => 8000;
    }
}
