/*
 * Contract for a keyed cache of values of any type. Set optionally takes a CachePolicy, and
 * lookups and removals work by exact key or partial match. GetKey builds a key from a method name
 * and request objects.
 */
using System.Collections.Generic;
using static ZENDENIX.Mobile.Shared.CommonEnums;

namespace ZENDENIX.Mobile.Shared
{
    public interface ICacheService
    {
        bool ContainsKey(string key);

        IEnumerable<string> GetKeysContaining(string partialKey, bool reverse = false);

        void Set<T>(string key, T item, CachePolicy cachePolicy);
        void Set<T>(string key, T item);
        
        bool TryGet<T>(string key, out T value);

        void Remove(string key);

        void Remove(string key, bool matchPartial);

        void Remove(List<string> keys, bool matchPartial);

        void Clear();

        string GetKey(string methodName, params object[] requests);

        ApiMethodCachePolicy GetMethodCachePolicy(string serviceName, string methodName);
    }
}
