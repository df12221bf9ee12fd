/*
 * Fetches school data for a coordinate, a property or a place through GET requests to the /schools
 * endpoints. Each method puts its identifying values into the path or query string and looks up
 * the cache policy registered under this class and method name. It passes the URL, an
 * argument-derived cache key and the policy's expiration to the inherited GetAsync helper. After
 * the response arrives, the policy's invalidated keys are removed and the response is returned
 * unchanged.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.Net.Http;
	using System.Threading;
	using System.Threading.Tasks;
	using System.Web;

	public class SchoolsDataService : BaseDataService, ISchoolsDataService
	{
		public async Task<List<NearbySchoolViewModel>> GetNearbySchoolsAsync(decimal latitude, decimal longitude, int schoolCountLimit = 100, CancellationToken cancellationToken = new CancellationToken())
		{
			var uriBuilder = new UriBuilder("/schools/nearby");
			var qs = HttpUtility.ParseQueryString(uriBuilder.Query);
			// Coordinates use the invariant culture so the value always has a dot separator, for
			// example -122.33 rather than -122,33.
			qs["latitude"] = latitude.ToString(System.Globalization.CultureInfo.InvariantCulture);
			qs["longitude"] = longitude.ToString(System.Globalization.CultureInfo.InvariantCulture);
			// When the caller omits the limit, the default of 100 is still sent explicitly, and
			// the same value is part of the cache key.
			qs["schoolCountLimit"] = $"{schoolCountLimit}";
			uriBuilder.Query = qs.ToString();
			var cachePolicy = CacheService.GetMethodCachePolicy("SchoolsDataService", "GetNearbySchoolsAsync");
			var response = await GetAsync<List<NearbySchoolViewModel>>(new QueryRequest { Method = "GetNearbySchoolsAsync", Url = uriBuilder.Uri.PathAndQuery, CacheKey = CacheService.GetKey("GetNearbySchoolsAsync", latitude, longitude, schoolCountLimit), CacheExpiration = cachePolicy.ExpirationTimeSpan, CancellationToken = cancellationToken, UseRealtorAssistantsAccessToken = false }, true);
			CacheService.Remove(cachePolicy.InvalidatesKeys, true);
			return response;
		}

		public async Task<PropertySchoolsViewModel> GetPropertySchoolsAsync(int propertyId, string orgId, string listingId, CancellationToken cancellationToken = new CancellationToken())
		{
			var uriBuilder = new UriBuilder($"/schools/property/{propertyId}");
			var qs = HttpUtility.ParseQueryString(uriBuilder.Query);
			// A null orgId or listingId becomes an empty query value so both parameters stay
			// present, while the cache key below uses the raw arguments.
			qs["orgId"] = orgId ?? "";
			qs["listingId"] = listingId ?? "";
			uriBuilder.Query = qs.ToString();
			var cachePolicy = CacheService.GetMethodCachePolicy("SchoolsDataService", "GetPropertySchoolsAsync");
			var response = await GetAsync<PropertySchoolsViewModel>(new QueryRequest { Method = "GetPropertySchoolsAsync", Url = uriBuilder.Uri.PathAndQuery, CacheKey = CacheService.GetKey("GetPropertySchoolsAsync", propertyId, orgId, listingId), CacheExpiration = cachePolicy.ExpirationTimeSpan, CancellationToken = cancellationToken, UseRealtorAssistantsAccessToken = false }, true);
			CacheService.Remove(cachePolicy.InvalidatesKeys, true);
			return response;
		}

		public async Task<List<SchoolDistrictViewModel>> GetSchoolDistrictsAsync(int placeId, CancellationToken cancellationToken = new CancellationToken())
		{
			// placeId is the only input and sits in the path, so the query round trip below leaves
			// the query empty.
			var uriBuilder = new UriBuilder($"/schools/districts/{placeId}");
			var qs = HttpUtility.ParseQueryString(uriBuilder.Query);
			uriBuilder.Query = qs.ToString();
			var cachePolicy = CacheService.GetMethodCachePolicy("SchoolsDataService", "GetSchoolDistrictsAsync");
			var response = await GetAsync<List<SchoolDistrictViewModel>>(new QueryRequest { Method = "GetSchoolDistrictsAsync", Url = uriBuilder.Uri.PathAndQuery, CacheKey = CacheService.GetKey("GetSchoolDistrictsAsync", placeId), CacheExpiration = cachePolicy.ExpirationTimeSpan, CancellationToken = cancellationToken, UseRealtorAssistantsAccessToken = false }, true);
			CacheService.Remove(cachePolicy.InvalidatesKeys, true);
			return response;
		}
	}
}
