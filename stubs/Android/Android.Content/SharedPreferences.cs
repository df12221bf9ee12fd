// Stand-in for Android.Content.ISharedPreferences (Mono.Android): a key/value file under the device's data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Android.Content
{
    public partial interface ISharedPreferences : Android.Runtime.IJavaObject
    {
        IDictionary<string, object> All { get; }
        bool Contains(string key);
        string GetString(string key, string defValue);
        int GetInt(string key, int defValue);
        long GetLong(string key, long defValue);
        float GetFloat(string key, float defValue);
        bool GetBoolean(string key, bool defValue);
        ISharedPreferencesEditor Edit();
    }

    public partial interface ISharedPreferencesEditor : Android.Runtime.IJavaObject
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutLong(string key, long value);
        ISharedPreferencesEditor PutFloat(string key, float value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor Remove(string key);
        ISharedPreferencesEditor Clear();
        bool Commit();
        void Apply();
    }

    // One preferences file (Android's shared_prefs/NAME.xml), shared by every caller that opens it.
    internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        private static readonly Dictionary<string, SharedPreferences> Open_ = new Dictionary<string, SharedPreferences>();
        private readonly string path;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        private SharedPreferences(string path)
        {
            this.path = path;
            Load();
        }

        public static SharedPreferences Open(string path)
        {
            lock (Open_)
            {
                if (!Open_.TryGetValue(path, out SharedPreferences prefs))
                {
                    prefs = new SharedPreferences(path);
                    Open_[path] = prefs;
                }
                return prefs;
            }
        }

        public IDictionary<string, object> All
        {
            get
            {
                lock (values)
                {
                    return new Dictionary<string, object>(values);
                }
            }
        }

        public bool Contains(string key)
        {
            lock (values)
            {
                return values.ContainsKey(key);
            }
        }

        private T Get<T>(string key, T defValue)
        {
            lock (values)
            {
                // A stored value of another type gives defValue in this stub. Android throws
                // ClassCastException instead, as when GetInt reads a key saved by PutString.
                return values.TryGetValue(key, out object value) && value is T typed ? typed : defValue;
            }
        }

        public string GetString(string key, string defValue) => Get(key, defValue);
        public int GetInt(string key, int defValue) => Get(key, defValue);
        public long GetLong(string key, long defValue) => Get(key, defValue);
        public float GetFloat(string key, float defValue) => Get(key, defValue);
        public bool GetBoolean(string key, bool defValue) => Get(key, defValue);

        public ISharedPreferencesEditor Edit() => new Editor(this);

        private void Apply(Dictionary<string, object> changes, HashSet<string> removals, bool clear)
        {
            lock (values)
            {
                if (clear)
                {
                    values.Clear();
                }
                foreach (string key in removals)
                {
                    values.Remove(key);
                }
                foreach (KeyValuePair<string, object> change in changes)
                {
                    values[change.Key] = change.Value;
                }
                Save();
            }
        }

        private void Load()
        {
            if (!File.Exists(path))
            {
                return;
            }
            XElement root = XElement.Load(path);
            foreach (XElement element in root.Elements())
            {
                string name = (string)element.Attribute("name");
                string value = (string)element.Attribute("value");
                switch (element.Name.LocalName)
                {
                    case "string":
                        values[name] = element.Value;
                        break;
                    case "int":
                        values[name] = int.Parse(value, CultureInfo.InvariantCulture);
                        break;
                    case "long":
                        values[name] = long.Parse(value, CultureInfo.InvariantCulture);
                        break;
                    case "float":
                        values[name] = float.Parse(value, CultureInfo.InvariantCulture);
                        break;
                    case "boolean":
                        values[name] = value == "true";
                        break;
                }
            }
        }

        private void Save()
        {
            XElement root = new XElement("map", values.OrderBy(p => p.Key, StringComparer.Ordinal).Select(pair =>
            {
                switch (pair.Value)
                {
                    case int i:
                        return new XElement("int", new XAttribute("name", pair.Key), new XAttribute("value", i.ToString(CultureInfo.InvariantCulture)));
                    case long l:
                        return new XElement("long", new XAttribute("name", pair.Key), new XAttribute("value", l.ToString(CultureInfo.InvariantCulture)));
                    case float f:
                        return new XElement("float", new XAttribute("name", pair.Key), new XAttribute("value", f.ToString("R", CultureInfo.InvariantCulture)));
                    case bool b:
                        return new XElement("boolean", new XAttribute("name", pair.Key), new XAttribute("value", b ? "true" : "false"));
                    default:
                        return new XElement("string", new XAttribute("name", pair.Key), pair.Value as string ?? string.Empty);
                }
            }));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            string temp = path + ".tmp";
            root.Save(temp);
            File.Move(temp, path, true);
        }

        private sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            private readonly SharedPreferences owner;
            private readonly Dictionary<string, object> changes = new Dictionary<string, object>();
            private readonly HashSet<string> removals = new HashSet<string>();
            private bool clear;

            public Editor(SharedPreferences owner) { this.owner = owner; }

            private ISharedPreferencesEditor Put(string key, object value)
            {
                if (value == null)
                {
                    changes.Remove(key);
                    removals.Add(key);
                }
                else
                {
                    changes[key] = value;
                }
                return this;
            }

            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);
            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);
            public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);
            public ISharedPreferencesEditor PutFloat(string key, float value) => Put(key, value);
            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);

            public ISharedPreferencesEditor Remove(string key)
            {
                changes.Remove(key);
                removals.Add(key);
                return this;
            }

            public ISharedPreferencesEditor Clear()
            {
                clear = true;
                return this;
            }

            /// <summary>
            /// This stub writes the file before returning and answers true. A failed write throws
            /// from here, whereas Android's commit returns false.
            /// </summary>
            public bool Commit()
            {
                owner.Apply(changes, removals, clear);
                changes.Clear();
                removals.Clear();
                clear = false;
                return true;
            }

            /// <summary>
            /// This stub writes synchronously. Android's apply updates memory at once but writes
            /// the file in the background.
            /// </summary>
            public void Apply() => Commit();
        }
    }
}
