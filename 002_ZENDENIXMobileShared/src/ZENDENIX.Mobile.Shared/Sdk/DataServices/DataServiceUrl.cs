using System.Collections.Specialized;
using System.Web;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    /// <summary>
    /// Builds the relative url (path and query) of a web api call.
    /// </summary>
    /// <remarks>
    /// System.UriBuilder cannot take a path without a host ("/maps/trafficPoints"): it reads the
    /// first segment as the host and throws, so the path and the query are joined here.
    /// </remarks>
    public static class DataServiceUrl
    {
        /// <summary>
        /// An empty query to fill with the call's parameters.
        /// </summary>
        public static NameValueCollection NewQuery()
        {
            return HttpUtility.ParseQueryString(string.Empty);
        }

        /// <summary>
        /// The path followed by the query, if it has any parameter.
        /// </summary>
        public static string Build(string path, NameValueCollection query = null)
        {
            var queryString = query != null && query.Count > 0 ? query.ToString() : string.Empty;
            return string.IsNullOrEmpty(queryString) ? path : path + "?" + queryString;
        }
    }
}
