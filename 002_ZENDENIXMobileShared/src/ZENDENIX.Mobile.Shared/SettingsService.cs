/*
 * Stores and reads typed values by string key through an injected IDurableStorage, and serializes
 * every storage call with one lock. Overloads without a key use the type argument's full name, so
 * Save<Foo>(x) and Get<Foo>() meet at the same entry. A missing key falls back to a default
 * generator, and saving null deletes the entry instead of storing it.
 */
using System;

namespace ZENDENIX.Mobile.Shared
{
    /// <summary>
    /// Keeps values on the device through the platform's durable storage; a value without a key is kept under its type's full name.
    /// </summary>
    public class SettingsService : ISettingsService
    {
        private readonly IDurableStorage storage;
        /// <summary>
        /// This lock belongs to this instance only, so it does not coordinate with other instances
        /// that share the same storage.
        /// </summary>
        private readonly object sync = new object();

        public SettingsService(IDurableStorage storage)
        {
            this.storage = storage ?? throw new ArgumentNullException(nameof(storage));
        }

        public T Get<T>()
        {
            return Get<T>(KeyOf<T>());
        }

        public T Get<T>(string key)
        {
            return Get(key, () => default(T));
        }

        public T Get<T>(Func<T> defaultGenerator)
        {
            return Get(KeyOf<T>(), defaultGenerator);
        }

        public T Get<T>(string key, Func<T> defaultGenerator)
        {
            lock (sync)
            {
                if (storage.TryGet(key, out T value))
                {
                    return value;
                }
            }

            // The generator runs after the lock is released, so it may call back into this
            // service. A null generator yields default(T).
            return defaultGenerator == null ? default : defaultGenerator();
        }

        public void Save<T>(T value)
        {
            Save(KeyOf<T>(), value);
        }

        public void Save<T>(string key, T value)
        {
            lock (sync)
            {
                if (value == null)
                {
                    storage.Remove(key);
                }
                else
                {
                    storage.Set(key, value);
                }
            }
        }

        public void Remove(string key)
        {
            lock (sync)
            {
                storage.Remove(key);
            }
        }

        /// <summary>
        /// The key comes from the compile-time type argument, not from the runtime type of the
        /// value, so Save&lt;object&gt;(x) is keyed under System.Object.
        /// </summary>
        private static string KeyOf<T>()
        {
            return typeof(T).FullName;
        }
    }
}
