// Stand-in for Android.Graphics.Canvas, Paint, Matrix and Path (Mono.Android): state only, no drawing.
namespace Android.Graphics
{
    public partial class Canvas : Java.Lang.Object
    {
        public Canvas(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; }

        public void DrawRGB(int r, int g, int b) => Bitmap?.EraseColor(Color.Rgb(r, g, b));
        public void DrawARGB(int a, int r, int g, int b) => Bitmap?.EraseColor(Color.Argb(a, r, g, b));
        /// <summary>
        /// Draws nothing here, unlike Android, so the canvas's bitmap keeps its fill colour or
        /// encoded bytes.
        /// </summary>
        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint) { }
    }

    public partial class Paint : Java.Lang.Object
    {
        public Color Color { get; set; }
        public int Alpha { get; set; } = 255;
        public float TextSize { get; set; } = 12f;
        public bool UnderlineText { get; set; }
        public bool StrikeThruText { get; set; }
    }

    public partial class Matrix : Java.Lang.Object
    {
        internal float Rotation { get; private set; }

        public bool PostRotate(float degrees)
        {
            Rotation = (Rotation + degrees) % 360f;
            return true;
        }
    }

    public partial class Path : Java.Lang.Object
    {
    }
}
