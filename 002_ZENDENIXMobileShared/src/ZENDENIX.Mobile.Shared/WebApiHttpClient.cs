/*
 * An HttpClient subclass that sends API requests described by QueryRequest objects and wraps the
 * status and body in QueryResponse objects. Every call builds its URI through GetUri, which
 * prefixes relative paths with the configured API version and host. GetUri also records the
 * request in a static map keyed by absolute URI, and GetRequest removes and returns that entry, so
 * code holding only the URI can recover the originating request. Request bodies are built per
 * content type, status checks go through the HasServerError extensions, and the body is read only
 * when no server error is reported: as a raw string, as JSON or as bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using JWT;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Shared
{
    public class WebApiHttpClient : HttpClient, IWebApiHttpClient
    {
        public HttpConfiguration Configuration { get; set; }

        public WebApiHttpClient(HttpConfiguration configuration, HttpMessageHandler handler,
            CommonEnums.HttpAcceptValue acceptValue)
            : base(handler)
        {
            Configuration = configuration;

            // Accept values not listed below keep the wildcard.
            string acceptValueString = "*/*";

            switch (acceptValue)
            {
                case CommonEnums.HttpAcceptValue.Json:
                    acceptValueString = "application/json";
                    break;
                case CommonEnums.HttpAcceptValue.Image:
                    acceptValueString = "image/*";
                    break;
                case CommonEnums.HttpAcceptValue.Pdf:
                    acceptValueString = "application/pdf";
                    break;
                default: break;
            }

            // The header is added once per client, so every request from this instance carries
            // this Accept value. The factory below keeps one client per Accept value for that
            // reason.
            DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(acceptValueString));

            // A zero or negative configured timeout is ignored, and HttpClient's default stays in
            // effect.
            if (configuration.Timeout > TimeSpan.Zero)
            {
                Timeout = configuration.Timeout;
            }
        }

        /// <summary>
        /// Sends a GET. When HasServerError reports a problem, Response stays unset and the caller
        /// gets only the status code.
        /// </summary>
        public async Task<QueryResponse<TResponse>> GetAsync<TResponse>(QueryRequest request)
        {
            var uri = GetUri(request);
            var message = await GetAsync(uri);
            var response = new QueryResponse<TResponse>(message.StatusCode);
            if (!message.HasServerError(response, uri.AbsolutePath, "", request.AllowErrorStatusCodes))
            {
                response.Response = await ReadResponseContent<TResponse>(message);
            }

            return response;
        }

        public async Task<QueryResponse<byte[]>> GetBytesAsync(QueryRequest request)
        {
            var uri = GetUri(request);
            var message = await GetAsync(uri);
            var response = new QueryResponse<byte[]>(message.StatusCode);
            // Binary downloads use the binary error check and pass no allowed error codes.
            if (!message.HasBinaryServerError(response, uri.AbsolutePath, "", null))
            {
                response.Response = await ReadBinaryResponseContent(message);
            }

            return response;
        }

        public async Task<QueryResponse> PostAsync(QueryRequest request)
        {
            // Delegates to the typed overload, with EmptyResponse as the body type.
            return await PostAsync<EmptyResponse>(request);
        }

        public async Task<QueryResponse<TResponse>> PostAsync<TResponse>(QueryRequest request)
        {
            var uri = GetUri(request);
            // For a plain QueryRequest, a form content type sends the form values and JSON sends
            // an empty body.
            HttpContent content = GetRequestContent(request);
            var message = await PostAsync(uri, content, request.CancellationToken);
            var response = new QueryResponse<TResponse>(message.StatusCode);
            if (!message.HasServerError(response, uri.AbsolutePath, content.ToString(), request.AllowErrorStatusCodes))
            {
                response.Response = await ReadResponseContent<TResponse>(message);
            }

            return response;
        }

        public async Task<QueryResponse> PostAsync<TRequest>(QueryRequest<TRequest> request)
        {
            // The typed-body POST without its own result type deserializes the response body as a
            // QueryResponse.
            return await PostAsync<TRequest, QueryResponse>(request);
        }

        public async Task<QueryResponse<TResponse>> PostAsync<TRequest, TResponse>(QueryRequest<TRequest> request)
        {
            System.Uri uri = GetUri(request);
            HttpContent content = GetRequestContent(request);
            var message = await PostAsync(uri, content, request.CancellationToken);
            var response = new QueryResponse<TResponse>(message.StatusCode);
            if (!message.HasServerError(response, uri.AbsolutePath, content.ToString(), request.AllowErrorStatusCodes))
            {
                response.Response = await ReadResponseContent<TResponse>(message);
            }

            return response;
        }

        public async Task<QueryResponse> PutAsync(QueryRequest request)
        {
            return await PutAsync<EmptyResponse>(request);
        }
        public async Task<QueryResponse<TResponse>> PutAsync<TResponse>(QueryRequest request)
        {
            var uri = GetUri(request);
            HttpContent content = GetRequestContent(request);
            var message = await PutAsync(uri, content, request.CancellationToken);
            var response = new QueryResponse<TResponse>(message.StatusCode);
            if (!message.HasServerError(response, uri.AbsolutePath, content.ToString(), request.AllowErrorStatusCodes))
            {
                response.Response = await ReadResponseContent<TResponse>(message);
            }

            return response;
        }

        public async Task<QueryResponse> PutAsync<TRequest>(QueryRequest<TRequest> request)
        {
            return await PutAsync<TRequest, QueryResponse>(request);
        }

        public async Task<QueryResponse<TResponse>> PutAsync<TRequest, TResponse>(QueryRequest<TRequest> request)
        {
            System.Uri uri = GetUri(request);
            var content = GetRequestContent(request);
            var message = await base.PutAsync(uri, content, request.CancellationToken);
            var response = new QueryResponse<TResponse>(message.StatusCode);
            if (!message.HasServerError(response, uri.AbsolutePath, content.ToString(), request.AllowErrorStatusCodes))
            {
                response.Response = await ReadResponseContent<TResponse>(message);
            }

            return response;
        }

        public async Task<QueryResponse> DeleteAsync(QueryRequest request)
        {
            var uri = GetUri(request);
            var message = await DeleteAsync(uri);
            var response = new QueryResponse(message.StatusCode);
            // The result of HasServerError is not used here; callers read the status from the
            // returned QueryResponse.
            message.HasServerError(response, uri.AbsolutePath, "", request.AllowErrorStatusCodes);
            return response;
        }

        /// <summary>
        /// Shared by every client instance and guarded by locking the dictionary itself. Each
        /// absolute URI holds at most one request, the most recent, until GetRequest consumes it.
        /// </summary>
        private static Dictionary<string, QueryRequest> requests = new Dictionary<string, QueryRequest>();

        private System.Uri GetUri(QueryRequest request)
        {
            var url = request.Url;
            // Any URL not starting with 'http' is treated as relative and prefixed with 'v' plus
            // the API version. With ApiVersion 2, '/users' becomes 'v2/users'.
            if (url.IndexOf("http") != 0)
            {
                url = string.Format("v{0}{1}", Configuration.ApiVersion, url);
            }

            var builder = CreateBuilder(request.IsSecure, url);
            // An absolute URL passes through the builder as its path, so the URI is rebuilt from
            // Path plus Query. A relative URL takes the builder's Uri, made from the configured
            // host name and the IsSecure flag.
            System.Uri uri = builder.Path.IndexOf("http") == 0 ? new Uri(builder.Path + builder.Query) : builder.Uri;
            // The request is saved here, before it is sent, for every call that builds a URI.
            SaveRequest(uri, request);
            return uri;
        }

        private TemplatedUriBuilder CreateBuilder(bool isSecure, string pathTemplate, params object[] pathArgs)
        {
            return new TemplatedUriBuilder(isSecure, Configuration.HostName, pathTemplate, pathArgs);
        }

        private HttpContent GetRequestContent<TRequest>(QueryRequest<TRequest> request)
        {
            HttpContent content = null;
            switch (request.ContentType)
            {
                case "application/json":
                    // A string body is sent as is; any other body is serialized with the shared
                    // API serializer.
                    var json = request.Body is string ? request.Body.ToString() : ObjectSerializer.Api.JsonSerialize(request.Body);
                    content = new StringContent(json);
                    break;
                default:
                    // Typed bodies support JSON only. Other content types throw before any request
                    // is sent.
                    throw new NotSupportedException("Unsupported content type: " + request.ContentType);
            }

            // Replaces StringContent's default text/plain header with the request's content type.
            content.Headers.ContentType = new MediaTypeHeaderValue(request.ContentType);
            return content;
        }

        private HttpContent GetRequestContent(QueryRequest request)
        {
            HttpContent content = null;
            switch (request.ContentType)
            {
                case "application/x-www-form-urlencoded":
                    content = new FormUrlEncodedContent(request.FormValues);
                    break;
                case "application/json":
                    content = new StringContent("");
                    break;
                default:
                    throw new NotSupportedException("Unsupported content type: " + request.ContentType);
            }

            content.Headers.ContentType = new MediaTypeHeaderValue(request.ContentType);
            return content;
        }


        private void SaveRequest(Uri uri, QueryRequest request)
        {
            var url = uri.AbsoluteUri;

            lock (requests)
            {
                // Removing first lets a later request to the same URI replace the earlier one,
                // where Add alone would throw on the duplicate key.
                if (requests.ContainsKey(url))
                {
                    requests.Remove(url);
                }
                requests.Add(url, request);
            }
        }

        public static QueryRequest GetRequest(Uri uri)
        {
            var url = uri.AbsoluteUri;

            lock (requests)
            {
                // A missing entry returns null, and Remove on an absent key just returns false.
                // Each saved request is therefore returned at most once.
                var request = requests.ContainsKey(url) ? requests[url] : null;
                requests.Remove(url);
                return request;
            }
        }

        private async Task<T> ReadResponseContent<T>(HttpResponseMessage message)
        {
            Stream stream = null;
            StreamReader streamReader = null;
            try
            {
                stream = await message.Content.ReadAsStreamAsync();
                streamReader = new StreamReader(stream);
                // Rewinds a seekable stream so reading starts at the beginning even if the stream
                // was read earlier.
                if (stream.CanSeek)
                {
                    stream.Position = 0;
                }
                // For string results the body is returned raw, without JSON parsing. ChangeType
                // only converts a string to T, which is string here.
                var stringResponse = typeof(T) == typeof(string);
                if (stringResponse)
                {
                    var stringResult = streamReader.ReadToEnd();
                    return (T)Convert.ChangeType(stringResult, typeof(T));
                }

                try
                {
                    // CloseInput = false keeps the StreamReader open when the JSON reader is
                    // disposed, so the catch block can still read from it.
                    using (var jsonReader = new JsonTextReader(streamReader) { CloseInput = false })
                    {
                        var response = ObjectSerializer.Api.JsonDeserialize<T>(jsonReader, true);
                        return response;
                    }
                }
                catch (Exception ex)
                {
                    // Reads whatever text the JSON reader had not yet consumed and attaches it to
                    // the exception message.
                    var responseText = streamReader.ReadToEnd();
                    throw new ForensicsException("Failed to deserialize json response: " + responseText, ex);
                }
            }
            finally
            {
                if (stream != null)
                {
                    stream.Dispose();
                }
                if (streamReader != null)
                {
                    streamReader.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns the whole body as a byte array copied through a memory buffer. An empty body
        /// gives an empty array.
        /// </summary>
        private async Task<byte[]> ReadBinaryResponseContent(HttpResponseMessage message)
        {
            Stream stream = null;

            try
            {
                stream = await message.Content.ReadAsStreamAsync();
                if (stream.CanSeek)
                {
                    stream.Position = 0;
                }

                // Read stream into memory buffer and return that, simply "return stream;" will return an empty stream 
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    stream.CopyTo(memoryStream);
                    return memoryStream.ToArray();
                }
            }
            finally
            {
                if (stream != null)
                {
                    stream.Dispose();
                }
            }
        }
    }
}
