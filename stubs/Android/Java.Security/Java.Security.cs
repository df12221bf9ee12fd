// Stand-in for Java.Security (Mono.Android): the "AndroidKeyStore" key store, kept in memory, and its exceptions.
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
                return Stores.TryGetValue(type, out var keys) && keys.TryGetValue(alias, out IKey key) ? key : null;
            }
        }

        public bool ContainsAlias(string alias) => GetKey(alias, null) != null;

        public void DeleteEntry(string alias)
        {
            EnsureLoaded();
            lock (Stores)
            {
                if (Stores.TryGetValue(type, out var keys))
                {
                    keys.Remove(alias);
                }
            }
        }

        internal static void Store(string type, string alias, IKey key)
        {
            lock (Stores)
            {
                if (!Stores.TryGetValue(type, out var keys))
                {
                    keys = new Dictionary<string, IKey>();
                    Stores[type] = keys;
                }
                keys[alias] = key;
            }
        }

        // Forgets every stored key (a new run of the host, e.g. a device without enrolled keys).
        public static void ClearAll()
        {
            lock (Stores)
            {
                Stores.Clear();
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
