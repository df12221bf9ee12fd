/*
 * Parses a sign-up link. A null or empty string throws. A relative URL fails in the Uri
 * constructor. Token is read from the "token" query parameter through the base class helper.
 */
using System;
using System.Web;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// The sign-up link e-mailed at step 1 (.../create-account?token=...)
    /// </summary>
    public class SignupIntegrationMetadata : IntegrationMetadataBase
    {
        public string Token { get; private set; }

        public static SignupIntegrationMetadata Parse(string uri)
        {
            return new SignupIntegrationMetadata(uri);
        }

        private SignupIntegrationMetadata(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                throw new ArgumentNullException(nameof(url));
            }

            Uri = new Uri(url);
            // A link without a query string leaves Token null instead of failing.
            if (string.IsNullOrWhiteSpace(Uri.Query))
            {
                return;
            }

            var querystring = HttpUtility.ParseQueryString(Uri.Query);
            Token = GetQueryStringValue(querystring, "token");
        }
    }
}
