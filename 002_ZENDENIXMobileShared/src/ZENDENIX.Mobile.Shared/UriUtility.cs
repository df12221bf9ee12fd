/*
 * Joins URL fragments so that exactly one slash sits at the seam, and rewrites the integration and
 * QA website hosts to their external host names.
 */
using System;
using System.Text;

namespace ZENDENIX.Mobile.Shared
{
    public static class UriUtility
    {
        /// <summary>
        /// Combine two URL parts to get one single valid URL
        /// This function will combine the URL and take care of trailing & leading '/'
        /// </summary>
        public static string CombineUri(string former, string latter)
        {
            var uriBuilder = new StringBuilder();
            // The seam is inspected only when both parts are non-empty: "a/" plus "/b" drops one
            // slash, "a" plus "b" inserts one, and "a/" plus "b", or any empty part, falls through
            // to plain concatenation.
            if (former.Length > 0 && latter.Length > 0)
            {
                if ((former[former.Length - 1] == '/') && (latter[0] == '/'))
                {
                    uriBuilder.Append(former, 0, former.Length - 1);
                    uriBuilder.Append(latter);
                    return uriBuilder.ToString();
                }
                else if ((former[former.Length - 1] != '/') && (latter[0] != '/'))
                {
                    uriBuilder.Append(former);
                    uriBuilder.Append('/');
                    uriBuilder.Append(latter);
                    return uriBuilder.ToString();
                }
            }
            return former + latter;
        }

        public static string ToExternalUrl(this string url)
        {
            // The leading '/' limits matches to hosts that follow "//", so "mobileapi-int" hosts
            // stay unchanged.
            return url.Replace("/int.realtyportal.example", "/int-ext-secret.realtyportal.example").Replace("/qa.realtyportal.example", "/qa-ext-secret.realtyportal.example");
        }
    }
}
