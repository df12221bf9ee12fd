using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;

namespace ZENDENIX.Mobile.Shared
{
    public static class HttpResponseMessageExtensions
    {
        /// <summary>
        /// True when the server answered with an error status that the request does not allow;
        /// the error is kept on the response for the data service to throw.
        /// </summary>
        public static bool HasServerError(this HttpResponseMessage message, QueryResponse response, string path, string content, List<HttpStatusCode> allowErrorStatusCodes)
        {
            // A listed status counts as no error and is left for the caller to handle. A null list
            // allows no error status.
            if (message.IsSuccessStatusCode || (allowErrorStatusCodes != null && allowErrorStatusCodes.Contains(message.StatusCode)))
            {
                return false;
            }

            // The status code goes on the exception so callers can branch on it. TrimEnd drops the
            // trailing space when the content is empty.
            response.Exception = new HttpRequestException(
                $"Response status code does not indicate success: {(int)message.StatusCode} ({message.ReasonPhrase}). Path: {path} {content}".TrimEnd(),
                null, message.StatusCode);
            return true;
        }

        public static bool HasBinaryServerError(this HttpResponseMessage message, QueryResponse response, string path, string content, List<HttpStatusCode> allowErrorStatusCodes)
        {
            // Binary responses are judged by the same rule as text ones.
            return message.HasServerError(response, path, content, allowErrorStatusCodes);
        }
    }
}
