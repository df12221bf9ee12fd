/*
 * Reads screen size, density, orientation and tablet class, and converts between pixels and
 * density-independent pixels. It also acts on the current activity's window for full screen mode
 * and JPEG screenshots. Density comes from the system display metrics, and size from the current
 * activity. Methods that need an activity return defaults when there is none, except SetFullScreen
 * and DefaultPadding.
 */
using Android.App;
using Android.Graphics;
using Point = Android.Graphics.Point;
using Android.Util;
using Android.Views;
using ZENDENIX.Mobile.Shared;
using static ZENDENIX.Mobile.Shared.CommonEnums;
using System;
using System.IO;

namespace ZENDENIX.Mobile.Droid
{
    public static class ScreenHelper
    {
        /// <summary>
        /// Logs the window size in pixels and dp, plus the density, at debug level.
        /// </summary>
        public static void Log()
        {
            var serviceLocator = ServiceLocator.Get<ILoggingService>();

            var dimensions = GetDimensions();

            serviceLocator.Log(LogLevel.Debug, "dimensions.X: " + dimensions.X);
            serviceLocator.Log(LogLevel.Debug, "dimensions.Y: " + dimensions.Y);
            serviceLocator.Log(LogLevel.Debug, "PixelsToDp (dimensions.X): " + PixelsToDp(dimensions.X));
            serviceLocator.Log(LogLevel.Debug, "PixelsToDp (dimensions.Y): " + PixelsToDp(dimensions.Y));
            serviceLocator.Log(LogLevel.Debug, "GetDisplayDensity (): " + GetDisplayDensity());
        }

        /// <summary>
        /// Both flags are boolean resources, so the answer follows whichever resource values
        /// Android picks for the device configuration. NavigationHelper reads it once at class
        /// initialisation.
        /// </summary>
        public static bool IsTablet => IsLarge || IsXLarge;

        public static bool IsLarge => Application.Context.Resources.GetBoolean(Resource.Boolean.isLarge);

        public static bool IsXLarge => Application.Context.Resources.GetBoolean(Resource.Boolean.isXLarge);

        public static bool IsPortrait => Application.Context.Resources.Configuration.Orientation == Android.Content.Res.Orientation.Portrait;

        public static bool IsLandscape => Application.Context.Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape;


        public static void SetFullScreen()
        {
            // Requires a current activity with an action bar; both are used without null checks.
            const WindowManagerFlags FullScreenFlags = WindowManagerFlags.Fullscreen;
            var activity = ApplicationContext.Activity;
            Window win = activity.Window;

            win.DecorView.SystemUiVisibility = StatusBarVisibility.Hidden;

            win.SetFlags(FullScreenFlags, FullScreenFlags);

            activity.ActionBar.Hide();
        }

        public static int PixelsToDp(int pixels)
        {
            // Truncates toward zero: at density 2.75, 28 px gives 10.18, reported as 10 dp.
            return (int)(pixels / Android.Content.Res.Resources.System.DisplayMetrics.Density);
        }

        public static int DpToPixels(int dp)
        {
            // Adding 0.5 before truncating rounds to the nearest pixel: 10 dp at density 2.75 is
            // 27.5, which becomes 28 px.
            return (int)((dp * Android.Content.Res.Resources.System.DisplayMetrics.Density) + 0.5f);
        }

        public static Point GetDimensions()
        {
            var size = new Point();
            var activity = ApplicationContext.Activity;

            // Without an activity the result is 0 by 0.
            if (activity == null)
                return size;

            activity.WindowManager.DefaultDisplay.GetSize(size);

            return size;
        }

        public static float GetDisplayDensity()
        {
            return Android.Content.Res.Resources.System.DisplayMetrics.Density;
        }

        /// <summary>
        /// GetDimension returns a float pixel size; Convert.ToInt32 rounds it to the nearest
        /// integer, with halves going to even.
        /// </summary>
        public static int DefaultPadding => Convert.ToInt32(ApplicationContext.Activity.Resources.GetDimension(Resource.Dimension.resolution_4));

        public static int StatusBarHeight
        {
            get
            {
                // GetIdentifier returns 0 when the platform has no such dimension, and the height
                // is then reported as 0.
                int resourceId = Application.Context.Resources.GetIdentifier("status_bar_height", "dimen", "android");
                if (resourceId > 0)
                {
                    return Application.Context.Resources.GetDimensionPixelSize(resourceId);
                }
                return 0;
            }
        }

        public static byte[] TakeScreenshot(View layoutView = null)
        {
            var activity = ApplicationContext.Activity;
            
            if (activity == null)
                return null;
            
            // Falls back from the given view to the window's root view, then to the decor view
            // itself.
            var decorView = layoutView ?? activity.Window.DecorView.RootView ?? activity.Window.DecorView;
            
            decorView.DrawingCacheEnabled = true;
            decorView.BuildDrawingCache();
            var bitmap = decorView.DrawingCache;
            
            // When no drawing cache bitmap could be built, no screenshot is returned.
            if (bitmap == null) 
                return null;
            
            using var stream = new MemoryStream();
            // Encodes the image as JPEG at quality 90 and returns it as a byte array; the stream
            // is disposed on exit.
            bitmap.Compress(Bitmap.CompressFormat.Jpeg, 90, stream);
            return stream.ToArray();
        }
    }
}
