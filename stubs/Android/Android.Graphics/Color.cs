// Stand-in for Android.Graphics.Color (Mono.Android): an ARGB value.
using System;
using System.Globalization;

namespace Android.Graphics
{
    public partial struct Color : IEquatable<Color>
    {
        private readonly int argb;

        public Color(int argb)
        {
            this.argb = argb;
        }

        public Color(int r, int g, int b) : this(Rgb(r, g, b).ToArgb()) { }
        public Color(int r, int g, int b, int a) : this(Argb(a, r, g, b).ToArgb()) { }

        public byte A => (byte)((argb >> 24) & 0xFF);
        public byte R => (byte)((argb >> 16) & 0xFF);
        public byte G => (byte)((argb >> 8) & 0xFF);
        public byte B => (byte)(argb & 0xFF);

        public int ToArgb() => argb;

        public static Color Argb(int alpha, int red, int green, int blue) => new Color(((alpha & 0xFF) << 24) | ((red & 0xFF) << 16) | ((green & 0xFF) << 8) | (blue & 0xFF));
        public static Color Rgb(int red, int green, int blue) => Argb(0xFF, red, green, blue);

        public static Color ParseColor(string colorString)
        {
            if (string.IsNullOrEmpty(colorString))
            {
                throw new ArgumentException("Unknown color");
            }
            if (colorString[0] == '#')
            {
                string hex = colorString.Substring(1);
                if (hex.Length == 6 || hex.Length == 8)
                {
                    if (uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint value))
                    {
                        return new Color(hex.Length == 6 ? (int)(value | 0xFF000000) : (int)value);
                    }
                }
                throw new ArgumentException("Unknown color");
            }
            // Android also accepts further names such as grey, aqua, lime, navy, silver and teal,
            // which throw here.
            switch (colorString.ToLowerInvariant())
            {
                case "black": return Black;
                case "darkgray": return DarkGray;
                case "gray": return Gray;
                case "lightgray": return LightGray;
                case "white": return White;
                case "red": return Red;
                case "green": return Green;
                case "blue": return Blue;
                case "yellow": return Yellow;
                case "cyan": return Cyan;
                case "magenta": return Magenta;
                case "transparent": return Transparent;
            }
            throw new ArgumentException("Unknown color");
        }

        public static Color Transparent => new Color(0);
        public static Color Black => new Color(unchecked((int)0xFF000000));
        public static Color DarkGray => new Color(unchecked((int)0xFF444444));
        public static Color Gray => new Color(unchecked((int)0xFF888888));
        public static Color LightGray => new Color(unchecked((int)0xFFCCCCCC));
        public static Color White => new Color(unchecked((int)0xFFFFFFFF));
        public static Color Red => new Color(unchecked((int)0xFFFF0000));
        public static Color Green => new Color(unchecked((int)0xFF00FF00));
        public static Color Blue => new Color(unchecked((int)0xFF0000FF));
        public static Color Yellow => new Color(unchecked((int)0xFFFFFF00));
        public static Color Cyan => new Color(unchecked((int)0xFF00FFFF));
        public static Color Magenta => new Color(unchecked((int)0xFFFF00FF));

        public static implicit operator int(Color color) => color.argb;

        public static bool operator ==(Color left, Color right) => left.argb == right.argb;
        public static bool operator !=(Color left, Color right) => left.argb != right.argb;

        public bool Equals(Color other) => argb == other.argb;
        public override bool Equals(object obj) => obj is Color other && Equals(other);
        public override int GetHashCode() => argb;
        public override string ToString() => "#" + ((uint)argb).ToString("X8", CultureInfo.InvariantCulture);
    }
}
