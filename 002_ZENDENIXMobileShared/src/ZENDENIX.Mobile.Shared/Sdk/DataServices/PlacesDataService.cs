/*
 * Wraps four place endpoints: location suggestions for typed text, market counts around a point,
 * the market-data locations at a point, and indicator values for one place. Each method turns its
 * arguments into a relative url with the Sdk UriBuilder, writing enums as their numbers and
 * decimals in the invariant culture. It then reads that method's cache policy for the expiration,
 * sends the GET through BaseDataService and removes the keys the policy invalidates. The cache key
 * is the method name plus the arguments that shape the url.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    public class PlacesDataService : BaseDataService, IPlacesDataService
    {
        /// <summary>
        /// GET /places/suggestions
        /// </summary>
        public async Task<List<LocationModel>> GetLocationSuggestionsAsync(PropertyMode propertyMode, string userQuery, decimal userLatitude, decimal userLongitude, LocationSearchType searchType, CancellationToken cancellationToken = default)
        {
            var urlBuilder_ = new UriBuilder("/places/suggestions");

            var query = HttpUtility.ParseQueryString(urlBuilder_.Query);
            // Both enums are sent as their numbers and the coordinates with '.' as separator, so
            // userLatitude 47.61m gives userLatitude=47.61 on any device culture. A null userQuery
            // is sent as an empty value, and the query text is URL-encoded when the collection is
            // turned into a string.
            query["propertyMode"] = string.Format("{0}", (int)propertyMode);
            query["userQuery"] = userQuery ?? "";
            query["userLatitude"] = userLatitude.ToString(CultureInfo.InvariantCulture);
            query["userLongitude"] = userLongitude.ToString(CultureInfo.InvariantCulture);
            query["searchType"] = string.Format("{0}", (int)searchType);

            urlBuilder_.Query = query.ToString();

            var cachePolicy = CacheService.GetMethodCachePolicy(nameof(PlacesDataService), nameof(GetLocationSuggestionsAsync));

            List<LocationModel> result = default;
            // The key holds the raw userQuery, so the typed text is part of every key.
            result = await GetAsync<List<LocationModel>>(new QueryRequest
            {
                Method = nameof(GetLocationSuggestionsAsync),
                Url = urlBuilder_.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey(nameof(GetLocationSuggestionsAsync), new object[]
                    {
                        propertyMode,
                        userQuery,
                        userLatitude,
                        userLongitude,
                        searchType
                    }),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            }, true);

            CacheService.Remove(cachePolicy.InvalidatesKeys, true);

            return result;
        }

        /// <summary>
        /// GET /places/marketData/counts
        /// </summary>
        public async Task<AmbientSearchCountsViewModel> GetMarketDataCountsAsync(decimal latitude, decimal longitude, decimal radiusInMiles, int? listedWithinDays = null, int? closedWithinDays = null, PropertyMode propertyMode = PropertyMode.Residential, CancellationToken cancellationToken = default)
        {
            var urlBuilder_ = new UriBuilder("/places/marketData/counts");

            var query = HttpUtility.ParseQueryString(urlBuilder_.Query);
            query["latitude"] = latitude.ToString(CultureInfo.InvariantCulture);
            query["longitude"] = longitude.ToString(CultureInfo.InvariantCulture);
            // decimal.ToString keeps all scale digits, so a 1.50m radius is sent as
            // radiusInMiles=1.50, not 1.5.
            query["radiusInMiles"] = radiusInMiles.ToString(CultureInfo.InvariantCulture);
            // The day windows are sent only when given. Left null, the server receives no
            // listedWithinDays or closedWithinDays at all rather than an empty value.
            if (listedWithinDays != null)
            {
                query["listedWithinDays"] = string.Format("{0}", listedWithinDays);
            }
            if (closedWithinDays != null)
            {
                query["closedWithinDays"] = string.Format("{0}", closedWithinDays);
            }
            // propertyMode is sent on every call, as Residential when the caller passes none.
            query["propertyMode"] = string.Format("{0}", (int)propertyMode);

            urlBuilder_.Query = query.ToString();

            var cachePolicy = CacheService.GetMethodCachePolicy(nameof(PlacesDataService), nameof(GetMarketDataCountsAsync));

            AmbientSearchCountsViewModel result = default;
            result = await GetAsync<AmbientSearchCountsViewModel>(new QueryRequest
            {
                Method = nameof(GetMarketDataCountsAsync),
                Url = urlBuilder_.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey(nameof(GetMarketDataCountsAsync), new object[]
                    {
                        latitude,
                        longitude,
                        radiusInMiles,
                        listedWithinDays,
                        closedWithinDays,
                        propertyMode
                    }),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            }, true);

            CacheService.Remove(cachePolicy.InvalidatesKeys, true);

            return result;
        }

        /// <summary>
        /// GET /places/marketData/locations
        /// </summary>
        public async Task<List<LocationModel>> GetMarketDataLocationsAsync(decimal latitude, decimal longitude, CancellationToken cancellationToken = default)
        {
            var urlBuilder_ = new UriBuilder("/places/marketData/locations");

            var query = HttpUtility.ParseQueryString(urlBuilder_.Query);
            query["latitude"] = latitude.ToString(CultureInfo.InvariantCulture);
            query["longitude"] = longitude.ToString(CultureInfo.InvariantCulture);

            urlBuilder_.Query = query.ToString();

            var cachePolicy = CacheService.GetMethodCachePolicy(nameof(PlacesDataService), nameof(GetMarketDataLocationsAsync));

            List<LocationModel> result = default;
            // Only the two coordinates shape both the url and the key here.
            result = await GetAsync<List<LocationModel>>(new QueryRequest
            {
                Method = nameof(GetMarketDataLocationsAsync),
                Url = urlBuilder_.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey(nameof(GetMarketDataLocationsAsync), new object[]
                    {
                        latitude,
                        longitude
                    }),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            }, true);

            CacheService.Remove(cachePolicy.InvalidatesKeys, true);

            return result;
        }

        /// <summary>
        /// GET /places/{placeId}/marketData?indicatorKeys=&amp;indicatorKeys=…
        /// </summary>
        public async Task<IndicatorsViewModel> GetPlaceMarketDataAsync(int placeId, List<IndicatorKey> indicatorKeys, PropertyType? propertyType = null, PropertyMode propertyMode = PropertyMode.Residential, CancellationToken cancellationToken = default)
        {
            // placeId becomes a path segment, so 15 gives /places/15/marketData. Being an int, it
            // needs no escaping.
            var urlBuilder_ = new UriBuilder(string.Format("/places/{0}/marketData", placeId));

            var query = HttpUtility.ParseQueryString(urlBuilder_.Query);
            // A null list adds nothing. For a list, Add appends one pair per key instead of
            // overwriting, so keys whose values are 3 and 7 give indicatorKeys=3&indicatorKeys=7,
            // in list order, and duplicates are sent twice.
            if (indicatorKeys != null)
            {
                foreach (var indicatorKey in indicatorKeys)
                {
                    query.Add("indicatorKeys", string.Format("{0}", (int)indicatorKey));
                }
            }
            if (propertyType != null)
            {
                // propertyType is sent only when set, as its number.
                query["propertyType"] = string.Format("{0}", (int)propertyType.Value);
            }
            query["propertyMode"] = string.Format("{0}", (int)propertyMode);

            urlBuilder_.Query = query.ToString();

            var cachePolicy = CacheService.GetMethodCachePolicy(nameof(PlacesDataService), nameof(GetPlaceMarketDataAsync));

            IndicatorsViewModel result = default;
            // For the key, the list is joined with commas from the enum names, not the numbers. A
            // null list passes null and an empty list passes an empty string, although neither
            // adds anything to the url. The same keys in another order join to a different string.
            result = await GetAsync<IndicatorsViewModel>(new QueryRequest
            {
                Method = nameof(GetPlaceMarketDataAsync),
                Url = urlBuilder_.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey(nameof(GetPlaceMarketDataAsync), new object[]
                    {
                        placeId,
                        indicatorKeys != null ? string.Join(",", indicatorKeys) : null,
                        propertyType,
                        propertyMode
                    }),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            }, true);

            // Runs only when the GET returns without throwing.
            CacheService.Remove(cachePolicy.InvalidatesKeys, true);

            return result;
        }
    }
}
