// Stand-in for Android.Views.Window, IWindowManager, Display and the window enums (Mono.Android).
using System;
using Android.Content;
using Android.Runtime;

namespace Android.Views
{
    [Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 128,
        Fullscreen = 1024,
        Secure = 8192
    }

    public enum WindowFeatures
    {
        NoTitle = 1
    }

    [Flags]
    public enum SoftInput
    {
        StateUnspecified = 0,
        StateUnchanged = 1,
        StateHidden = 2,
        StateAlwaysHidden = 3,
        StateVisible = 4,
        StateAlwaysVisible = 5,
        AdjustUnspecified = 0,
        AdjustResize = 16,
        AdjustPan = 32,
        AdjustNothing = 48
    }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        CenterHorizontal = 1,
        Left = 3,
        Right = 5,
        CenterVertical = 16,
        Top = 48,
        Bottom = 80,
        Center = 17,
        Start = 8388611,
        End = 8388613
    }

    public partial class Window : Java.Lang.Object
    {
        private Android.Widget.FrameLayout decorView;
        private Android.Widget.FrameLayout contentParent;

        public Window(Context context)
        {
            Context = context;
        }

        public Context Context { get; }
        public WindowManagerFlags Flags { get; private set; }
        public Android.Graphics.Drawables.Drawable BackgroundDrawable { get; private set; }
        public int LayoutWidth { get; private set; } = ViewGroup.LayoutParams.MatchParent;
        public int LayoutHeight { get; private set; } = ViewGroup.LayoutParams.MatchParent;

        public const int FeatureNoTitle = 1;

        public View DecorView
        {
            get
            {
                EnsureDecor();
                return decorView;
            }
        }

        // The frame (android.R.id.content) that holds the activity's content view.
        public ViewGroup ContentParent
        {
            get
            {
                EnsureDecor();
                return contentParent;
            }
        }

        public void SetContentView(View view)
        {
            ContentParent.RemoveAllViews();
            if (view != null)
            {
                contentParent.AddView(view);
            }
        }

        private void EnsureDecor()
        {
            if (decorView == null)
            {
                decorView = new Android.Widget.FrameLayout(Context);
                contentParent = new Android.Widget.FrameLayout(Context);
                contentParent.Id = Android.Resource.Id.Content;
                decorView.AddView(contentParent);
            }
        }

        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask)
        {
            Flags = (Flags & ~mask) | (flags & mask);
        }

        public void SetBackgroundDrawable(Android.Graphics.Drawables.Drawable drawable)
        {
            BackgroundDrawable = drawable;
        }

        public void SetLayout(int width, int height)
        {
            LayoutWidth = width;
            LayoutHeight = height;
        }
    }

    public interface IWindowManager : IJavaObject
    {
        Display DefaultDisplay { get; }
    }

    public partial class Display : Java.Lang.Object
    {
        /// <summary>
        /// A fixed 1080 by 1920 unless set, not read from any device.
        /// </summary>
        public int Width { get; set; } = 1080;
        public int Height { get; set; } = 1920;

        public void GetSize(Android.Graphics.Point outSize)
        {
            outSize.X = Width;
            outSize.Y = Height;
        }

        /// <summary>
        /// Only the pixel size is filled here; Android also sets density and the other
        /// DisplayMetrics fields from the display.
        /// </summary>
        public void GetMetrics(Android.Util.DisplayMetrics outMetrics)
        {
            outMetrics.WidthPixels = Width;
            outMetrics.HeightPixels = Height;
        }
    }
}
