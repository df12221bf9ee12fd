// Stand-in for Android.Content.Res (Mono.Android): Resources resolving strings, colours,
// dimensions and booleans from the app's Resources/values, Configuration, TypedArray, ColorStateList.
using System;
using System.Globalization;
using Android.Util;

namespace Android.Content.Res
{
    public enum Orientation
    {
        Undefined = 0,
        Portrait = 1,
        Landscape = 2,
        Square = 3
    }

    public partial class Configuration : Java.Lang.Object
    {
        public Configuration() { }

        public Configuration(Configuration other)
        {
            Orientation = other.Orientation;
            ScreenWidthDp = other.ScreenWidthDp;
            ScreenHeightDp = other.ScreenHeightDp;
            SmallestScreenWidthDp = other.SmallestScreenWidthDp;
        }

        /// <summary>
        /// A new Configuration starts here with fixed screen values picked by
        /// ResourceValues.LargeScreen, unlike Android, whose empty constructor leaves orientation
        /// undefined and the dp sizes at 0.
        /// </summary>
        public Orientation Orientation { get; set; } = ResourceValues.LargeScreen ? Orientation.Landscape : Orientation.Portrait;
        public int ScreenWidthDp { get; set; } = ResourceValues.LargeScreen ? 1280 : 411;
        public int ScreenHeightDp { get; set; } = ResourceValues.LargeScreen ? 800 : 731;
        public int SmallestScreenWidthDp { get; set; } = ResourceValues.LargeScreen ? 800 : 411;
    }

    public partial class Resources : Java.Lang.Object
    {
        private static readonly Resources SystemResources = new Resources();

        public Resources() { }

        // The device-wide resources (framework values; the same tables here).
        public static Resources System => SystemResources;

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();
        public Configuration Configuration { get; } = new Configuration();

        public string GetString(int id)
        {
            string value = ResourceValues.Find(id, "string");
            if (value == null)
            {
                throw new NotFoundException("String resource ID #0x" + id.ToString("x"));
            }
            return value;
        }

        public string GetString(int id, params Java.Lang.Object[] formatArgs)
        {
            return ResourceValues.FormatJava(GetString(id), formatArgs);
        }

        public string GetText(int id) => GetString(id);
        public Java.Lang.ICharSequence GetTextFormatted(int id) => new Java.Lang.String(GetString(id));

        public string[] GetStringArray(int id)
        {
            string[] value = ResourceValues.FindArray(id);
            if (value == null)
            {
                throw new NotFoundException("String array resource ID #0x" + id.ToString("x"));
            }
            return value;
        }

        public bool GetBoolean(int id)
        {
            string value = ResourceValues.Find(id, "bool");
            if (value == null)
            {
                throw new NotFoundException("Boolean resource ID #0x" + id.ToString("x"));
            }
            return string.Equals(value.Trim(), "true", StringComparison.OrdinalIgnoreCase);
        }

        public int GetInteger(int id)
        {
            string value = ResourceValues.Find(id, "integer");
            if (value == null)
            {
                throw new NotFoundException("Integer resource ID #0x" + id.ToString("x"));
            }
            return int.Parse(value.Trim(), CultureInfo.InvariantCulture);
        }

        public float GetDimension(int id)
        {
            string value = ResourceValues.Find(id, "dimen");
            if (value == null)
            {
                throw new NotFoundException("Dimension resource ID #0x" + id.ToString("x"));
            }
            return ResourceValues.ParseDimension(value, DisplayMetrics);
        }

        public int GetDimensionPixelSize(int id)
        {
            float value = GetDimension(id);
            int size = (int)(value + 0.5f);
            // Negative values round toward zero here (-2.7 becomes -2, and -0.3 gives 0), unlike
            // Android, which rounds away from zero and turns any small nonzero negative into -1.
            return size == 0 && value > 0 ? 1 : size;
        }

        public int GetDimensionPixelOffset(int id) => (int)GetDimension(id);

        public int GetColor(int id)
        {
            string value = ResourceValues.Find(id, "color");
            if (value == null)
            {
                throw new NotFoundException("Color resource ID #0x" + id.ToString("x"));
            }
            return ResourceValues.ParseColor(value);
        }

        public int GetColor(int id, Theme theme) => GetColor(id);

