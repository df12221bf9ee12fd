/*
 * Keeps values in one dictionary guarded by a single lock, each with an optional UTC expiry, and
 * holds a static table of caching rules per data service method. Expiry is lazy: reading an
 * expired key removes it, and listing keys first sweeps out every expired entry. GetKey builds a
 * call's cache key from its method name and the JSON of its arguments. GetMethodCachePolicy tells
 * how long that result may be kept and which method names the call invalidates. Remove with
 * partial matching then drops every key containing one of those names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Shared
{
    /// <summary>
    /// In-memory cache of the app (data service responses and small app values), safe across threads.
    /// Items set with a CachePolicy expire after its Duration; items set without one stay until removed.
    /// </summary>
    public class CacheService : ICacheService
    {
        /// <summary>
        /// Used for the lookups in the table. The write entries in the table use TimeSpan.Zero,
        /// which Set treats as "store nothing".
        /// </summary>
        private static readonly TimeSpan LookupDuration = TimeSpan.FromHours(1);
        private static readonly TimeSpan ReportListDuration = TimeSpan.FromMinutes(5);

        /// <summary>
        /// These are method-name fragments, not full keys: invalidation removes every cached key
        /// that contains one of them, whatever its arguments.
        /// </summary>
        private static readonly List<string> ReportListKeys = new List<string> { "GetMyReportsByPropertyAsync", "GetRecentReportsAsync" };
        private static readonly List<string> PropertyNoteKeys = new List<string> { "GetPropertyNoteAsync", "GetPropertyNotesAsync", "GetRecentPropertyNotesAsync" };

        /// <summary>
        /// The caching rules per "Service.Method": lookups that do not change during a session are kept an hour,
        /// the report lists (which the app expires itself when a report is ready or on refresh) a few minutes;
        /// every other result is not cached. Writes invalidate the cached results they change.
        /// </summary>
        private static readonly Dictionary<string, ApiMethodCachePolicy> MethodPolicies = new Dictionary<string, ApiMethodCachePolicy>(StringComparer.Ordinal)
        {
            ["SettingsDataService.GetConfigAsync"] = Policy(LookupDuration),
            ["SettingsDataService.GetLookupsAsync"] = Policy(LookupDuration),
            ["PropertySearchesDataService.GetSortColumnsAsync"] = Policy(LookupDuration),
            ["ReportsDataService.GetReportTypesAsync"] = Policy(LookupDuration),

            ["ReportsDataService.GetMyReportsByPropertyAsync"] = Policy(ReportListDuration),
            ["ReportsDataService.GetRecentReportsAsync"] = Policy(ReportListDuration),
            ["ReportsDataService.GetReportStatusAsync"] = Policy(TimeSpan.Zero, ReportListKeys),
            ["ReportsDataService.RequestReportAsync"] = Policy(TimeSpan.Zero, ReportListKeys),
            ["ReportsDataService.RerunPropertyReportTypesReportAsync"] = Policy(TimeSpan.Zero, ReportListKeys),

            ["PropertyNotesDataService.SavePropertyNoteAsync"] = Policy(TimeSpan.Zero, PropertyNoteKeys),
            ["PropertyNotesDataService.DeletePropertyNoteAsync"] = Policy(TimeSpan.Zero, PropertyNoteKeys),

            ["PropertySearchesDataService.SaveSearchCriteriaAsync"] = Policy(TimeSpan.Zero, new List<string> { "GetSearchCriteriaAsync" }),

            ["SavedDataService.SavePropertyAsync"] = Policy(TimeSpan.Zero, new List<string> { "GetPropertiesAsync" }),
            ["SavedDataService.DeletePropertyAsync"] = Policy(TimeSpan.Zero, new List<string> { "GetPropertiesAsync" }),
            ["SavedDataService.SaveSearchAsync"] = Policy(TimeSpan.Zero, new List<string> { "GetSearchesAsync" }),
            ["SavedDataService.DeleteSearchAsync"] = Policy(TimeSpan.Zero, new List<string> { "GetSearchesAsync" }),

            ["RecentDataService.LogPropertyAsync"] = Policy(TimeSpan.Zero, new List<string> { "GetPropertiesAsync" }),
            ["RecentDataService.LogPropertyByLocationAsync"] = Policy(TimeSpan.Zero, new List<string> { "GetPropertiesAsync" }),
            ["RecentDataService.LogSearchByLocationAsync"] = Policy(TimeSpan.Zero, new List<string> { "GetSearchesAsync" }),
            ["RecentDataService.LogSearchByRadiusAsync"] = Policy(TimeSpan.Zero, new List<string> { "GetSearchesAsync" }),

            ["UsersDataService.SaveSettingAsync"] = Policy(TimeSpan.Zero, new List<string> { "GetSettingsAsync", "GetLoginDataAsync" }),
            ["UsersDataService.SaveSettingsAsync"] = Policy(TimeSpan.Zero, new List<string> { "GetSettingsAsync", "GetLoginDataAsync" }),
            ["UsersDataService.DeleteSettingAsync"] = Policy(TimeSpan.Zero, new List<string> { "GetSettingsAsync", "GetLoginDataAsync" }),
            ["UsersDataService.SaveProfileAsync"] = Policy(TimeSpan.Zero, new List<string> { "GetProfileAsync", "GetLoginDataAsync" }),
            ["UsersDataService.SaveMlsOfficeBrokerOptInVoteAsync"] = Policy(TimeSpan.Zero, new List<string> { "GetProfileAsync", "GetLoginDataAsync" }),
            ["UsersDataService.SaveDeviceAsync"] = Policy(TimeSpan.Zero, new List<string> { "GetDevicesAsync" }),
            ["UsersDataService.DeleteDeviceAsync"] = Policy(TimeSpan.Zero, new List<string> { "GetDevicesAsync" }),
            ["UsersDataService.SetLinkedDevicesAsync"] = Policy(TimeSpan.Zero, new List<string> { "GetDevicesAsync" }),
        };

        /// <summary>
        /// Compact JSON with DateTimes converted to UTC, so the same arguments give the same key
        /// text. Reference loops in an argument graph are skipped instead of making serialization
        /// fail.
        /// </summary>
        private static readonly JsonSerializerSettings KeySerializerSettings = new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Formatting = Formatting.None,
            DateTimeZoneHandling = DateTimeZoneHandling.Utc
        };

        /// <summary>
        /// Guards items. Every public member that touches the dictionary takes this lock, and the
        /// private helpers expect it to be held already.
        /// </summary>
        private readonly object sync = new object();
        private readonly Dictionary<string, Entry> items = new Dictionary<string, Entry>(StringComparer.Ordinal);

        public bool ContainsKey(string key)
        {
            if (key == null)
            {
                return false;
            }

            lock (sync)
            {
                // TryGetEntry drops the key if it has expired, so even this read can change the
                // dictionary; that is why it runs under the lock.
                return TryGetEntry(key, out _);
            }
        }

        /// <summary>
        /// The keys that contain <paramref name="partialKey"/>; with <paramref name="reverse"/>, the keys that <paramref name="partialKey"/> contains
        /// (the cached results of broader requests), longest first.
        /// </summary>
        public IEnumerable<string> GetKeysContaining(string partialKey, bool reverse = false)
        {
            // Empty text is contained in every key, so this case returns nothing instead.
            if (string.IsNullOrEmpty(partialKey))
            {
                return new List<string>();
            }

            lock (sync)
            {
                // Sweeps expired entries first, so no returned key has already expired.
                RemoveExpired();
                // With reverse, it finds the cached keys that occur inside partialKey, longest
                // first: with keys "Get" and "GetAll", the text "GetAllItems" yields "GetAll",
                // then "Get". The forward results are not sorted.
                return reverse
                    ? items.Keys.Where(k => partialKey.Contains(k)).OrderByDescending(k => k.Length).ToList()
                    : items.Keys.Where(k => k.Contains(partialKey)).ToList();
            }
        }

        public void Set<T>(string key, T item, CachePolicy cachePolicy)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }

            // A null policy means no expiry, the same as the two-argument Set.
            if (cachePolicy == null)
            {
                Set(key, item);
                return;
            }

            lock (sync)
            {
                // Negative durations take the same path, and the removal also drops any older
                // value under the key.
                if (cachePolicy.Duration <= TimeSpan.Zero)
                {
                    // Nothing to keep: a zero duration has already expired.
                    items.Remove(key);
                    return;
                }

                // A duration of MaxValue, or one that would push UtcNow past DateTime.MaxValue
                // (where Add would throw), stores no expiry, so the entry never expires. Otherwise
                // five minutes stored at 12:00 UTC expires at 12:05 UTC.
                var expires = cachePolicy.Duration == TimeSpan.MaxValue || DateTime.MaxValue - DateTime.UtcNow <= cachePolicy.Duration
                    ? (DateTime?)null
                    : DateTime.UtcNow.Add(cachePolicy.Duration);
                items[key] = new Entry(item, expires);
            }
        }

        public void Set<T>(string key, T item)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }

            lock (sync)
            {
                // Overwrites any existing entry, including its expiry.
                items[key] = new Entry(item, null);
            }
        }

        public bool TryGet<T>(string key, out T value)
        {
            value = default;
            if (key == null)
            {
                return false;
            }

            lock (sync)
            {
                if (!TryGetEntry(key, out var entry))
                {
                    return false;
                }

                // The match is on the runtime type: an int stored as 5 is not returned by
                // TryGet<long>, and the pattern never matches null.
                if (entry.Value is T typed)
                {
                    value = typed;
                    return true;
                }

                // A null item counts for reference and nullable types.
                if (entry.Value == null && default(T) == null)
                {
                    // Here value stays default, which is null: TryGet<string> returns true with
                    // null, while TryGet<int> falls through to false.
                    return true;
                }

                return false;
            }
        }

        public void Remove(string key)
        {
            Remove(key, false);
        }

        public void Remove(string key, bool matchPartial)
        {
            // With partial matching, an empty key would match every entry, so null or empty keys
            // remove nothing.
            if (string.IsNullOrEmpty(key))
            {
                return;
            }

            lock (sync)
            {
                if (!matchPartial)
                {
                    items.Remove(key);
                    return;
                }

                // The match is an ordinal substring match: removing "GetPropertiesAsync" also
                // removes "GetPropertiesAsync:[5]" and any other key containing it. ToList takes
                // the matches first, so the dictionary is not changed while it is being
                // enumerated.
                foreach (var match in items.Keys.Where(k => k.Contains(key)).ToList())
                {
                    items.Remove(match);
                }
            }
        }

        public void Remove(List<string> keys, bool matchPartial)
        {
            if (keys == null)
            {
                return;
            }

            // Each key takes the lock on its own, so other threads can run between two removals.
            // Null or empty entries are skipped by the single-key overload.
            foreach (var key in keys)
            {
                Remove(key, matchPartial);
            }
        }

        public void Clear()
        {
            lock (sync)
            {
                items.Clear();
            }
        }

        /// <summary>
        /// A stable key for a call: the method name, then the JSON of its arguments.
        /// </summary>
        public string GetKey(string methodName, params object[] requests)
        {
            if (requests == null)
            {
                // A caller passing null as the params array gets the same key as one passing a
                // single null argument: "name:[null]".
                requests = new object[] { null };
            }

            if (requests.Length == 0)
            {
                // With no arguments, the key is just the method name, with no colon.
                return methodName;
            }

            string arguments;
            try
            {
                // The whole argument array is serialized, so the arguments "a" and 1 give
                // name:["a",1], and argument order matters.
                arguments = JsonConvert.SerializeObject(requests, KeySerializerSettings);
            }
            catch (Exception)
            {
                // If serialization throws, each argument's ToString is used instead, so such keys
                // stay stable only as far as those ToString results do.
                arguments = "[" + string.Join(",", requests.Select(r => r == null ? "null" : r.ToString())) + "]";
            }

            return methodName + ":" + arguments;
        }

        public ApiMethodCachePolicy GetMethodCachePolicy(string serviceName, string methodName)
        {
            // The lookup is by "Service.Method" and is case-sensitive.
            if (MethodPolicies.TryGetValue(serviceName + "." + methodName, out var policy))
            {
                // Returns a copy, so a caller changing the list cannot alter the shared static
                // table.
                return new ApiMethodCachePolicy
                {
                    ExpirationTimeSpan = policy.ExpirationTimeSpan,
                    InvalidatesKeys = new List<string>(policy.InvalidatesKeys)
                };
            }

            // Unknown methods get a zero expiration, so nothing is stored, and no invalidations.
            return new ApiMethodCachePolicy { ExpirationTimeSpan = TimeSpan.Zero, InvalidatesKeys = new List<string>() };
        }

        #region Privates

        /// <summary>
        /// The caller must hold sync. An expired entry is removed on the spot and reported as
        /// missing.
        /// </summary>
        private bool TryGetEntry(string key, out Entry entry)
        {
            if (!items.TryGetValue(key, out entry))
            {
                return false;
            }

            if (entry.IsExpired)
            {
                items.Remove(key);
                entry = null;
                return false;
            }

            return true;
        }

        private void RemoveExpired()
        {
            // Keys are collected into a list first, because removing entries while iterating the
            // dictionary would throw.
            foreach (var key in items.Where(i => i.Value.IsExpired).Select(i => i.Key).ToList())
            {
                items.Remove(key);
            }
        }

        /// <summary>
        /// A null invalidation list becomes an empty one, so InvalidatesKeys is never null in the
        /// table.
        /// </summary>
        private static ApiMethodCachePolicy Policy(TimeSpan expiration, List<string> invalidatesKeys = null)
        {
            return new ApiMethodCachePolicy { ExpirationTimeSpan = expiration, InvalidatesKeys = invalidatesKeys ?? new List<string>() };
        }

        private class Entry
        {
            public Entry(object value, DateTime? expiresUtc)
            {
                Value = value;
                ExpiresUtc = expiresUtc;
            }

            public object Value { get; }

            public DateTime? ExpiresUtc { get; }

            /// <summary>
            /// No expiry means the entry never expires, and an expiry equal to now already counts
            /// as expired.
            /// </summary>
            public bool IsExpired => ExpiresUtc.HasValue && ExpiresUtc.Value <= DateTime.UtcNow;
        }

        #endregion
    }
}
