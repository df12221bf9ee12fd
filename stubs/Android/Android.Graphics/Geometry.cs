// Stand-in for Android.Graphics.Point, Rect and RectF (Mono.Android).
namespace Android.Graphics
{
    public partial class Point : Java.Lang.Object
    {
        public Point() { }

        public Point(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; set; }
        public int Y { get; set; }

        public override bool Equals(object obj) => obj is Point other && other.X == X && other.Y == Y;
        public override int GetHashCode() => X * 31 + Y;
        public override string ToString() => "Point(" + X + ", " + Y + ")";
    }

    public partial class Rect : Java.Lang.Object
    {
        public Rect() { }

        public Rect(int left, int top, int right, int bottom)
        {
            Set(left, top, right, bottom);
        }

        public int Left { get; set; }
        public int Top { get; set; }
        public int Right { get; set; }
        public int Bottom { get; set; }

        public void Set(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public bool Contains(int x, int y) => Left < Right && Top < Bottom && x >= Left && x < Right && y >= Top && y < Bottom;

        public override string ToString() => "Rect(" + Left + ", " + Top + " - " + Right + ", " + Bottom + ")";
    }

    public partial class RectF : Java.Lang.Object
    {
    }
}
