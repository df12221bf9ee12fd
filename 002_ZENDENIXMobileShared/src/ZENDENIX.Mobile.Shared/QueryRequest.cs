using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;

namespace ZENDENIX.Mobile.Shared
{
    /// <summary>
    /// Describes one call of the web api: where it goes, how it is sent and how its result is cached
    /// </summary>
    public class QueryRequest
    {
        public string Method { get; set; }

        public string Url { get; set; }

        public bool IsSecure { get; set; } = true;

        public string ContentType { get; set; } = "application/json";

        public List<KeyValuePair<string, string>> FormValues { get; set; }

        public string CacheKey { get; set; }

        public TimeSpan CacheExpiration { get; set; }

        public CancellationToken CancellationToken { get; set; }

        public bool UseBasicAuth { get; set; }

        public bool UseRealtorAssistantsAccessToken { get; set; }

        public List<HttpStatusCode> AllowErrorStatusCodes { get; set; }

        public string GetCacheKey()
        {
            // Without an explicit CacheKey, the key is the method and url joined by a dash, for
            // example "GET-/x". Requests with the same method and url but different bodies
            // therefore share a cache entry.
            return string.IsNullOrEmpty(CacheKey) ? $"{Method}-{Url}" : CacheKey;
        }
    }

    public class QueryRequest<TRequest> : QueryRequest
    {
        public TRequest Body { get; set; }
    }
}
