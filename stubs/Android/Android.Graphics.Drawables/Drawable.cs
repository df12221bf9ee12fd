// Stand-in for Android.Graphics.Drawables.Drawable, ColorDrawable and BitmapDrawable (Mono.Android): state only, no drawing.
namespace Android.Graphics.Drawables
{
    public abstract partial class Drawable : Java.Lang.Object
    {
        public Rect Bounds { get; } = new Rect();

        // Art has no size on the stand-in device (Android's -1: no intrinsic size).
        public virtual int IntrinsicWidth => -1;
        public virtual int IntrinsicHeight => -1;

        public void SetBounds(int left, int top, int right, int bottom) => Bounds.Set(left, top, right, bottom);
    }

    public partial class ColorDrawable : Drawable
    {
        public ColorDrawable() { }

        public ColorDrawable(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }

        public override string ToString() => "ColorDrawable(" + Color + ")";
    }

    public partial class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Android.Content.Res.Resources res, Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; }

        public override int IntrinsicWidth => Bitmap?.Width ?? -1;
        public override int IntrinsicHeight => Bitmap?.Height ?? -1;
    }
}
