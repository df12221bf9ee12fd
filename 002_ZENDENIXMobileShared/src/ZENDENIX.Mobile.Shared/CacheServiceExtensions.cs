using System.Collections.Generic;

namespace ZENDENIX.Mobile.Shared
{
    public static class CacheServiceExtensions
    {
        /// <summary>
        /// The cached item under <paramref name="key"/>, or the default of <typeparamref name="T"/> when there is none.
        /// </summary>
        public static T GetItem<T>(this ICacheService cacheService, string key)
        {
            return cacheService != null && cacheService.TryGet(key, out T value) ? value : default;
        }

        /// <summary>
        /// Removes the cached items whose keys contain any of <paramref name="keys"/> (the keys an ApiMethodCachePolicy invalidates).
        /// </summary>
        public static void Remove(this ICacheService cacheService, List<string> keys)
        {
            cacheService?.Remove(keys, true);
        }
    }
}
