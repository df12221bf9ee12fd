/*
 * Wraps the server's recent-activity endpoints: two reads that list recently viewed properties and
 * recent searches, and four writes that log a property or a search. Every method runs the same
 * sequence. It builds a path, adds its scalar arguments to a query string, with enums as their
 * numeric value and decimals in invariant culture, and looks up a cache policy by the literal
 * "RecentDataService" and its own method name. It then sends a QueryRequest through the inherited
 * GetAsync or PostAsync with a key built from the method name and its arguments, and removes the
 * keys the policy marks as invalidated only after that call returns. CacheService is the only
 * state the methods share, so one call affects another only through the keys each policy
 * invalidates.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    public  class RecentDataService : BaseDataService, IRecentDataService
    {
        /// <summary>
        /// GET /recent/properties
        /// </summary>
        public  async Task<RecentPropertiesViewModel> GetPropertiesAsync(
            int pageSize = 10,
            int pageIndex = 0,
            PropertyMode propertyMode = PropertyMode.Residential,
            CancellationToken cancellationToken = default)
        {
            // Only Uri.PathAndQuery of the built URI is sent, so any scheme or host that
            // UriBuilder supplies for this relative string plays no part in the request.
            var url = new UriBuilder("/recent/properties");
            // The starting query is empty, so this yields an empty collection. Its ToString later
            // URL-encodes every value set on it.
            var query = HttpUtility.ParseQueryString(url.Query);
            query["pageSize"] = $"{pageSize}";
            query["pageIndex"] = $"{pageIndex}";
            // Enums are sent as their underlying integer, not their name, so renumbering
            // PropertyMode members changes what the server receives.
            query["propertyMode"] = $"{((int)propertyMode)}";

            // Assigning Query is what puts the collection into the URI; without it PathAndQuery
            // would hold only the path. With the defaults the query reads pageSize=10&pageIndex=0
            // followed by propertyMode set to the integer of PropertyMode.Residential.
            url.Query = query.ToString();

            // This is a GET method, so we're going to grab a cached response, if any exist.
            var cachePolicy = CacheService.GetMethodCachePolicy("RecentDataService", nameof(GetPropertiesAsync));
            
            // The key is built only from the method name and the same three arguments that shape
            // the URL. An argument added to the query but not to GetKey would not be part of the
            // key.
            var response = await GetAsync<RecentPropertiesViewModel>(new QueryRequest 
            { 
                Method = nameof(GetPropertiesAsync),
                Url = url.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey(nameof(GetPropertiesAsync), pageSize, pageIndex, propertyMode), 
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            },
            useCache: true);

            // Invalidation runs only after the awaited request completes. If GetAsync throws, the
            // exception propagates and the listed keys stay in the cache. Reads run this removal
            // too, so whether a GET clears anything is decided entirely by its policy.
            CacheService.Remove(cachePolicy.InvalidatesKeys, true);
            return response;
        }

        /// <summary>
        /// GET /recent/searches
        /// </summary>
        public  async Task<List<RecentSearchViewModel>> GetSearchesAsync(
            int count = 10,
            PropertyMode propertyMode = PropertyMode.Residential,
            SearchType? searchType = null,
            CancellationToken cancellationToken = default)
        {
            var url = new UriBuilder("/recent/searches");
            var query = HttpUtility.ParseQueryString(url.Query);
            query["count"] = $"{count}";
            query["propertyMode"] = $"{((int)propertyMode)}";
            // searchType is optional. When it is null the parameter is left out of the query, so
            // the server sees no searchType at all rather than an empty value.
            if (searchType.HasValue) query["searchType"] = $"{((int)searchType)}";

            url.Query = query.ToString();

            // This is a GET method, so we're going to grab a cached response, if any exist.
            var cachePolicy = CacheService.GetMethodCachePolicy("RecentDataService", nameof(GetSearchesAsync));
            
            var response = await GetAsync<List<RecentSearchViewModel>>(new QueryRequest 
            { 
                Method = nameof(GetSearchesAsync),
                Url = url.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey(nameof(GetSearchesAsync), count, propertyMode, searchType), 
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            },
            useCache: true);

            CacheService.Remove(cachePolicy.InvalidatesKeys, true);
            return response;
        }

        /// <summary>
        /// POST /recent/properties
        /// </summary>
        public  async Task LogPropertyAsync(
            PropertyMode propertyMode,
            DeviceMode deviceMode,
            int propertyId,
            string orgId,
            string listingId,
            string description,
            CancellationToken cancellationToken = default)
        {
            // Uses the same path as the GET in GetPropertiesAsync. Only the verb chosen through
            // PostAsync tells the two requests apart.
            var url = new UriBuilder("/recent/properties");
            var query = HttpUtility.ParseQueryString(url.Query);
            query["propertyMode"] = $"{((int)propertyMode)}";
            query["deviceMode"] = $"{((int)deviceMode)}";
            query["propertyId"] = $"{propertyId}";
            // Strings pass through interpolation, so a null orgId, listingId or description
            // becomes an empty value such as orgId= rather than being omitted. Values are
            // URL-encoded when the query is serialized, so a description with spaces or ampersands
            // stays a single parameter.
            query["orgId"] = $"{orgId}";
            query["listingId"] = $"{listingId}";
            query["description"] = $"{description}";

            url.Query = query.ToString();

            // This is a POST operation, so we're going to check the cached invalidating keys.
            var cachePolicy = CacheService.GetMethodCachePolicy("RecentDataService", nameof(LogPropertyAsync));
            
            // All data travels in the query string and Body is null. The object response type is
            // discarded because the method returns a bare Task.
            await PostAsync<object, object>(new QueryRequest<object>
            { 
                Method = nameof(LogPropertyAsync),
                Body = null,
                Url = url.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey(nameof(LogPropertyAsync), propertyMode, deviceMode, propertyId, orgId, listingId, description), 
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            },
            useCache: true);

            // Any cached read whose key this policy lists in InvalidatesKeys, such as an entry
            // made by GetPropertiesAsync, is removed here. The removal is skipped if the POST
            // throws.
            CacheService.Remove(cachePolicy.InvalidatesKeys, true);
        }

        /// <summary>
        /// POST /recent/properties/by-location
        /// </summary>
        public  async Task LogPropertyByLocationAsync(
            LocationModel location,
            CancellationToken cancellationToken = default)
        {
            var url = new UriBuilder("/recent/properties/by-location");
            // No parameters are added, so the serialized query is empty and the URL is just the
            // path; the location travels as the request body.
            var query = HttpUtility.ParseQueryString(url.Query);

            url.Query = query.ToString();

            // This is a POST operation, so we're going to check the cached invalidating keys.
            var cachePolicy = CacheService.GetMethodCachePolicy("RecentDataService", nameof(LogPropertyByLocationAsync));
            
            await PostAsync<LocationModel, object>(new QueryRequest<LocationModel>
            { 
                Method = nameof(LogPropertyByLocationAsync),
                Body = location,
                Url = url.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey(nameof(LogPropertyByLocationAsync), location), 
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            },
            useCache: true);

            CacheService.Remove(cachePolicy.InvalidatesKeys, true);
        }

        /// <summary>
        /// POST /recent/searches/by-location
        /// </summary>
        public  async Task<long> LogSearchByLocationAsync(
            PropertyMode propertyMode,
            SearchType searchType,
            LocationModel location,
            long? searchCriteriaId = null,
            CancellationToken cancellationToken = default)
        {
            var url = new UriBuilder("/recent/searches/by-location");
            var query = HttpUtility.ParseQueryString(url.Query);
            query["propertyMode"] = $"{((int)propertyMode)}";
            query["searchType"] = $"{((int)searchType)}";
            // searchCriteriaId is added only when it has a value. The mode and type travel in the
            // query, while the location goes in the body.
            if (searchCriteriaId.HasValue) query["searchCriteriaId"] = $"{searchCriteriaId}";

            url.Query = query.ToString();

            // This is a POST operation, so we're going to check the cached invalidating keys.
            var cachePolicy = CacheService.GetMethodCachePolicy("RecentDataService", nameof(LogSearchByLocationAsync));
            
            // The long that PostAsync returns is handed back to the caller unchanged after the
            // invalidation below.
            var response = await PostAsync<LocationModel, long>(new QueryRequest<LocationModel>
            { 
                Method = nameof(LogSearchByLocationAsync),
                Body = location,
                Url = url.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey(nameof(LogSearchByLocationAsync), propertyMode, searchType, location, searchCriteriaId), 
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            },
            useCache: true);

            CacheService.Remove(cachePolicy.InvalidatesKeys, true);
            return response;
        }

        /// <summary>
        /// POST /recent/searches/by-radius
        /// </summary>
        public  async Task<long> LogSearchByRadiusAsync(
            PropertyMode propertyMode,
            SearchType searchType,
            decimal userLatitude,
            decimal userLongitude,
            decimal radiusInMiles,
            string userQuery,
            long? searchCriteriaId = null,
            CancellationToken cancellationToken = default)
        {
            var url = new UriBuilder("/recent/searches/by-radius");
            var query = HttpUtility.ParseQueryString(url.Query);
            query["propertyMode"] = $"{((int)propertyMode)}";
            query["searchType"] = $"{((int)searchType)}";
            // InvariantCulture keeps a decimal point whatever the device culture: 40.5m is written
            // as 40.5, where a culture such as de-DE would produce 40,5.
            query["userLatitude"] = $"{userLatitude.ToString(CultureInfo.InvariantCulture)}";
            query["userLongitude"] = $"{userLongitude.ToString(CultureInfo.InvariantCulture)}";
            query["radiusInMiles"] = $"{radiusInMiles.ToString(CultureInfo.InvariantCulture)}";
            // userQuery is encoded when the collection is serialized, so Main St becomes Main+St
            // in the URL. A null userQuery becomes an empty value, not an omitted one.
            query["userQuery"] = $"{userQuery}";
            // As in LogSearchByLocationAsync, a missing searchCriteriaId leaves the parameter out
            // entirely.
            if (searchCriteriaId.HasValue) query["searchCriteriaId"] = $"{searchCriteriaId}";

            url.Query = query.ToString();

            // This is a POST operation, so we're going to check the cached invalidating keys.
            var cachePolicy = CacheService.GetMethodCachePolicy("RecentDataService", nameof(LogSearchByRadiusAsync));
            
            // Unlike LogSearchByLocationAsync, no body is sent. Coordinates, radius and text all
            // go in the query, so Body is null and the request type is object.
            var response = await PostAsync<object, long>(new QueryRequest<object>
            { 
                Method = nameof(LogSearchByRadiusAsync),
                Body = null,
                Url = url.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey(nameof(LogSearchByRadiusAsync), propertyMode, searchType, userLatitude, userLongitude, radiusInMiles, userQuery, searchCriteriaId), 
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            },
            useCache: true);

            // The server's long result is returned only after this removal, so a caller never gets
            // the result of a write while the invalidated keys are still cached.
            CacheService.Remove(cachePolicy.InvalidatesKeys, true);
            return response;
        }
    }
}
