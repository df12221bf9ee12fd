// Stand-in for AndroidX.Core.Graphics.Drawable.DrawableCompat (Xamarin.AndroidX.Core).
using Android.Content.Res;

namespace AndroidX.Core.Graphics.Drawable
{
    public partial class DrawableCompat : Java.Lang.Object
    {
        public static Android.Graphics.Drawables.Drawable Wrap(Android.Graphics.Drawables.Drawable drawable)
        {
            return drawable;
        }

        public static void SetTintList(Android.Graphics.Drawables.Drawable drawable, ColorStateList tint)
        {
        }
    }
}
