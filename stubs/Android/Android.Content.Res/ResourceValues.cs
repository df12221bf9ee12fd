// Stand-in for the resource table of an Android app (aapt's resources.arsc): ids come from the
// app's generated Resource class, values from its Resources/values XML (embedded in the app assembly).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.Util;

namespace Android.Content.Res
{
    public static partial class ResourceValues
    {
        private static readonly object Gate = new object();
        private static readonly Dictionary<string, string> Values = new Dictionary<string, string>();
        private static readonly Dictionary<string, string[]> Arrays = new Dictionary<string, string[]>();
        private static Dictionary<int, (string Type, string Name)> namesById;
        private static Dictionary<string, int> idsByName;
        private static Type resourceClass;
        private static bool valuesLoaded;

        // The app's generated Resource class; found among the loaded assemblies when not set.
        public static Type ResourceClass
        {
            get
            {
                lock (Gate)
                {
                    return resourceClass ??= FindResourceClass();
                }
            }
            set
            {
                lock (Gate)
                {
                    resourceClass = value;
                    namesById = null;
                    idsByName = null;
                    valuesLoaded = false;
                }
            }
        }

        // Adds the values of one Resources/values XML file (<resources> with string, color, dimen, bool, integer, arrays, item).
        public static void LoadValuesXml(string xml)
        {
            XElement root = XElement.Parse(xml);
            lock (Gate)
            {
                foreach (XElement element in root.Elements())
                {
                    string name = (string)element.Attribute("name");
                    if (name == null)
                    {
                        continue;
                    }
                    string kind = element.Name.LocalName;
                    if (kind == "item")
                    {
                        kind = (string)element.Attribute("type") ?? "item";
                    }
                    switch (kind)
                    {
                        case "string-array":
                        case "integer-array":
                        case "array":
                            Arrays[name] = element.Elements("item").Select(i => Unescape(i.Value)).ToArray();
                            break;
                        case "plurals":
                        case "style":
                        case "declare-styleable":
                        case "attr":
                            // Plurals, styles and attributes are dropped, so no quantity string or
                            // style value can be looked up from them, as it can on Android.
                            break;
                        default:
                            Values[kind + "/" + name] = kind == "string" ? Unescape(InnerText(element)) : element.Value.Trim();
                            break;
                    }
                }
            }
        }

        // The value of the resource with this id if it is of the given type (string, color, dimen, bool, integer, drawable).
        public static string Find(int id, string type)
        {
            EnsureLoaded();
            (string Type, string Name) entry;
            lock (Gate)
            {
                if (!namesById.TryGetValue(id, out entry))
                {
                    return null;
                }
            }
            if (entry.Type != type && !(type == "color" && entry.Type == "drawable"))
            {
                return null;
            }
            return Resolve("@" + entry.Type + "/" + entry.Name);
        }

        public static string[] FindArray(int id)
        {
            EnsureLoaded();
            lock (Gate)
            {
                return namesById.TryGetValue(id, out var entry) && Arrays.TryGetValue(entry.Name, out string[] items)
                    ? items.Select(Resolve).ToArray()
                    : null;
            }
        }

        // Follows "@type/name" references to the final value; plain values come back as they are.
        public static string Resolve(string value)
        {
            EnsureLoaded();
            for (int depth = 0; value != null && depth < 10; depth++)
            {
                if (!value.StartsWith("@", StringComparison.Ordinal) || value.StartsWith("@+", StringComparison.Ordinal))
                {
                    return value;
                }
                string key = value.Substring(1);
                if (key.StartsWith("android:", StringComparison.Ordinal))
                {
                    // Only the few framework values in AndroidValue are known; any other android:
                    // reference resolves to null.
                    return AndroidValue(key.Substring("android:".Length));
                }
                lock (Gate)
                {
                    if (!Values.TryGetValue(key, out string next) && !(key.StartsWith("drawable/", StringComparison.Ordinal) && Values.TryGetValue("color/" + key.Substring(9), out next)))
                    {
                        return null;
                    }
                    value = next;
                }
            }
            return value;
        }

        public static int IdOfReference(string reference)
        {
            if (reference == null || !reference.StartsWith("@", StringComparison.Ordinal))
            {
                return 0;
            }
            string key = reference.TrimStart('@', '+');
            int slash = key.IndexOf('/');
            return slash < 0 ? 0 : GetIdentifier(key.Substring(slash + 1), key.Substring(0, slash), null);
        }

