/*
 * Reads the app configuration, the lookups and a session from the /settings/sessions/spatialstream
 * endpoint, and posts user feedback, all under /settings. The three read methods take nothing but
 * a cancellation token, so each builds its cache key from its method name alone. Every call
 * resolves its cache policy by class and method name and passes the policy's expiration to the
 * inherited helper. After the awaited request, it removes the keys that policy lists as
 * invalidated.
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

	public class SettingsDataService : BaseDataService, ISettingsDataService
	{
		public async Task<ConfigViewModel> GetConfigAsync(CancellationToken cancellationToken = new CancellationToken())
		{
			var uriBuilder = new UriBuilder("/settings/config");
			var qs = HttpUtility.ParseQueryString(uriBuilder.Query);
			uriBuilder.Query = qs.ToString();
			var cachePolicy = CacheService.GetMethodCachePolicy("SettingsDataService", "GetConfigAsync");
			// The key has no argument part, so every call of GetConfigAsync passes the same cache
			// key.
			var response = await GetAsync<ConfigViewModel>(new QueryRequest { Method = "GetConfigAsync", Url = uriBuilder.Uri.PathAndQuery, CacheKey = CacheService.GetKey("GetConfigAsync"), CacheExpiration = cachePolicy.ExpirationTimeSpan, CancellationToken = cancellationToken, UseRealtorAssistantsAccessToken = false }, true);
			CacheService.Remove(cachePolicy.InvalidatesKeys, true);
			return response;
		}

		public async Task<LookupsViewModel> GetLookupsAsync(CancellationToken cancellationToken = new CancellationToken())
		{
			var uriBuilder = new UriBuilder("/settings/lookups");
			var qs = HttpUtility.ParseQueryString(uriBuilder.Query);
			uriBuilder.Query = qs.ToString();
			var cachePolicy = CacheService.GetMethodCachePolicy("SettingsDataService", "GetLookupsAsync");
			var response = await GetAsync<LookupsViewModel>(new QueryRequest { Method = "GetLookupsAsync", Url = uriBuilder.Uri.PathAndQuery, CacheKey = CacheService.GetKey("GetLookupsAsync"), CacheExpiration = cachePolicy.ExpirationTimeSpan, CancellationToken = cancellationToken, UseRealtorAssistantsAccessToken = false }, true);
			CacheService.Remove(cachePolicy.InvalidatesKeys, true);
			return response;
		}

		public async Task<SessionViewModel> GetSpatialStreamSessionAsync(CancellationToken cancellationToken = new CancellationToken())
		{
			var uriBuilder = new UriBuilder("/settings/sessions/spatialstream");
			var qs = HttpUtility.ParseQueryString(uriBuilder.Query);
			uriBuilder.Query = qs.ToString();
			var cachePolicy = CacheService.GetMethodCachePolicy("SettingsDataService", "GetSpatialStreamSessionAsync");
			// Like the other reads, this sets UseRealtorAssistantsAccessToken to false;
			// SendFeedbackAsync is the only method in this class that sets it to true.
			var response = await GetAsync<SessionViewModel>(new QueryRequest { Method = "GetSpatialStreamSessionAsync", Url = uriBuilder.Uri.PathAndQuery, CacheKey = CacheService.GetKey("GetSpatialStreamSessionAsync"), CacheExpiration = cachePolicy.ExpirationTimeSpan, CancellationToken = cancellationToken, UseRealtorAssistantsAccessToken = false }, true);
			CacheService.Remove(cachePolicy.InvalidatesKeys, true);
			return response;
		}

		/// <summary>
		/// Posts the feedback body and discards the reply, which is typed as object because nothing
		/// is read from it. The task completes once both the post and the cache removal finish.
		/// </summary>
		public async Task SendFeedbackAsync(MobileFeedbackInputModel body, CancellationToken cancellationToken = new CancellationToken())
		{
			var uriBuilder = new UriBuilder("/settings/feedback");
			var qs = HttpUtility.ParseQueryString(uriBuilder.Query);
			uriBuilder.Query = qs.ToString();
			var cachePolicy = CacheService.GetMethodCachePolicy("SettingsDataService", "SendFeedbackAsync");
			// The key still includes the body even though the response is not used, and this is
			// the one request here that asks for UseRealtorAssistantsAccessToken.
			await PostAsync<MobileFeedbackInputModel, object>(new QueryRequest<MobileFeedbackInputModel> { Method = "SendFeedbackAsync", Body = body, Url = uriBuilder.Uri.PathAndQuery, CacheKey = CacheService.GetKey("SendFeedbackAsync", body), CacheExpiration = cachePolicy.ExpirationTimeSpan, CancellationToken = cancellationToken, UseRealtorAssistantsAccessToken = true }, true);
			CacheService.Remove(cachePolicy.InvalidatesKeys, true);
		}
	}
}
