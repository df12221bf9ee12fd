using System.Net;
using System.Net.Http;
using static ZENDENIX.Mobile.Shared.CommonEnums;
using Uri = Android.Net.Uri;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// Reads the outcome of a file download made outside the data services.
    /// </summary>
    public static class HttpResponseProcessor
    {
        /// <summary>
        /// True when the server would not serve the file in the content type asked for, and the download has not been retried yet.
        /// </summary>
        public static bool CanRetryDownload(HttpResponseMessage response, Uri uri, HttpAcceptValue acceptValue, bool retry)
        {
            return !retry
                && uri != null
                && acceptValue != HttpAcceptValue.All
                && (response.StatusCode == HttpStatusCode.NotAcceptable || response.StatusCode == HttpStatusCode.UnsupportedMediaType);
        }

        /// <summary>
        /// Throws for a response that is not a success: AuthenticationFailedException when the user's credentials were refused.
        /// </summary>
        public static void CheckResponse(HttpResponseMessage response)
        {
            if (response.IsSuccessStatusCode)
            {
                return;
            }

            var message = $"Response status code does not indicate success: {(int)response.StatusCode} ({response.ReasonPhrase}).";
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new AuthenticationFailedException(message);
            }

            throw new HttpRequestException(message, null, response.StatusCode);
        }
    }
}
