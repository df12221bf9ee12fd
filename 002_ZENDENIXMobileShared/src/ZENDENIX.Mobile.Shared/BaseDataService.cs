using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace ZENDENIX.Mobile.Shared
{
    /// <summary>
    /// Base for data services. Every call goes through HitApiAsync, which checks the cache, calls
    /// the API, renews the token and retries once when it was renewed. It then stores cacheable
    /// results and applies the exception policy in LogException.
    /// </summary>
    public abstract class BaseDataService
    {
        /// <summary>
        /// Client factory to provide clients to consuming services
        /// </summary>
        protected readonly IWebApiHttpClientFactory ClientFactory;

        /// <summary>
        /// Logging service for writing log statements
        /// </summary>
        protected readonly ILoggingService LoggingService;

        /// <summary>
        /// Cache service
        /// </summary>
        protected readonly ICacheService CacheService;

        /// <summary>
        /// Optional func used to revert back to CommonService notification.
        /// When this returns true, the inner exception will not be re-thrown.
        /// </summary>
        public static Func<Exception, bool> HandleException;

        /// <summary>
        /// Default constructor
        /// </summary>
        public BaseDataService()
            : this(ServiceLocator.Get<IWebApiHttpClientFactory>(),
                     ServiceLocator.Get<ILoggingService>(),
                     ServiceLocator.Get<ICacheService>())
        {
        }

        /// <summary>
        /// Provides client details to consuming services
        /// </summary>
        public BaseDataService(IWebApiHttpClientFactory clientFactory, ILoggingService loggingService, ICacheService cacheService)
        {
            ClientFactory = clientFactory;
            LoggingService = loggingService;
            CacheService = cacheService;
        }

        /// <summary>
        /// Performs a get method
        /// Handles response caching
        /// Handle bearer token refreshes
        /// </summary>
        /// <typeparam name="TResponse"></typeparam>
        /// <param name="request"></param>
        /// <param name="enableRenewToken"></param>
        /// <returns></returns>
        protected virtual async Task<TResponse> GetAsync<TResponse>(QueryRequest request, bool enableRenewToken = true, bool useCache = true)
        {
            // Caching is on by default, so GETs are read from the cache. A result is written only
            // when CacheExpiration is positive.
            Func<Task<QueryResponse<TResponse>>> apiTask = () => JsonClient.GetAsync<TResponse>(request);
            return await HitApiAsync(request, apiTask, enableCaching: useCache, enableRenewToken);
        }

        protected virtual async Task<byte[]> GetBytesAsync(QueryRequest request, CommonEnums.HttpAcceptValue acceptValue = CommonEnums.HttpAcceptValue.All, bool enableRenewToken = true)
        {
            // Replaces any allowed status codes the caller set, so only NotFound is tolerated for
            // byte downloads.
            request.AllowErrorStatusCodes = new List<HttpStatusCode>
            {
                HttpStatusCode.NotFound
            };
            // Uses a client for the requested accept value instead of JsonClient; caching is
            // always on here.
            var client = ClientFactory.Get(acceptValue, false);
            Func<Task<QueryResponse<byte[]>>> apiTask = () => client.GetBytesAsync(request);
            return await HitApiAsync(request, apiTask, enableCaching: true, enableRenewToken);
        }

        /// <summary>
        /// Performs the post method
        /// Handles response caching
        /// Handle bearer token refreshes
        /// </summary>
        /// <param name="request"></param>
        /// <param name="enableRenewToken"></param>
        /// <returns></returns>
        /// <remarks>
        /// JsonClient is used rather than the default client in order 
        /// to allow the post to be configured for different accept
        /// header types. Overloaded versions of this method can add
        /// a param to optionally pass in acceptValue.
        /// </remarks>
        protected virtual async Task<QueryResponse> PostAsync(QueryRequest request, bool enableRenewToken = true)
        {
            // Posts through this and the next two overloads are never cached. PostAsync<TRequest,
            // TResponse> caches by default.
            Func<Task<QueryResponse<QueryResponse>>> apiTask = () => JsonClient.PostAsync<QueryResponse>(request);
            return await HitApiAsync(request, apiTask, enableCaching: false, enableRenewToken);
        }

        /// <summary>
        /// Performs a post method
        /// </summary>
        /// <typeparam name="TResponse"></typeparam>
        /// <param name="request"></param>
        /// <param name="enableRenewToken"></param>
        /// <returns></returns>
        protected virtual async Task<TResponse> PostAsync<TResponse>(QueryRequest request, bool enableRenewToken = true)
        {
            Func<Task<QueryResponse<TResponse>>> apiTask = () => JsonClient.PostAsync<TResponse>(request);
            return await HitApiAsync(request, apiTask, enableCaching: false, enableRenewToken);
        }

        /// <summary>
        /// Performs a post method
        /// </summary>
        /// <typeparam name="TRequest"></typeparam>
        /// <param name="request"></param>
        /// <param name="enableRenewToken"></param>
        /// <returns></returns>
        protected virtual async Task<QueryResponse> PostAsync<TRequest>(QueryRequest<TRequest> request, bool enableRenewToken = true)
        {
            Func<Task<QueryResponse<QueryResponse>>> apiTask = () => JsonClient.PostAsync<TRequest, QueryResponse>(request);
            return await HitApiAsync(request, apiTask, enableCaching: false, enableRenewToken);
        }

        /// <summary>
        /// Performs a post method
        /// </summary>
        /// <typeparam name="TRequest"></typeparam>
        /// <typeparam name="TResponse"></typeparam>
        /// <param name="request"></param>
        /// <param name="enableRenewToken"></param>
        /// <returns></returns>
        protected virtual async Task<TResponse> PostAsync<TRequest, TResponse>(QueryRequest<TRequest> request, bool enableRenewToken = true, bool useCache = true)
        {
            Func<Task<QueryResponse<TResponse>>> apiTask = () => JsonClient.PostAsync<TRequest, TResponse>(request);
            return await HitApiAsync(request, apiTask, enableCaching: useCache, enableRenewToken);
        }

        /// <summary>
        /// Performs a put method
        /// Handles response caching
        /// Handle bearer token refreshes
        /// </summary>
        /// <param name="request"></param>
        /// <param name="enableRenewToken"></param>
        /// <returns></returns>
        protected virtual async Task<QueryResponse> PutAsync(QueryRequest request, bool enableRenewToken = true)
        {
            Func<Task<QueryResponse<QueryResponse>>> apiTask = () => JsonClient.PutAsync<QueryResponse>(request);
            return await HitApiAsync(request, apiTask, enableCaching: false, enableRenewToken);
        }

        /// <summary>
        /// Performs a put method
        /// </summary>
        /// <typeparam name="TResponse"></typeparam>
        /// <param name="request"></param>
        /// <param name="enableRenewToken"></param>
        /// <returns></returns>
        protected virtual async Task<TResponse> PutAsync<TResponse>(QueryRequest request, bool enableRenewToken = true)
        {
            Func<Task<QueryResponse<TResponse>>> apiTask = () => JsonClient.PutAsync<TResponse>(request);
            return await HitApiAsync(request, apiTask, enableCaching: false, enableRenewToken);
        }

        /// <summary>
        /// Performs a put method
        /// </summary>
        /// <typeparam name="TRequest"></typeparam>
        /// <param name="request"></param>
        /// <param name="enableRenewToken"></param>
        /// <returns></returns>
        protected virtual async Task<QueryResponse> PutAsync<TRequest>(QueryRequest<TRequest> request, bool enableRenewToken = true)
        {
            Func<Task<QueryResponse<QueryResponse>>> apiTask = () => JsonClient.PutAsync<TRequest, QueryResponse>(request);
            return await HitApiAsync(request, apiTask, enableCaching: false, enableRenewToken);
        }

        /// <summary>
        /// Performs a put method
        /// </summary>
        /// <typeparam name="TRequest"></typeparam>
        /// <typeparam name="TResponse"></typeparam>
        /// <param name="request"></param>
        /// <param name="enableRenewToken"></param>
        /// <returns></returns>
        protected virtual async Task<TResponse> PutAsync<TRequest, TResponse>(QueryRequest<TRequest> request, bool enableRenewToken = true, bool useCache = true)
        {
            // Like the matching PostAsync, this overload has caching on by default. Only a
            // positive CacheExpiration makes anything get stored.
            Func<Task<QueryResponse<TResponse>>> apiTask = () => JsonClient.PutAsync<TRequest, TResponse>(request);
            return await HitApiAsync(request, apiTask, enableCaching: useCache, enableRenewToken);
        }

        /// <summary>
        /// Performs a delete method
        /// Handles response caching
        /// Handle bearer token refreshes
        /// </summary>
        /// <param name="request"></param>
        /// <param name="enableRenewToken"></param>
        /// <returns></returns>
        protected virtual async Task<QueryResponse> DeleteAsync(QueryRequest request, bool enableRenewToken = true, bool useCache = false)
        {
            // Deletes go through the untyped HitApiAsync, which never reads or writes the cache.
            Func<Task<QueryResponse>> apiTask = () => JsonClient.DeleteAsync(request);
            return await HitApiAsync(request, apiTask, enableRenewToken);
        }

        #region Privates

        /// <summary>
        /// Returns the cached value when present, otherwise calls the API. On a renewed token it
        /// reruns the same call once with retry false, so there is never a second retry. Exceptions
        /// that LogException swallows leave this returning whatever response was set, possibly
        /// default.
        /// </summary>
        private async Task<TResponse> HitApiAsync<TResponse>(QueryRequest request,
                Func<Task<QueryResponse<TResponse>>> apiTask, bool enableCaching, bool enableRenewToken, bool retry = true)
        {
            LoggingService.LogBeginExecute(this, request.Method);

            TResponse response = default;
            var cacheKey = request.GetCacheKey();

            // A hit skips both the API call and token renewal.
            if (enableCaching && CacheService.TryGet(cacheKey, out response))
            {
                LoggingService.Log(CommonEnums.LogLevel.Verbose, "Item with key {0} found in cache. Bypassing web api call and using cached result.", cacheKey);
            }
            else
            {
                var renewedToken = false;
                try
                {

                    /* Updated Request:
                     * Calling the api via Task, and inspecting the response.
                     * Internally the caller wraps the response into a QueryResponse 
                     * so that I can see either the raw response content and the HttpResponseMessage
                     * regardless of whether the underlying request threw.
                     * As such could evaluate for non-success responses and handle it accordingly
                     * depending on the service (if it wants not to return an exception).
                     */
                    var result = await apiTask();
                    // A null result gives default(TResponse); renewal below still receives the
                    // null result.
                    response = result == null ? default : result.Response;

                    // Renew the token, which will grab a new token from the api if it has been expired.
                    // This should also capture a changed token from a header response. (ex: expired session)
                    // This call has been placed before the caching logic so that we don't write a cache expiration after the token has been updated.
                    renewedToken = enableRenewToken && await TaskAuthorization.RenewTokenAsync(request, result);

                    // Since we renewed the token, rebuild the request.
                    // Does not rebuild on unhandled exceptions (thrown on HitApiAsync)
                    // Retry 1x
                    if (renewedToken && retry)
                    {
                        // The retry does its own cache lookup and logging. Its value is returned
                        // as is, skipping the caching and exception checks below for this pass.
                        response = await HitApiAsync(request, apiTask, enableCaching, enableRenewToken, retry: false);
                        return response;
                    }

                    // If renewing the access token it may return an old request which was cached.
                    // This was replacing the updated cached access token with a stale one 
                    // (retrieved or stored earlier on by caching). If we renew the access token, don't re-cache results...
                    if (enableCaching && !renewedToken)
                    {
                        var cachePolicy = CachePolicy.WithDuration(request.CacheExpiration);
                        // Nothing is stored for a zero or negative expiration or for a null
                        // response; for example, every request with CacheExpiration TimeSpan.Zero.
                        if (cachePolicy.Duration > TimeSpan.Zero && response != null)
                        {
                            CacheService.Set(cacheKey, response, cachePolicy);
                        }
                    }
                    
                    // We handied it without interrupting execution, so we should throw it.
                    if (result != null && result.Exception != null)
                    {
                        // Caching above runs first, so a result carrying both a response and an
                        // exception can already be stored when this throws.
                        throw result.Exception;
                    }
                }
                // Exceptions thrown from the WepApiHttpClient or RenewToken inside the apiTask should arrive here..
                catch (Exception exc)
                {
                    // True from LogException swallows the exception and falls through to return
                    // the response; false rethrows. LogException may instead throw its own
                    // ForensicsException for 400 and 401, replacing this one. A "Socket closed"
                    // message is always rethrown.
                    if (LogException(exc, request.Method, renewedToken) == false || exc.Message == "Socket closed") // second clause used to work arounnd a bug where a log failure kept failing... it would be niceif we could avoid this, it's a smell or something...
                    {
                        throw;
                    }
                }
            }
            LoggingService.LogCompleteExecute(this, request.Method);
            return response;
        }

        /// <summary>
        /// Same flow as the typed overload but with no cache at all; used by DeleteAsync.
        /// </summary>
        private async Task<QueryResponse> HitApiAsync(QueryRequest request,
                Func<Task<QueryResponse>> apiTask, bool enableRenewToken, bool retry = true)
        {
            LoggingService.LogBeginExecute(this, request.Method);
            
            QueryResponse response = null;
            var renewedToken = false;
            try
            {
                response = await apiTask();

                // Renew the token, which will grab a new token from the api if it has been expired.
                // This also inspects response header for a new token (ex: expired access token)

                // Inspect the response and the AuthContext to see whether renewing the token is necessary.
                // Return true if we did request a new token (and potentially cached it).
                renewedToken = enableRenewToken && await TaskAuthorization.RenewTokenAsync(request, response);

                // Renewed a token and we haven't hit a retry limit.
                if (renewedToken && retry)
                {
                    // Retry 1x.
                    response = await HitApiAsync(request, apiTask, enableRenewToken, retry: false);
                    return response;
                }

                // When PostAsync is throwing the unhandled exception, the inner exception
                // means nothing. I want to know what the legitimate api exception is.
                if (response != null && response.Exception != null)
                {
                    throw response.Exception;
                }
            }
            catch (Exception exc)
            {
                if (LogException(exc, request.Method, renewedToken) == false || exc.Message == "Socket closed") // second clause used to work arounnd a bug where a log failure kept failing... it would be niceif we could avoid this, it's a smell or something...
                {
                    throw;
                }
            }

            LoggingService.LogCompleteExecute(this, request.Method);
            return response;
        }

        /// <summary>
        /// Returns true to swallow the exception and false to have the caller rethrow. A
        /// HandleException that returns true swallows everything, including 400 and 401.
        /// InvalidOperationException and cancellations are logged and swallowed; other exceptions
        /// are logged and rethrown.
        /// </summary>
        private bool LogException(Exception exc, string method, bool renewedToken)
        {
            if (HandleException != null && HandleException.Invoke(exc))
            {
                LoggingService.Log(CommonEnums.LogLevel.Error, "{0} failed to return a response: {1}", method, exc.Message);
                return true;
            }

            if (exc is InvalidOperationException)
            {
                LoggingService.Log(CommonEnums.LogLevel.Error, "{0} failed to return a response: {1}", method, exc.Message);
            }
            else if (exc is OperationCanceledException || exc is TaskCanceledException)
            {
                LoggingService.Log(CommonEnums.LogLevel.Error, "{0} was cancelled: {1}", method, exc.Message);
            }
            else
            {
                // The status is matched in the message text, e.g. "... 401 (Unauthorized).". A 401
                // after a token renewal skips this wrapper and is logged and rethrown as is. A 400
                // is always wrapped with AuthContext.DebugData.
                if (!renewedToken && exc is HttpRequestException && exc.Message.Contains("401 (Unauthorized)"))
                {
                    var fe = new ForensicsException($"401 (Unauthorized): {AuthContext.DebugData}", exc);
                    ServiceLocator.Get<ILoggingService>().Log(fe);
                    throw fe;
                }
                else if (exc is HttpRequestException && exc.Message.Contains("400 (Bad Request)"))
                {
                    var fe = new ForensicsException($"400 (Bad Request): {AuthContext.DebugData}", exc);
                    ServiceLocator.Get<ILoggingService>().Log(fe);
                    throw fe;
                }

                ServiceLocator.Get<ILoggingService>().Log(exc);
                return false;
            }

            return true;
        }

        #endregion Privates

        #region Helper functions
        protected string StripDoubleQuotes(string result)
        {
            // Removes one pair of surrounding quotes only when both ends have one. For example,
            // "\"abc\"" becomes abc and "\"\"" becomes empty; other strings, null and empty come
            // back unchanged.
            if (!string.IsNullOrEmpty(result) && result.StartsWith("\"") && result.EndsWith("\""))
            {
                result = result.Substring(1, result.Length - 2);
            }

            return result;
        }

        protected string FormatBool(bool value)
        {
            // bool.ToString gives "True" or "False", which is lowered to "true" or "false" for the
            // form fields.
            return value.ToString().ToLower();
        }
        #endregion

        /// <summary>
        /// A JSON-accept client is requested from the factory on every use.
        /// </summary>
        private IWebApiHttpClient JsonClient => ClientFactory.Get(CommonEnums.HttpAcceptValue.Json, false);
    }
}