        public static int GetIdentifier(string name, string defType, string defPackage)
        {
            // Framework ids are never found here, and a name in the "package:type/name" form,
            // which Android accepts, finds nothing; defPackage is otherwise not looked at.
            if (defPackage == "android" || name == null)
            {
                return 0;
            }
            EnsureLoaded();
            lock (Gate)
            {
                return idsByName.TryGetValue(defType + "/" + name, out int id) ? id : 0;
            }
        }

        public static string GetResourceName(int id)
        {
            EnsureLoaded();
            lock (Gate)
            {
                return namesById.TryGetValue(id, out var entry)
                    ? (Android.App.Application.Context?.PackageName ?? Context.DefaultPackageName) + ":" + entry.Type + "/" + entry.Name
                    : null;
            }
        }

        public static float ParseDimension(string value, DisplayMetrics metrics)
        {
            value = Resolve(value)?.Trim() ?? "0";
            Match match = Regex.Match(value, @"^(-?[0-9]*\.?[0-9]+)\s*(dp|dip|sp|px|pt|in|mm)?$");
            if (!match.Success)
            {
                return 0f;
            }
            float number = float.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
            switch (match.Groups[2].Value)
            {
                case "dp":
                case "dip":
                    return TypedValue.ApplyDimension(ComplexUnitType.Dip, number, metrics);
                case "sp":
                    return TypedValue.ApplyDimension(ComplexUnitType.Sp, number, metrics);
                case "pt":
                    return TypedValue.ApplyDimension(ComplexUnitType.Pt, number, metrics);
                case "in":
                    return TypedValue.ApplyDimension(ComplexUnitType.In, number, metrics);
                case "mm":
                    return TypedValue.ApplyDimension(ComplexUnitType.Mm, number, metrics);
                default:
                    return number;
            }
        }

        // "#RGB", "#ARGB", "#RRGGBB" or "#AARRGGBB" (or a reference to one) as an ARGB int.
        public static int ParseColor(string value)
        {
            value = Resolve(value)?.Trim();
            if (value == null || !value.StartsWith("#", StringComparison.Ordinal))
            {
                return 0;
            }
            string hex = value.Substring(1);
            if (hex.Length == 3 || hex.Length == 4)
            {
                hex = string.Concat(hex.Select(c => new string(c, 2)));
            }
            if (hex.Length == 6)
            {
                hex = "FF" + hex;
            }
            return unchecked((int)uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture));
        }

