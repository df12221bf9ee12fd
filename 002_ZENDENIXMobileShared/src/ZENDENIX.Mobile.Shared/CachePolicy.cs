using System;
using System.Collections.Generic;

namespace ZENDENIX.Mobile.Shared
{
    /// <summary>
    /// How long an item stays in the cache
    /// </summary>
    public class CachePolicy
    {
        public TimeSpan Duration { get; set; }

        public static CachePolicy WithDuration(TimeSpan duration)
        {
            return new CachePolicy { Duration = duration };
        }
    }

    /// <summary>
    /// The caching rule of one data service method: how long its result is kept and which cached keys a call invalidates
    /// </summary>
    public class ApiMethodCachePolicy
    {
        public TimeSpan ExpirationTimeSpan { get; set; }

        public List<string> InvalidatesKeys { get; set; } = new List<string>();
    }
}
