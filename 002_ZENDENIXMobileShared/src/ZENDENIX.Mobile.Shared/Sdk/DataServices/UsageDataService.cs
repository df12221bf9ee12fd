/*
 * Records login-revisit and session usage events by posting to the /usage endpoints with no body.
 * Both methods follow the same order: a fixed path, a cache policy looked up by class and method
 * name, a POST through the inherited helper, and then removal of the policy's invalidated keys
 * once the post returns.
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

	public class UsageDataService : BaseDataService, IUsageDataService
	{
		public async Task LogRevisitLoginEventAsync(CancellationToken cancellationToken = new CancellationToken())
		{
			var uriBuilder = new UriBuilder("/usage/logins/revisits");
			var qs = HttpUtility.ParseQueryString(uriBuilder.Query);
			uriBuilder.Query = qs.ToString();
			var cachePolicy = CacheService.GetMethodCachePolicy("UsageDataService", "LogRevisitLoginEventAsync");
			// Body is null and the response type is object, so the request consists of the path
			// alone, and the cache key is just the method name.
			await PostAsync<object, object>(new QueryRequest<object> { Method = "LogRevisitLoginEventAsync", Body = null, Url = uriBuilder.Uri.PathAndQuery, CacheKey = CacheService.GetKey("LogRevisitLoginEventAsync"), CacheExpiration = cachePolicy.ExpirationTimeSpan, CancellationToken = cancellationToken, UseRealtorAssistantsAccessToken = false }, true);
			CacheService.Remove(cachePolicy.InvalidatesKeys, true);
		}

		public async Task LogSessionEventAsync(CancellationToken cancellationToken = new CancellationToken())
		{
			var uriBuilder = new UriBuilder("/usage/sessions");
			var qs = HttpUtility.ParseQueryString(uriBuilder.Query);
			uriBuilder.Query = qs.ToString();
			var cachePolicy = CacheService.GetMethodCachePolicy("UsageDataService", "LogSessionEventAsync");
			// This has the same shape as LogRevisitLoginEventAsync and differs only in path and
			// policy name; an exception from the post skips the removal below.
			await PostAsync<object, object>(new QueryRequest<object> { Method = "LogSessionEventAsync", Body = null, Url = uriBuilder.Uri.PathAndQuery, CacheKey = CacheService.GetKey("LogSessionEventAsync"), CacheExpiration = cachePolicy.ExpirationTimeSpan, CancellationToken = cancellationToken, UseRealtorAssistantsAccessToken = false }, true);
			CacheService.Remove(cachePolicy.InvalidatesKeys, true);
		}
	}
}