        // Applies a Java format string ("%s", "%1$s", "%d", "%.2f", "%%") to the arguments.
        public static string FormatJava(string format, object[] args)
        {
            int next = 0;
            // Only conversions s, S, d, f, x, X, % and n are recognized, and of the flags only
            // comma grouping is honored; width and padding are dropped, so "%5d" with 42 gives
            // "42" where Java gives "   42".
            return Regex.Replace(format, @"%(?:(\d+)\$)?([-#+ 0,(]*)(\d+)?(?:\.(\d+))?([sdfSxX%n])", match =>
            {
                char conversion = match.Groups[5].Value[0];
                if (conversion == '%')
                {
                    return "%";
                }
                if (conversion == 'n')
                {
                    return "\n";
                }
                int index = match.Groups[1].Success ? int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture) - 1 : next++;
                object arg = args != null && index < args.Length ? args[index] : null;
                if (arg is Java.Lang.Object javaObject)
                {
                    arg = javaObject.ToNetObject();
                }
                switch (conversion)
                {
                    case 'd':
                        return Convert.ToInt64(arg, CultureInfo.InvariantCulture).ToString(match.Groups[2].Value.Contains(",") ? "N0" : "D", CultureInfo.InvariantCulture);
                    case 'f':
                        int digits = match.Groups[4].Success ? int.Parse(match.Groups[4].Value, CultureInfo.InvariantCulture) : 6;
                        return Convert.ToDouble(arg, CultureInfo.InvariantCulture).ToString((match.Groups[2].Value.Contains(",") ? "N" : "F") + digits, CultureInfo.InvariantCulture);
                    case 'x':
                    case 'X':
                        string hex = Convert.ToInt64(arg, CultureInfo.InvariantCulture).ToString("x", CultureInfo.InvariantCulture);
                        return conversion == 'X' ? hex.ToUpperInvariant() : hex;
                    case 'S':
                        return Convert.ToString(arg, CultureInfo.InvariantCulture)?.ToUpperInvariant() ?? "NULL";
                    default:
                        return Convert.ToString(arg, CultureInfo.InvariantCulture) ?? "null";
                }
            });
        }

        private static void EnsureLoaded()
        {
            lock (Gate)
            {
                if (namesById == null)
                {
                    namesById = new Dictionary<int, (string, string)>();
                    idsByName = new Dictionary<string, int>();
                    Type type = resourceClass ??= FindResourceClass();
                    if (type != null)
                    {
                        foreach (Type nested in type.GetNestedTypes())
                        {
                            if (nested.Name == "Styleable")
                            {
                                continue;
                            }
                            string kind = ResourceTypeName(nested.Name);
                            foreach (FieldInfo field in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
                            {
                                if (field.FieldType == typeof(int))
                                {
                                    int id = (int)field.GetValue(null);
                                    namesById.TryAdd(id, (kind, field.Name));
                                    idsByName[kind + "/" + field.Name] = id;
                                }
                            }
                        }
                    }
                }
                if (!valuesLoaded && resourceClass != null)
                {
                    valuesLoaded = true;
                    Assembly assembly = resourceClass.Assembly;
                    // as Android picks resources: values/ first, then values-large/ over it on a large screen
                    string[] folders = LargeScreen ? new[] { "values", "values-large" } : new[] { "values" };
                    foreach (string name in folders.SelectMany(folder => assembly.GetManifestResourceNames().Where(n => InFolder(n, folder))))
                    {
                        {
                            using (Stream stream = assembly.GetManifestResourceStream(name))
                            using (StreamReader reader = new StreamReader(stream))
                            {
                                LoadValuesXml(reader.ReadToEnd());
                            }
                        }
                    }
                }
            }
        }

        // A large screen (a tablet): the values-large resources apply and the screen is 1280 x 800 dp, landscape.
        public static bool LargeScreen
        {
            get => largeScreen;
            set
            {
                lock (Gate)
                {
                    largeScreen = value;
                    valuesLoaded = false;
                }
            }
        }

        private static bool largeScreen;

        private static bool InFolder(string resource, string folder)
        {
            string lower = resource.ToLowerInvariant().Replace('\\', '/');
            return lower.EndsWith(".xml", StringComparison.Ordinal) && (lower.StartsWith("resources/" + folder + "/", StringComparison.Ordinal) || lower.Contains(".resources." + folder + "."));
        }

        private static Type FindResourceClass()
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly == typeof(ResourceValues).Assembly || assembly.IsDynamic)
                {
                    continue;
                }
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                Type found = types.FirstOrDefault(t => t.Name == "Resource" && t.IsClass && t.GetNestedType("Id") != null && t.GetNestedType("Layout") != null);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        private static string ResourceTypeName(string nestedName)
        {
            switch (nestedName)
            {
                case "Dimension":
                    return "dimen";
                case "Boolean":
                    return "bool";
                case "Animation":
                    return "anim";
                case "Attribute":
                    return "attr";
                default:
                    return nestedName.ToLowerInvariant();
            }
        }

        private static string AndroidValue(string key)
        {
            switch (key)
            {
                case "color/white":
                    return "#FFFFFFFF";
                case "color/black":
                    return "#FF000000";
                case "color/transparent":
                    return "#00000000";
                case "string/ok":
                    return "OK";
                case "string/cancel":
                    return "Cancel";
                case "string/yes":
                    return "Yes";
                case "string/no":
                    return "No";
                default:
                    return null;
            }
        }

        private static string InnerText(XElement element)
        {
            StringBuilder text = new StringBuilder();
            foreach (XNode node in element.Nodes())
            {
                // Markup inside a string, such as a bold tag, stays in the text as raw XML, where
                // Android keeps only the text and turns the tags into styling.
                text.Append(node is XText t ? t.Value : node.ToString());
            }
            return text.ToString();
        }

        private static string Unescape(string value)
        {
            value = value.Trim();
            if (value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"')
            {
                value = value.Substring(1, value.Length - 2);
            }
            return value.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\@", "@").Replace("\\?", "?");
        }
    }
}
