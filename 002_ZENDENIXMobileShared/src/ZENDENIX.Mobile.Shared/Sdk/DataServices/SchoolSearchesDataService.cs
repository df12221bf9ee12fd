/*
 * Wraps the school-search endpoints as async calls. Each method builds a relative path and query
 * string, and reads a cache policy registered under the class and method name. It then hands the
 * URL, the body or parameters, a cache key and the policy's expiration to the inherited GetAsync
 * or PostAsync helper. The cache key is built from the method name plus every argument except the
 * cancellation token. Only after the awaited call returns does a method remove the keys its policy
 * lists as invalidated, so an exception from the request skips that removal.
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

	public class SchoolSearchesDataService : BaseDataService, ISchoolSearchesDataService
	{
		public async Task<SchoolSearchesViewModel> ReExecuteSearchForSchoolsAsync(long searchCriteriaId, SchoolSearchCriteriaModel request, bool resetFilters = false, bool includeSearchArea = false, CancellationToken cancellationToken = new CancellationToken())
		{
			// searchCriteriaId goes into the path. For example, 42 with both flags false becomes
			// /schoolsearches/results/42?resetFilters=False&includeSearchArea=False once
			// PathAndQuery is taken below.
			var uriBuilder = new UriBuilder($"/schoolsearches/results/{searchCriteriaId}");
			var qs = HttpUtility.ParseQueryString(uriBuilder.Query);
			// Interpolating a bool yields the capitalized "True" or "False", and both flags are
			// sent on every call, even when false.
			qs["resetFilters"] = $"{resetFilters}";
			qs["includeSearchArea"] = $"{includeSearchArea}";
			uriBuilder.Query = qs.ToString();
			var cachePolicy = CacheService.GetMethodCachePolicy("SchoolSearchesDataService", "ReExecuteSearchForSchoolsAsync");
			// The key combines the id, the whole criteria body and both flags, so the same
			// criteria with a different flag passes a different key.
			var response = await PostAsync<SchoolSearchCriteriaModel, SchoolSearchesViewModel>(new QueryRequest<SchoolSearchCriteriaModel> { Method = "ReExecuteSearchForSchoolsAsync", Body = request, Url = uriBuilder.Uri.PathAndQuery, CacheKey = CacheService.GetKey("ReExecuteSearchForSchoolsAsync", searchCriteriaId, request, resetFilters, includeSearchArea), CacheExpiration = cachePolicy.ExpirationTimeSpan, CancellationToken = cancellationToken, UseRealtorAssistantsAccessToken = false }, true);
			CacheService.Remove(cachePolicy.InvalidatesKeys, true);
			return response;
		}

		public async Task<SchoolSearchesViewModel> SearchForSchoolsAsync(SchoolSearchInputModel request, CancellationToken cancellationToken = new CancellationToken())
		{
			var uriBuilder = new UriBuilder($"/schoolsearches/results");
			var qs = HttpUtility.ParseQueryString(uriBuilder.Query);
			// The query is parsed from an empty string and written back, so this URL carries no
			// query and all search input travels in the POST body.
			uriBuilder.Query = qs.ToString();
			var cachePolicy = CacheService.GetMethodCachePolicy("SchoolSearchesDataService", "SearchForSchoolsAsync");
			var response = await PostAsync<SchoolSearchInputModel, SchoolSearchesViewModel>(new QueryRequest<SchoolSearchInputModel> { Method = "SearchForSchoolsAsync", Body = request, Url = uriBuilder.Uri.PathAndQuery, CacheKey = CacheService.GetKey("SearchForSchoolsAsync", request), CacheExpiration = cachePolicy.ExpirationTimeSpan, CancellationToken = cancellationToken, UseRealtorAssistantsAccessToken = false }, true);
			CacheService.Remove(cachePolicy.InvalidatesKeys, true);
			return response;
		}

		public async Task<AddressStandardizationViewModel> StandardizeUserQueryForSchoolsAsync(string userQuery, decimal userLatitude, decimal userLongitude, CancellationToken cancellationToken = new CancellationToken())
		{
			var uriBuilder = new UriBuilder($"/schoolsearches/standardize");
			var qs = HttpUtility.ParseQueryString(uriBuilder.Query);
			// A null userQuery is sent as an empty value, while the cache key below still receives
			// the original, possibly null, argument.
			qs["userQuery"] = userQuery ?? "";
			// The invariant culture keeps a dot as the decimal separator, so 47.61 is sent as
			// "47.61" whatever the device culture is.
			qs["userLatitude"] = userLatitude.ToString(System.Globalization.CultureInfo.InvariantCulture);
			qs["userLongitude"] = userLongitude.ToString(System.Globalization.CultureInfo.InvariantCulture);
			uriBuilder.Query = qs.ToString();
			var cachePolicy = CacheService.GetMethodCachePolicy("SchoolSearchesDataService", "StandardizeUserQueryForSchoolsAsync");
			var response = await GetAsync<AddressStandardizationViewModel>(new QueryRequest { Method = "StandardizeUserQueryForSchoolsAsync", Url = uriBuilder.Uri.PathAndQuery, CacheKey = CacheService.GetKey("StandardizeUserQueryForSchoolsAsync", userQuery, userLatitude, userLongitude), CacheExpiration = cachePolicy.ExpirationTimeSpan, CancellationToken = cancellationToken, UseRealtorAssistantsAccessToken = false }, true);
			CacheService.Remove(cachePolicy.InvalidatesKeys, true);
			return response;
		}
	}
}
