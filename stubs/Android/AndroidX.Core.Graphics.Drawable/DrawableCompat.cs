// Stand-in for AndroidX.Core.Graphics.Drawable.DrawableCompat (Xamarin.AndroidX.Core).
// The app imports the namespace but calls nothing in it.
namespace AndroidX.Core.Graphics.Drawable
{
    public partial class DrawableCompat : Java.Lang.Object
    {
    }
}
