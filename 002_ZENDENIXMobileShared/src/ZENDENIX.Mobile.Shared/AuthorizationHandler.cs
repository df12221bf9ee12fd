/*
 * Adds a Bearer header to outgoing web api requests. It looks up the request description
 * registered for the URI through WebApiHttpClient.GetRequest. Requests marked UseBasicAuth are
 * passed on untouched. Others get the chosen token when it has a value; if it has none, they are
 * sent without an Authorization header.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace ZENDENIX.Mobile.Shared
{
    /// <summary>
    /// Puts the signed-in user's bearer token on the web api calls that the data services make
    /// </summary>
    public class AuthorizationHandler : DelegatingHandler
    {
        public AuthorizationHandler(HttpMessageHandler innerHandler)
            : base(innerHandler)
        {
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var query = WebApiHttpClient.GetRequest(request.RequestUri);
            if (query == null || !query.UseBasicAuth)
            {
                // The assistant's realtor token is used only when the request asks for it, the
                // user is an assistant, and that token exists. Token expiry is not checked here.
                var token = query != null && query.UseRealtorAssistantsAccessToken && AuthContext.IsRealtorAssistant && AuthContext.AccessTokenOfAssistantsRealtor != null
                    ? AuthContext.AccessTokenOfAssistantsRealtor
                    : AuthContext.AccessToken;
                if (!string.IsNullOrEmpty(token?.Value))
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token.Value);
                }
            }

            return base.SendAsync(request, cancellationToken);
        }
    }
}
