// Stand-in for Android.OS.Bundle (Mono.Android): a map of typed values.
using System.Collections.Generic;

namespace Android.OS
{
    public partial interface IParcelable : Android.Runtime.IJavaObject
    {
    }

    public sealed partial class Bundle : Java.Lang.Object, IParcelable
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Bundle() { }

        public Bundle(Bundle other)
        {
            // A null bundle gives an empty copy here, where Android's copy constructor throws
            // NullPointerException.
            if (other != null)
            {
                PutAll(other);
            }
        }

        /// <summary>
        /// Each read gives a new bundle that can be changed. Android's Bundle.Empty is one shared,
        /// immutable bundle.
        /// </summary>
        public static Bundle Empty => new Bundle();

        public int Size() => values.Count;
        public bool IsEmpty => values.Count == 0;
        public ICollection<string> KeySet() => new List<string>(values.Keys);
        public bool ContainsKey(string key) => key != null && values.ContainsKey(key);
        public void Remove(string key) { if (key != null) values.Remove(key); }
        public void Clear() { values.Clear(); }

        public void PutAll(Bundle other)
        {
            foreach (KeyValuePair<string, object> pair in other.values)
            {
                values[pair.Key] = pair.Value;
            }
        }

        // The value kept under the key, as stored (a string, a boxed number, a Bundle, an array, ...).
        public object Get(string key) => key != null && values.TryGetValue(key, out object value) ? value : null;

        public void PutString(string key, string value) { values[key] = value; }
        public void PutInt(string key, int value) { values[key] = value; }
        public void PutLong(string key, long value) { values[key] = value; }
        public void PutBoolean(string key, bool value) { values[key] = value; }
        public void PutDouble(string key, double value) { values[key] = value; }
        public void PutFloat(string key, float value) { values[key] = value; }
        public void PutBundle(string key, Bundle value) { values[key] = value; }
        public void PutParcelable(string key, IParcelable value) { values[key] = value; }
        public void PutSerializable(string key, Java.IO.ISerializable value) { values[key] = value; }
        public void PutStringArray(string key, string[] value) { values[key] = value; }
        public void PutIntArray(string key, int[] value) { values[key] = value; }
        /// <summary>
        /// The list is copied, so later changes to the caller's list do not show here. Android
        /// keeps the list it is given.
        /// </summary>
        public void PutStringArrayList(string key, IList<string> value) { values[key] = value == null ? null : new List<string>(value); }

        public string GetString(string key) => Get(key) as string;
        public string GetString(string key, string defaultValue) => Get(key) is string value ? value : defaultValue;
        public int GetInt(string key) => GetInt(key, 0);
        public int GetInt(string key, int defaultValue) => Get(key) is int value ? value : defaultValue;
        public long GetLong(string key) => GetLong(key, 0L);
        public long GetLong(string key, long defaultValue) => Get(key) is long value ? value : defaultValue;
        public bool GetBoolean(string key) => GetBoolean(key, false);
        public bool GetBoolean(string key, bool defaultValue) => Get(key) is bool value ? value : defaultValue;
        public double GetDouble(string key) => GetDouble(key, 0d);
        public double GetDouble(string key, double defaultValue) => Get(key) is double value ? value : defaultValue;
        public float GetFloat(string key) => GetFloat(key, 0f);
        public float GetFloat(string key, float defaultValue) => Get(key) is float value ? value : defaultValue;
        public Bundle GetBundle(string key) => Get(key) as Bundle;
        public Java.Lang.Object GetParcelable(string key) => Get(key) as Java.Lang.Object;
        public Java.IO.ISerializable GetSerializable(string key) => Get(key) as Java.IO.ISerializable;
        public string[] GetStringArray(string key) => Get(key) as string[];
        public int[] GetIntArray(string key) => Get(key) as int[];
        public IList<string> GetStringArrayList(string key) => Get(key) as IList<string>;

        public override string ToString() => "Bundle[" + string.Join(", ", values.Keys) + "]";
    }
}
