/*
 * Wraps the saved-items endpoints: saving, listing and deleting saved properties, and saving,
 * listing and deleting saved searches. Each method builds a path that may carry the property or
 * search-criteria ID and fills query parameters. It looks up a cache policy by the literal
 * "SavedDataService" and its own name, and sends a QueryRequest through the inherited GetAsync,
 * PostAsync or DeleteAsync. Only after that call completes does it remove the keys the policy
 * names. Saves and deletes change what the two list reads return, so those lists reflect a write
 * before their cache expiry only when the write's policy invalidates their keys.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    /// <summary>
    /// Declares no fields of its own; all cache state is reached through CacheService.
    /// </summary>
    public  class SavedDataService : BaseDataService, ISavedDataService
    {
        /// <summary>
        /// DELETE /saved/properties/{propertyId}
        /// </summary>
        public  async Task DeletePropertyAsync(
            int propertyId,
            PropertyMode propertyMode = PropertyMode.Residential,
            CancellationToken cancellationToken = default)
        {
            var url = new UriBuilder($"/saved/properties/{propertyId}");
            var query = HttpUtility.ParseQueryString(url.Query);
            // The property ID goes in the path and propertyMode in the query as its integer value.
            query["propertyMode"] = $"{((int)propertyMode)}";

            url.Query = query.ToString();

            // This is a DELETE method, so we're going to check the cached invalidating keys.
            var cachePolicy = CacheService.GetMethodCachePolicy("SavedDataService", nameof(DeletePropertyAsync));
            
            // DeleteAsync takes a plain QueryRequest with no body, and nothing is returned to the
            // caller.
            await DeleteAsync(new QueryRequest 
            { 
                Method = nameof(DeletePropertyAsync),
                Url = url.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey(nameof(DeletePropertyAsync), propertyId, propertyMode), 
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            },
            useCache: true);

            // Runs only after the delete completes. If the request throws, the policy's keys are
            // left in the cache.
            CacheService.Remove(cachePolicy.InvalidatesKeys, true);
        }

        /// <summary>
        /// DELETE /saved/searches/{searchCriteriaId}
        /// </summary>
        public  async Task DeleteSearchAsync(
            long searchCriteriaId,
            CancellationToken cancellationToken = default)
        {
            // Unlike DeletePropertyAsync, no mode is sent: the search criteria ID in the path is
            // the only identifier.
            var url = new UriBuilder($"/saved/searches/{searchCriteriaId}");
            var query = HttpUtility.ParseQueryString(url.Query);

            url.Query = query.ToString();

            // This is a DELETE method, so we're going to check the cached invalidating keys.
            var cachePolicy = CacheService.GetMethodCachePolicy("SavedDataService", nameof(DeleteSearchAsync));
            
            await DeleteAsync(new QueryRequest 
            { 
                Method = nameof(DeleteSearchAsync),
                Url = url.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey(nameof(DeleteSearchAsync), searchCriteriaId), 
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            },
            useCache: true);

            CacheService.Remove(cachePolicy.InvalidatesKeys, true);
        }

        /// <summary>
        /// GET /saved/properties
        /// </summary>
        public  async Task<List<PropertySearchDetailViewModel>> GetPropertiesAsync(
            PropertyMode propertyMode,
            CancellationToken cancellationToken = default)
        {
            var url = new UriBuilder("/saved/properties");
            var query = HttpUtility.ParseQueryString(url.Query);
            // propertyMode has no default here, unlike GetSearchesAsync, so every caller has to
            // pass it.
            query["propertyMode"] = $"{((int)propertyMode)}";

            url.Query = query.ToString();

            // This is a GET method, so we're going to grab a cached response, if any exist.
            var cachePolicy = CacheService.GetMethodCachePolicy("SavedDataService", nameof(GetPropertiesAsync));
            
            var response = await GetAsync<List<PropertySearchDetailViewModel>>(new QueryRequest 
            { 
                Method = nameof(GetPropertiesAsync),
                Url = url.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey(nameof(GetPropertiesAsync), propertyMode), 
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            },
            useCache: true);

            CacheService.Remove(cachePolicy.InvalidatesKeys, true);
            return response;
        }

        /// <summary>
        /// GET /saved/searches
        /// </summary>
        public  async Task<List<SavedPropertySearchDetailViewModel>> GetSearchesAsync(
            PropertyMode propertyMode = PropertyMode.Residential,
            CancellationToken cancellationToken = default)
        {
            var url = new UriBuilder("/saved/searches");
            var query = HttpUtility.ParseQueryString(url.Query);
            query["propertyMode"] = $"{((int)propertyMode)}";

            url.Query = query.ToString();

            // This is a GET method, so we're going to grab a cached response, if any exist.
            var cachePolicy = CacheService.GetMethodCachePolicy("SavedDataService", nameof(GetSearchesAsync));
            
            var response = await GetAsync<List<SavedPropertySearchDetailViewModel>>(new QueryRequest 
            { 
                Method = nameof(GetSearchesAsync),
                Url = url.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey(nameof(GetSearchesAsync), propertyMode), 
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            },
            useCache: true);

            CacheService.Remove(cachePolicy.InvalidatesKeys, true);
            return response;
        }

        /// <summary>
        /// POST /saved/properties/{propertyId}
        /// </summary>
        public  async Task SavePropertyAsync(
            int propertyId,
            string displayName,
            PropertyMode propertyMode = PropertyMode.Residential,
            CancellationToken cancellationToken = default)
        {
            var url = new UriBuilder($"/saved/properties/{propertyId}");
            var query = HttpUtility.ParseQueryString(url.Query);
            // propertyId is in the path and propertyMode in the query, while displayName is sent
            // as the request body.
            query["propertyMode"] = $"{((int)propertyMode)}";

            url.Query = query.ToString();

            // This is a POST operation, so we're going to check the cached invalidating keys.
            var cachePolicy = CacheService.GetMethodCachePolicy("SavedDataService", nameof(SavePropertyAsync));
            
            // The body type is string and the object response is discarded.
            await PostAsync<string, object>(new QueryRequest<string>
            { 
                Method = nameof(SavePropertyAsync),
                Body = displayName,
                Url = url.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey(nameof(SavePropertyAsync), propertyId, displayName, propertyMode), 
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            },
            useCache: true);

            CacheService.Remove(cachePolicy.InvalidatesKeys, true);
        }

        /// <summary>
        /// POST /saved/searches/{searchCriteriaId}
        /// </summary>
        public  async Task<long> SaveSearchAsync(
            long searchCriteriaId,
            long? originalSearchCriteriaId,
            string displayName,
            CancellationToken cancellationToken = default)
        {
            var url = new UriBuilder($"/saved/searches/{searchCriteriaId}");
            var query = HttpUtility.ParseQueryString(url.Query);
            // originalSearchCriteriaId is written even when null, because interpolating a null
            // long? gives an empty string. The URL then carries originalSearchCriteriaId= with no
            // value.
            query["originalSearchCriteriaId"] = $"{originalSearchCriteriaId}";
            // displayName is URL-encoded on serialization, so My Home Search becomes
            // My+Home+Search; a null name is sent as an empty value.
            query["displayName"] = $"{displayName}";

            url.Query = query.ToString();

            // This is a POST operation, so we're going to check the cached invalidating keys.
            var cachePolicy = CacheService.GetMethodCachePolicy("SavedDataService", nameof(SaveSearchAsync));
            
            // No body is sent; the long the server returns is handed back to the caller.
            var response = await PostAsync<object, long>(new QueryRequest<object>
            { 
                Method = nameof(SaveSearchAsync),
                Body = null,
                Url = url.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey(nameof(SaveSearchAsync), searchCriteriaId, originalSearchCriteriaId, displayName), 
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            },
            useCache: true);

            // The removal happens before the result is returned, so when the caller receives the
            // new ID, the keys this policy names are already gone from the cache.
            CacheService.Remove(cachePolicy.InvalidatesKeys, true);
            return response;
        }
    }
}
