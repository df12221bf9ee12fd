// Stand-in for Android.Graphics.Drawables.Shapes (Mono.Android): the app imports the namespace only.
namespace Android.Graphics.Drawables.Shapes
{
    public abstract partial class Shape : Java.Lang.Object
    {
    }
}