        // Drawables are colour placeholders in Resources/values (<drawable name=...>#colour</drawable>);
        // a drawable kept as a file comes back as a plain ColorDrawable.
        public Android.Graphics.Drawables.Drawable GetDrawable(int id)
        {
            string value = ResourceValues.Find(id, "drawable") ?? ResourceValues.Find(id, "color");
            if (value != null)
            {
                return new Android.Graphics.Drawables.ColorDrawable(new Android.Graphics.Color(ResourceValues.ParseColor(value)));
            }
            string name = ResourceValues.GetResourceName(id);
            if (name == null || !(name.Contains(":drawable/") || name.Contains(":mipmap/")))
            {
                throw new NotFoundException("Drawable resource ID #0x" + id.ToString("x"));
            }
            return new Android.Graphics.Drawables.ColorDrawable();
        }

        public Android.Graphics.Drawables.Drawable GetDrawable(int id, Theme theme) => GetDrawable(id);

        public ColorStateList GetColorList(int id) => ColorStateList.ValueOf(GetColor(id));

        public ColorStateList GetColorStateList(int id, Theme theme) => GetColorList(id);

        public int GetIdentifier(string name, string defType, string defPackage) => ResourceValues.GetIdentifier(name, defType, defPackage);

        public string GetResourceName(int resid)
        {
            string name = ResourceValues.GetResourceName(resid);
            if (name == null)
            {
                throw new NotFoundException("Unable to find resource ID #0x" + resid.ToString("x"));
            }
            return name;
        }

        public string GetResourceEntryName(int resid)
        {
            string name = GetResourceName(resid);
            return name.Substring(name.LastIndexOf('/') + 1);
        }

        public partial class NotFoundException : Android.Util.AndroidException
        {
            public NotFoundException() { }
            public NotFoundException(string name) : base(name) { }
        }

        public partial class Theme : Java.Lang.Object
        {
            public Theme(Resources resources) { Resources = resources; }
            public Resources Resources { get; }
        }
    }

    public partial class ColorStateList : Java.Lang.Object
    {
        public ColorStateList(int[][] states, int[] colors)
        {
            States = states;
            Colors = colors;
        }

        public int[][] States { get; }
        public int[] Colors { get; }
        public int DefaultColor => Colors != null && Colors.Length > 0 ? Colors[Colors.Length - 1] : 0;

        public static ColorStateList ValueOf(int color) => new ColorStateList(new[] { new int[0] }, new[] { color });

        /// <summary>
        /// The state set is ignored here and the last colour always comes back, unlike Android,
        /// which returns the colour of the first entry whose states match the given set.
        /// </summary>
        public int GetColorForState(int[] stateSet, int defaultColor) => Colors != null && Colors.Length > 0 ? DefaultColor : defaultColor;
    }

    // The attributes of a view read against a styleable: values the layout gave for it, by attribute name.
    public partial class TypedArray : Java.Lang.Object
    {
        private readonly string[] values;
        private readonly DisplayMetrics metrics;

        public TypedArray(string[] values, DisplayMetrics metrics)
        {
            this.values = values ?? new string[0];
            this.metrics = metrics;
        }

        public int Length() => values.Length;
        public bool HasValue(int index) => index >= 0 && index < values.Length && values[index] != null;
        public string GetString(int index) => HasValue(index) ? ResourceValues.Resolve(values[index]) : null;

        public bool GetBoolean(int index, bool defValue)
        {
            string value = GetString(index);
            return value == null ? defValue : string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
        }

        public int GetInt(int index, int defValue)
        {
            string value = GetString(index);
            return value != null && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int result) ? result : defValue;
        }

        public float GetDimension(int index, float defValue)
        {
            string value = GetString(index);
            return value == null ? defValue : ResourceValues.ParseDimension(value, metrics);
        }

        public int GetDimensionPixelSize(int index, int defValue)
        {
            string value = GetString(index);
            // No minimum of one pixel applies here, so 0.3 gives 0, unlike Android, which turns a
            // small positive dimension into 1.
            return value == null ? defValue : (int)(ResourceValues.ParseDimension(value, metrics) + 0.5f);
        }

        public int GetColor(int index, int defValue)
        {
            string value = GetString(index);
            return value == null ? defValue : ResourceValues.ParseColor(value);
        }

        public int GetResourceId(int index, int defValue)
        {
            if (!HasValue(index))
            {
                return defValue;
            }
            int id = ResourceValues.IdOfReference(values[index]);
            return id == 0 ? defValue : id;
        }

        public void Recycle() { }
    }

    public partial class AssetManager : Java.Lang.Object
    {
        public System.IO.Stream Open(string fileName)
        {
            // Every asset open fails here, unlike Android, which opens the named file from the
            // app's assets.
            throw new Java.IO.FileNotFoundException(fileName);
        }
    }
}
