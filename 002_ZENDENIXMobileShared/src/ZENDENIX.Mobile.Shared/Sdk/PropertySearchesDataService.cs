/*
 * Wraps the property-search endpoints of a remote API: comparable-property searches, price
 * changes, listings, saved search criteria, result counts, sort-column lookups, surrounding-area
 * searches and address standardization. Every method builds a relative path and fills a parsed
 * query collection from its scalar arguments. It then reads a cache policy named by class and
 * method strings and passes a QueryRequest to an inherited GetAsync, PostAsync or PutAsync helper.
 * Complex inputs travel as the request body, while ids, modes, flags and coordinates go in the
 * query string. After the awaited call, the keys the policy lists as invalidated are removed from
 * the cache and the untyped result is cast to the method's return type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Microsoft.Extensions.DependencyInjection;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    public class PropertySearchesDataService : BaseDataService, IPropertySearchesDataService
    {
        /// <summary>
        /// This search is sent as a POST with no body, and every input travels in the query string.
        /// propertyId, radiusInMiles, pageSize and propertyMode are always present, with defaults
        /// of 1 mile, 50 results and Residential.
        /// </summary>
        public async Task<CompPropertySearchViewModel> GetCompSearchResultsAsync(int propertyId, string orgId = null, string listingId = null, decimal radiusInMiles = 1, int pageSize = 50, PropertyMode propertyMode = PropertyMode.Residential, CancellationToken cancellationToken = default(CancellationToken))
        {
            var urlBuilder_ = new System.Text.StringBuilder();
            urlBuilder_.Append("/propertysearches/results/comps");

            // UriBuilder is given only the relative path, and only Uri.PathAndQuery is used later,
            // so any scheme or host it fills in never reaches the request.
            var urlBuilder = new UriBuilder(urlBuilder_.ToString());
            var httpValueCollection = HttpUtility.ParseQueryString(urlBuilder.Query);

            httpValueCollection["propertyId"] = string.Format("{0}", propertyId);
            // orgId and listingId are added only when non-null, so a null leaves the parameter out
            // entirely. GetListingPriceChangesAsync differs: it sends the parameter with an empty
            // value.
            if(orgId != null)
                httpValueCollection["orgId"] = orgId != null ? orgId : "";
            if(listingId != null)
                httpValueCollection["listingId"] = listingId != null ? listingId : "";
            // The invariant culture keeps the decimal point fixed, so 0.5 is sent as "0.5" even
            // when the device culture writes it as "0,5". The parsed collection URL-encodes each
            // value when the query is rebuilt.
            httpValueCollection["radiusInMiles"] = radiusInMiles.ToString(CultureInfo.InvariantCulture) ?? "";
            httpValueCollection["pageSize"] = string.Format("{0}", pageSize);
            httpValueCollection["propertyMode"] = string.Format("{0}", (int)propertyMode);
            urlBuilder.Query = httpValueCollection.ToString();

            ApiMethodCachePolicy cachePolicy = CacheService.GetMethodCachePolicy("PropertySearchesDataService", "GetCompSearchResultsAsync");
            // The body type is object and the body is null, so the request carries only the path
            // and query. All six arguments other than the token form the cache key.
            object response = await PostAsync<object, CompPropertySearchViewModel>(new QueryRequest<object>
            {
                Method = "GetCompSearchResultsAsync",
                Body = null,
                Url = urlBuilder.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey("GetCompSearchResultsAsync", propertyId, orgId, listingId, radiusInMiles, pageSize, propertyMode),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            });
            // Invalidation runs after the await, so a failed or cancelled search leaves the cache
            // untouched.
            CacheService.Remove(cachePolicy.InvalidatesKeys);

            return (CompPropertySearchViewModel) response;
        }

        public async Task<List<ListingPriceChangesViewModel>> GetListingPriceChangesAsync(int zipPlaceId, int propertyId, string orgId, string listingId, PropertyMode propertyMode, CancellationToken cancellationToken = default(CancellationToken))
        {
            var urlBuilder_ = new System.Text.StringBuilder();
            // propertyId goes into the path and the other filters go into the query. For
            // zipPlaceId 5 with no org or listing ids, the query starts
            // "zipPlaceId=5&orgId=&listingId=".
            urlBuilder_.Append(string.Format("/propertysearches/results/{0}/price-changes", propertyId));

            var urlBuilder = new UriBuilder(urlBuilder_.ToString());
            var httpValueCollection = HttpUtility.ParseQueryString(urlBuilder.Query);

            httpValueCollection["zipPlaceId"] = string.Format("{0}", zipPlaceId);
            // A null orgId or listingId is sent as an empty value rather than dropped, so both
            // parameter names always appear in the query.
            httpValueCollection["orgId"] = orgId != null ? orgId : "";
            httpValueCollection["listingId"] = listingId != null ? listingId : "";
            httpValueCollection["propertyMode"] = string.Format("{0}", (int)propertyMode);
            urlBuilder.Query = httpValueCollection.ToString();

            // The policy lookup keys on these literal class and method names, so they must match
            // the names the policy was stored under.
            ApiMethodCachePolicy cachePolicy = CacheService.GetMethodCachePolicy("PropertySearchesDataService", "GetListingPriceChangesAsync");
            object response = await GetAsync<List<ListingPriceChangesViewModel>>(new QueryRequest
            {
                Method = "GetListingPriceChangesAsync",
                Url = urlBuilder.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey("GetListingPriceChangesAsync", zipPlaceId, propertyId, orgId, listingId, propertyMode),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            });
            CacheService.Remove(cachePolicy.InvalidatesKeys);

            return (List<ListingPriceChangesViewModel>) response;
        }

        public async Task<List<PropertySearchDetailViewModel>> GetPropertyListingsAsync(PropertyMode propertyMode, int zipPlaceId, int propertyId, string orgId, string listingId, long? searchCriteriaId = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var urlBuilder_ = new System.Text.StringBuilder();
            // Here propertyMode is the first parameter, has no default and is written first into
            // the query. The path still follows the /propertysearches/results/{propertyId} pattern
            // used for price changes.
            urlBuilder_.Append(string.Format("/propertysearches/results/{0}/listings", propertyId));

            var urlBuilder = new UriBuilder(urlBuilder_.ToString());
            var httpValueCollection = HttpUtility.ParseQueryString(urlBuilder.Query);

            httpValueCollection["propertyMode"] = string.Format("{0}", (int)propertyMode);
            httpValueCollection["zipPlaceId"] = string.Format("{0}", zipPlaceId);
            httpValueCollection["orgId"] = orgId != null ? orgId : "";
            httpValueCollection["listingId"] = listingId != null ? listingId : "";
            // searchCriteriaId is sent only when it has a value, but it is passed to the cache key
            // either way.
            if(searchCriteriaId != null)
                httpValueCollection["searchCriteriaId"] = string.Format("{0}", searchCriteriaId);
            urlBuilder.Query = httpValueCollection.ToString();

            ApiMethodCachePolicy cachePolicy = CacheService.GetMethodCachePolicy("PropertySearchesDataService", "GetPropertyListingsAsync");
            object response = await GetAsync<List<PropertySearchDetailViewModel>>(new QueryRequest
            {
                Method = "GetPropertyListingsAsync",
                Url = urlBuilder.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey("GetPropertyListingsAsync", propertyMode, zipPlaceId, propertyId, orgId, listingId, searchCriteriaId),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            });
            CacheService.Remove(cachePolicy.InvalidatesKeys);

            // The cast passes a null list through unchanged and throws InvalidCastException if the
            // helper returned another type.
            return (List<PropertySearchDetailViewModel>) response;
        }

        public async Task<PropertySearchCriteriaModel> GetSearchCriteriaAsync(long searchCriteriaId, CancellationToken cancellationToken = default(CancellationToken))
        {
            var urlBuilder_ = new System.Text.StringBuilder();
            // The criteria id is a long placed in the path and no query parameters are added, so
            // the cache key depends on that id alone.
            urlBuilder_.Append(string.Format("/propertysearches/criteria/{0}", searchCriteriaId));

            var urlBuilder = new UriBuilder(urlBuilder_.ToString());
            var httpValueCollection = HttpUtility.ParseQueryString(urlBuilder.Query);
            urlBuilder.Query = httpValueCollection.ToString();

            ApiMethodCachePolicy cachePolicy = CacheService.GetMethodCachePolicy("PropertySearchesDataService", "GetSearchCriteriaAsync");
            object response = await GetAsync<PropertySearchCriteriaModel>(new QueryRequest
            {
                Method = "GetSearchCriteriaAsync",
                Url = urlBuilder.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey("GetSearchCriteriaAsync", searchCriteriaId),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            });
            CacheService.Remove(cachePolicy.InvalidatesKeys);

            return (PropertySearchCriteriaModel) response;
        }

        /// <summary>
        /// Gets search results for the specified property.
        /// </summary>
        public async Task<PropertySearchDetailViewModel> GetSearchResultByKeyAsync(PropertyKeyInputModel input, PropertyMode propertyMode = PropertyMode.Residential, CancellationToken cancellationToken = default(CancellationToken))
        {
            var urlBuilder_ = new System.Text.StringBuilder();
            // The property key goes in a POST body rather than in the path.
            urlBuilder_.Append("/propertysearches/results/by-key");

            var urlBuilder = new UriBuilder(urlBuilder_.ToString());
            var httpValueCollection = HttpUtility.ParseQueryString(urlBuilder.Query);

            httpValueCollection["propertyMode"] = string.Format("{0}", (int)propertyMode);
            urlBuilder.Query = httpValueCollection.ToString();

            ApiMethodCachePolicy cachePolicy = CacheService.GetMethodCachePolicy("PropertySearchesDataService", "GetSearchResultByKeyAsync");
            // The input object is handed to CacheService.GetKey together with the mode, so how a
            // key is derived from that object is decided by the cache service.
            object response = await PostAsync<PropertyKeyInputModel, PropertySearchDetailViewModel>(new QueryRequest<PropertyKeyInputModel>
            {
                Method = "GetSearchResultByKeyAsync",
                Body = input,
                Url = urlBuilder.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey("GetSearchResultByKeyAsync", input, propertyMode),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            });
            CacheService.Remove(cachePolicy.InvalidatesKeys);

            return (PropertySearchDetailViewModel) response;
        }

        /// <summary>
        /// Gets search results.
        /// </summary>
        /// <param name="searchCriteriaId">This Id specifies the criteria for search.</param>
        /// <param name="cancellationToken">A cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        public async Task<PropertySearchViewModel> GetSearchResultsAsync(long searchCriteriaId, int? maxCount = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var urlBuilder_ = new System.Text.StringBuilder();
            urlBuilder_.Append(string.Format("/propertysearches/results/{0}", searchCriteriaId));

            var urlBuilder = new UriBuilder(urlBuilder_.ToString());
            var httpValueCollection = HttpUtility.ParseQueryString(urlBuilder.Query);

            // maxCount is added only when it has a value. 25 gives the query "maxCount=25", and
            // null gives an empty query. Both cases still feed maxCount into the cache key.
            if(maxCount != null)
                httpValueCollection["maxCount"] = string.Format("{0}", maxCount);
            urlBuilder.Query = httpValueCollection.ToString();

            ApiMethodCachePolicy cachePolicy = CacheService.GetMethodCachePolicy("PropertySearchesDataService", "GetSearchResultsAsync");
            object response = await GetAsync<PropertySearchViewModel>(new QueryRequest
            {
                Method = "GetSearchResultsAsync",
                Url = urlBuilder.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey("GetSearchResultsAsync", searchCriteriaId, maxCount),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            });
            CacheService.Remove(cachePolicy.InvalidatesKeys);

            return (PropertySearchViewModel) response;
        }

        /// <summary>
        /// Gets search results for the specified properties. 
        /// </summary>
        public async Task<List<PropertySearchDetailViewModel>> GetSearchResultsByKeysAsync(List<PropertyKeyInputModel> input, PropertyMode propertyMode = PropertyMode.Residential, CancellationToken cancellationToken = default(CancellationToken))
        {
            var urlBuilder_ = new System.Text.StringBuilder();
            // The whole list of keys is posted as one body, so one call returns details for
            // several properties. The list object, not each element, is passed to the cache key.
            urlBuilder_.Append("/propertysearches/results/by-keys");

            var urlBuilder = new UriBuilder(urlBuilder_.ToString());
            var httpValueCollection = HttpUtility.ParseQueryString(urlBuilder.Query);

            httpValueCollection["propertyMode"] = string.Format("{0}", (int)propertyMode);
            urlBuilder.Query = httpValueCollection.ToString();

            ApiMethodCachePolicy cachePolicy = CacheService.GetMethodCachePolicy("PropertySearchesDataService", "GetSearchResultsByKeysAsync");
            object response = await PostAsync<List<PropertyKeyInputModel>, List<PropertySearchDetailViewModel>>(new QueryRequest<List<PropertyKeyInputModel>>
            {
                Method = "GetSearchResultsByKeysAsync",
                Body = input,
                Url = urlBuilder.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey("GetSearchResultsByKeysAsync", input, propertyMode),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            });
            CacheService.Remove(cachePolicy.InvalidatesKeys);

            return (List<PropertySearchDetailViewModel>) response;
        }

        public async Task<int> GetSearchResultsCountAsync(PropertySearchCriteriaModel userEnteredCriteria, CancellationToken cancellationToken = default(CancellationToken))
        {
            var urlBuilder_ = new System.Text.StringBuilder();
            // The user's criteria are posted as the body and no query is added. The reply is a
            // single count.
            urlBuilder_.Append("/propertysearches/results/count");

            var urlBuilder = new UriBuilder(urlBuilder_.ToString());
            var httpValueCollection = HttpUtility.ParseQueryString(urlBuilder.Query);
            urlBuilder.Query = httpValueCollection.ToString();

            ApiMethodCachePolicy cachePolicy = CacheService.GetMethodCachePolicy("PropertySearchesDataService", "GetSearchResultsCountAsync");
            object response = await PostAsync<PropertySearchCriteriaModel, int>(new QueryRequest<PropertySearchCriteriaModel>
            {
                Method = "GetSearchResultsCountAsync",
                Body = userEnteredCriteria,
                Url = urlBuilder.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey("GetSearchResultsCountAsync", userEnteredCriteria),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            });
            CacheService.Remove(cachePolicy.InvalidatesKeys);

            // The result is unboxed to int, so the helper must return a boxed int. Unlike the
            // reference-type casts elsewhere, a null response cannot pass through here.
            return (int) response;
        }

        public async Task<List<SortColumnViewModel>> GetSortColumnsAsync(SearchType searchType, PropertyMode propertyMode = PropertyMode.Residential, CancellationToken cancellationToken = default(CancellationToken))
        {
            var urlBuilder_ = new System.Text.StringBuilder();
            urlBuilder_.Append("/propertysearches/lookups/sort-columns");

            var urlBuilder = new UriBuilder(urlBuilder_.ToString());
            var httpValueCollection = HttpUtility.ParseQueryString(urlBuilder.Query);

            // Both enums are sent by their integer values, and the same pair forms the cache key,
            // so each combination of search type and mode has its own cached column list.
            httpValueCollection["searchType"] = string.Format("{0}", (int)searchType);
            httpValueCollection["propertyMode"] = string.Format("{0}", (int)propertyMode);
            urlBuilder.Query = httpValueCollection.ToString();

            ApiMethodCachePolicy cachePolicy = CacheService.GetMethodCachePolicy("PropertySearchesDataService", "GetSortColumnsAsync");
            object response = await GetAsync<List<SortColumnViewModel>>(new QueryRequest
            {
                Method = "GetSortColumnsAsync",
                Url = urlBuilder.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey("GetSortColumnsAsync", searchType, propertyMode),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            });
            CacheService.Remove(cachePolicy.InvalidatesKeys);

            return (List<SortColumnViewModel>) response;
        }

        /// <summary>
        /// Returns properties that fall within the specified latitudes and longitudes surrounding the public record. 
        /// </summary>
        public async Task<SurroundingPropertiesViewModel> GetSurroundingSearchResultsAsync(GeoPolygonModel body, bool includeNonPublicRecords = true, PropertyMode propertyMode = PropertyMode.Residential, CancellationToken cancellationToken = default(CancellationToken))
        {
            var urlBuilder_ = new System.Text.StringBuilder();
            urlBuilder_.Append("/propertysearches/results/surrounding");

            var urlBuilder = new UriBuilder(urlBuilder_.ToString());
            var httpValueCollection = HttpUtility.ParseQueryString(urlBuilder.Query);

            // A bool formatted with "{0}" becomes "True" or "False", so the default produces
            // "includeNonPublicRecords=True".
            httpValueCollection["includeNonPublicRecords"] = string.Format("{0}", includeNonPublicRecords);
            httpValueCollection["propertyMode"] = string.Format("{0}", (int)propertyMode);
            urlBuilder.Query = httpValueCollection.ToString();

            ApiMethodCachePolicy cachePolicy = CacheService.GetMethodCachePolicy("PropertySearchesDataService", "GetSurroundingSearchResultsAsync");
            // The polygon goes in the POST body, while the flag and the mode stay in the query.
            // All three are passed to the cache key.
            object response = await PostAsync<GeoPolygonModel, SurroundingPropertiesViewModel>(new QueryRequest<GeoPolygonModel>
            {
                Method = "GetSurroundingSearchResultsAsync",
                Body = body,
                Url = urlBuilder.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey("GetSurroundingSearchResultsAsync", body, includeNonPublicRecords, propertyMode),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            });
            CacheService.Remove(cachePolicy.InvalidatesKeys);

            return (SurroundingPropertiesViewModel) response;
        }

        public async Task<SaveSearchCriteriaViewModel> SaveSearchCriteriaAsync(PropertySearchCriteriaModel userEnteredCriteria, bool includeSearchArea = true, bool resetFilters = false, int? placeId = null, long? searchAreaId = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var urlBuilder_ = new System.Text.StringBuilder();
            urlBuilder_.Append("/propertysearches/criteria");

            var urlBuilder = new UriBuilder(urlBuilder_.ToString());
            var httpValueCollection = HttpUtility.ParseQueryString(urlBuilder.Query);

            // Both flags are always sent as "True" or "False", while placeId and searchAreaId
            // appear only when set. With the defaults and placeId 42, the query is
            // "includeSearchArea=True&resetFilters=False&placeId=42".
            httpValueCollection["includeSearchArea"] = string.Format("{0}", includeSearchArea);
            httpValueCollection["resetFilters"] = string.Format("{0}", resetFilters);
            if(placeId != null)
                httpValueCollection["placeId"] = string.Format("{0}", placeId);
            if(searchAreaId != null)
                httpValueCollection["searchAreaId"] = string.Format("{0}", searchAreaId);
            urlBuilder.Query = httpValueCollection.ToString();

            ApiMethodCachePolicy cachePolicy = CacheService.GetMethodCachePolicy("PropertySearchesDataService", "SaveSearchCriteriaAsync");
            // Saving criteria is a PUT with the user's criteria as the body. All five arguments
            // except the token go into the cache key.
            object response = await PutAsync<PropertySearchCriteriaModel, SaveSearchCriteriaViewModel>(new QueryRequest<PropertySearchCriteriaModel>
            {
                Method = "SaveSearchCriteriaAsync",
                Body = userEnteredCriteria,
                Url = urlBuilder.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey("SaveSearchCriteriaAsync", userEnteredCriteria, includeSearchArea, resetFilters, placeId, searchAreaId),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            });
            // After a save, the keys the policy marks as invalidated are cleared so those cached
            // entries are not reused. This step is skipped if PutAsync throws.
            CacheService.Remove(cachePolicy.InvalidatesKeys);

            return (SaveSearchCriteriaViewModel) response;
        }

        /// <summary>
        /// Standardizes search queries to the address standard used by the ZENDENIX Website.
        /// </summary>
        public async Task<PropertyAddressStandardizationResultModel> StandardizeUserQueryAsync(decimal userLatitude, decimal userLongitude, PropertyAddressStandardizationInputModel input, CancellationToken cancellationToken = default(CancellationToken))
        {
            var urlBuilder_ = new System.Text.StringBuilder();
            urlBuilder_.Append("/propertysearches/standardize");

            var urlBuilder = new UriBuilder(urlBuilder_.ToString());
            var httpValueCollection = HttpUtility.ParseQueryString(urlBuilder.Query);

            // Coordinates are written with the invariant culture, so the separator is always a
            // point and 40.7128 stays "40.7128". A negative value keeps its minus sign, which
            // needs no URL escaping.
            httpValueCollection["userLatitude"] = userLatitude.ToString(CultureInfo.InvariantCulture) ?? "";
            httpValueCollection["userLongitude"] = userLongitude.ToString(CultureInfo.InvariantCulture) ?? "";
            urlBuilder.Query = httpValueCollection.ToString();

            ApiMethodCachePolicy cachePolicy = CacheService.GetMethodCachePolicy("PropertySearchesDataService", "StandardizeUserQueryAsync");
            // The input model is posted as the body. The two coordinates and the input together
            // form the cache key, so the same input sent from another position is cached
            // separately.
            object response = await PostAsync<PropertyAddressStandardizationInputModel, PropertyAddressStandardizationResultModel>(new QueryRequest<PropertyAddressStandardizationInputModel>
            {
                Method = "StandardizeUserQueryAsync",
                Body = input,
                Url = urlBuilder.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey("StandardizeUserQueryAsync", userLatitude, userLongitude, input),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            });
            // This removal runs only after the standardization call completes without throwing.
            CacheService.Remove(cachePolicy.InvalidatesKeys);

            return (PropertyAddressStandardizationResultModel) response;
        }
    }
}
