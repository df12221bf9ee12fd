// Stand-in for Android.Util (Mono.Android): attribute sets, log, display metrics, unit types.
using System;
using System.Collections.Generic;

namespace Android.Util
{
    public partial interface IAttributeSet : Android.Runtime.IJavaObject
    {
        int AttributeCount { get; }
        string GetAttributeName(int index);
        string GetAttributeValue(int index);
        string GetAttributeValue(string namespaceUri, string name);
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2,
        Pt = 3,
        In = 4,
        Mm = 5
    }

    public partial class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// A new DisplayMetrics in Android has every field zero. These fixed defaults hold only in
        /// this stub.
        /// </summary>
        public float Density { get; set; } = 1f;
        public float ScaledDensity { get; set; } = 1f;
        public int DensityDpi { get; set; } = 160;
        public int WidthPixels { get; set; } = Android.Content.Res.ResourceValues.LargeScreen ? 1280 : 1080;
        public int HeightPixels { get; set; } = Android.Content.Res.ResourceValues.LargeScreen ? 800 : 1920;
        public float Xdpi { get; set; } = 160f;
        public float Ydpi { get; set; } = 160f;

        public void SetTo(DisplayMetrics other)
        {
            Density = other.Density;
            ScaledDensity = other.ScaledDensity;
            DensityDpi = other.DensityDpi;
            WidthPixels = other.WidthPixels;
            HeightPixels = other.HeightPixels;
            Xdpi = other.Xdpi;
            Ydpi = other.Ydpi;
        }
    }

    public partial class TypedValue : Java.Lang.Object
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            switch (unit)
            {
                case ComplexUnitType.Dip:
                    return value * metrics.Density;
                case ComplexUnitType.Sp:
                    return value * metrics.ScaledDensity;
                case ComplexUnitType.Pt:
                    return value * metrics.Xdpi / 72f;
                case ComplexUnitType.In:
                    return value * metrics.Xdpi;
                case ComplexUnitType.Mm:
                    return value * metrics.Xdpi / 25.4f;
                // Android returns 0 for an unknown unit and gives the value unchanged only for Px.
                default:
                    return value;
            }
        }
    }

    public static partial class Log
    {
        public sealed class Entry
        {
            public Entry(char level, string tag, string message)
            {
                Level = level;
                Tag = tag;
                Message = message;
            }

            public char Level { get; }
            public string Tag { get; }
            public string Message { get; }
            public override string ToString() => Level + "/" + Tag + ": " + Message;
        }

        private const int Capacity = 500;
        private static readonly List<Entry> Kept = new List<Entry>();

        // Optional sink set by the host (e.g. to write the log to standard error).
        public static Action<Entry> Written;

        public static IReadOnlyList<Entry> Entries
        {
            get
            {
                lock (Kept)
                {
                    return Kept.ToArray();
                }
            }
        }

        public static int Verbose(string tag, string msg) => Write('V', tag, msg);
        public static int Debug(string tag, string msg) => Write('D', tag, msg);
        public static int Info(string tag, string msg) => Write('I', tag, msg);
        public static int Warn(string tag, string msg) => Write('W', tag, msg);
        public static int Error(string tag, string msg) => Write('E', tag, msg);

        private static int Write(char level, string tag, string msg)
        {
            Entry entry = new Entry(level, tag, msg);
            lock (Kept)
            {
                Kept.Add(entry);
                if (Kept.Count > Capacity)
                {
                    Kept.RemoveAt(0);
                }
            }
            Written?.Invoke(entry);
            // Android's Log returns the number of bytes written and throws on a null message. This
            // stub returns the character count, or 0 for null.
            return msg == null ? 0 : msg.Length;
        }
    }
}
