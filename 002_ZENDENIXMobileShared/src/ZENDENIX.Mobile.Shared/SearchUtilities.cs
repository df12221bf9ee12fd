/*
 * Fetches location suggestions for a typed query. It first tries to answer from cached result
 * lists whose keys contain the current query's key, filtering them to the query. Otherwise it
 * calls DataSdk.Places with the full query and the user's coordinates.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ZENDENIX.Mobile.Shared.Sdk;
using System.Net.Http;
using ZENDENIX.Mobile.Shared;
using System.Collections.Generic;
using System.Linq;

namespace ZENDENIX.Mobile.Shared
{
    public static class SearchUtilities
    {
        public static async Task<List<LocationModel>> GetLocationSuggestionsAsync(PropertyMode propertyMode, string userQuery, GeoPointModel userCentroid, LocationSearchType searchType,
            CancellationToken cancellationToken = default)
        {
            var cacheService = ServiceLocator.Get<ICacheService>();
            var loggingService = ServiceLocator.Get<ILoggingService>();
            // Slashes are removed before the length check, so "a/b" becomes "ab" and throws.
            userQuery = userQuery.Replace("/", "");
            if (userQuery.Length < 3)
            {
                throw new Exception("searchText must be at least 3 characters in length");
            }

            var escapedUserQuery = Uri.EscapeDataString(userQuery);

            // Cache/Keep the first 30 characters of the user's input
            // The endpoint caches on the first 50 characters
            if (escapedUserQuery.Length > 50)
            {
                escapedUserQuery = escapedUserQuery.Substring(0, 30);
            }

            // The key combines the method name, the numeric search type and the escaped query. If
            // the search type's value is 2 and the query is "main", the key is
            // "GetLocationSuggestionsAsync-2-main".
            var cacheKey = $"{nameof(GetLocationSuggestionsAsync)}-{((int)searchType)}-{escapedUserQuery}";

            var matchingKeysToConsider = cacheService.GetKeysContaining(cacheKey, true);

            // The first matching cached list that has any entries is used. Its items are narrowed
            // to those whose Description contains the query after both are lowercased, and that
            // result is returned even when it is empty.
            foreach (var matchingKeyToConsider in matchingKeysToConsider)
            {
                var cachedResult = cacheService.GetItem<List<LocationModel>>(matchingKeyToConsider);

                // Determine if the search input of another cached item contains all of our current search input results
                if (cachedResult != null && cachedResult.Any())
                {
                    loggingService.Log(CommonEnums.LogLevel.Info, $"Found cached item: {matchingKeyToConsider} that contains all results for our search: {cacheKey}, will filter and use it");

                    cachedResult = cachedResult.Where(s => s.Description.ToLower().Contains(userQuery.ToLower())).ToList();

                    return cachedResult;
                }
            }

            // This is reached only when no matching key holds a non-empty list, and the unescaped
            // query is sent to the service.
            var results = await DataSdk.Places.GetLocationSuggestionsAsync(propertyMode, userQuery, userCentroid.Latitude, userCentroid.Longitude, searchType, cancellationToken);

            return results;
        }
    }
}
