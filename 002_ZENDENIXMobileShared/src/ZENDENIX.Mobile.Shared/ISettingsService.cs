/*
 * Typed settings store used with or without an explicit string key; the Func overloads supply a
 * generator for a default value.
 */
using System;

namespace ZENDENIX.Mobile.Shared
{
    public interface ISettingsService
    {
        T Get<T>();

        T Get<T>(string key);

        T Get<T>(Func<T> defaultGenerator);

        T Get<T>(string key, Func<T> defaultGenerator);

        void Save<T>(T value);

        void Save<T>(string key, T value);

        void Remove(string key);
    }
}
