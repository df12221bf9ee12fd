// Stand-in for Java.Security (Mono.Android): the "AndroidKeyStore" key store, kept in memory and in a file of the
// device's data folder (keys survive a restart of the app, as on Android), and its exceptions.
using System;
using System.Collections.Generic;

namespace Java.Security
{
    public partial interface IKey : Android.Runtime.IJavaObject
    {
        string Algorithm { get; }
    }

    public sealed partial class KeyStore : Java.Lang.Object
    {
        // Keys by store type, then alias; generated keys land here (see Javax.Crypto.KeyGenerator).
        private static readonly Dictionary<string, Dictionary<string, IKey>> Stores = new Dictionary<string, Dictionary<string, IKey>>();

        private readonly string type;
        private bool loaded;

        private KeyStore(string type) { this.type = type; }

        public string Type => type;

        public static KeyStore GetInstance(string type)
        {
            // Only "AndroidKeyStore" is known here, while Android also offers other store types
            // such as "PKCS12".
            if (type != "AndroidKeyStore")
            {
                throw new KeyStoreException(type + " not found");
            }
            return new KeyStore(type);
        }

        public void Load(KeyStore.ILoadStoreParameter param)
        {
            loaded = true;
        }

        public IKey GetKey(string alias, char[] password)
        {
            EnsureLoaded();
            lock (Stores)
            {
                ReadFile();
                return Stores.TryGetValue(type, out var keys) && keys.TryGetValue(alias, out IKey key) ? key : null;
            }
        }

        public bool ContainsAlias(string alias) => GetKey(alias, null) != null;

        public void DeleteEntry(string alias)
        {
            EnsureLoaded();
            lock (Stores)
            {
                ReadFile();
                if (Stores.TryGetValue(type, out var keys))
                {
                    keys.Remove(alias);
                }
                WriteFile();
            }
        }

        internal static void Store(string type, string alias, IKey key)
        {
            lock (Stores)
            {
                ReadFile();
                if (!Stores.TryGetValue(type, out var keys))
                {
                    keys = new Dictionary<string, IKey>();
                    Stores[type] = keys;
                }
                keys[alias] = key;
                WriteFile();
            }
        }

        // The file of the data folder the keys are kept in, read once per run (Context.DataDirectory).
        private static string file;

        private static void ReadFile()
        {
            string path = System.IO.Path.Combine(Android.Content.Context.DataDirectory, "keystore");
            if (file == path)
            {
                return;
            }
            file = path;
            Stores.Clear();
            if (!System.IO.File.Exists(path))
            {
                return;
            }
            foreach (string line in System.IO.File.ReadAllLines(path))
            {
                string[] parts = line.Split('\t');
                if (parts.Length == 4)
                {
                    if (!Stores.TryGetValue(parts[0], out var keys))
                    {
                        keys = new Dictionary<string, IKey>();
                        Stores[parts[0]] = keys;
                    }
                    keys[parts[1]] = new Javax.Crypto.SecretKey(parts[2], Convert.FromBase64String(parts[3]));
                }
            }
        }

        private static void WriteFile()
        {
            var lines = new List<string>();
            foreach (var store in Stores)
            {
                foreach (var key in store.Value)
                {
                    // Only SecretKey entries are written, so other kinds of key stay only in
                    // memory and are gone once the file is read again, while AndroidKeyStore also
                    // keeps key pairs across restarts.
                    if (key.Value is Javax.Crypto.SecretKey secret)
                    {
                        // The key bytes are written Base64-encoded into a plain file in the data
                        // folder, while AndroidKeyStore never lets the app read a key's material.
                        lines.Add(store.Key + "\t" + key.Key + "\t" + secret.Algorithm + "\t" + Convert.ToBase64String(secret.Material));
                    }
                }
            }
            System.IO.File.WriteAllLines(file, lines);
        }

        // Forgets every stored key (a new run of the host, e.g. a device without enrolled keys).
        public static void ClearAll()
        {
            lock (Stores)
            {
                Stores.Clear();
                file = null;
            }
        }

        private void EnsureLoaded()
        {
            if (!loaded)
            {
                throw new KeyStoreException("KeyStore not initialized");
            }
        }

        public partial interface ILoadStoreParameter : Android.Runtime.IJavaObject
        {
        }
    }

    public partial class GeneralSecurityException : Java.Lang.Exception
    {
        public GeneralSecurityException() { }
        public GeneralSecurityException(string message) : base(message) { }
    }

    public partial class KeyStoreException : GeneralSecurityException
    {
        public KeyStoreException() { }
        public KeyStoreException(string message) : base(message) { }
    }

    public partial class KeyException : GeneralSecurityException
    {
        public KeyException() { }
        public KeyException(string message) : base(message) { }
    }

    public partial class InvalidKeyException : KeyException
    {
        public InvalidKeyException() { }
        public InvalidKeyException(string message) : base(message) { }
    }

    public partial class NoSuchAlgorithmException : GeneralSecurityException
    {
        public NoSuchAlgorithmException() { }
        public NoSuchAlgorithmException(string message) : base(message) { }
    }
}

namespace Java.Security.Spec
{
    public partial interface IAlgorithmParameterSpec : Android.Runtime.IJavaObject
    {
    }
}
