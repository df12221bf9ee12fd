/*
 * Builds an http or https URI from a host name and a composite-format path that may carry a query
 * after '?'.
 */
using System;
using System.Linq;

namespace ZENDENIX.Mobile.Shared
{
    public class TemplatedUriBuilder : UriBuilder
    {
        public TemplatedUriBuilder(bool isSecure, string hostname, string pathTemplate, params object[] pathTemplateArgs)
        : base(isSecure ? "https" : "http", hostname)
        {
            // For example, "items/{0}?page={1}" with 7 and 2 gives Path "items/7" and Query
            // "page=2"; a template with no '?' leaves Query unset.
            var tokens = string.Format(pathTemplate, pathTemplateArgs).Split('?');
            Path = tokens![0];
            if (tokens.Count() > 1)
                Query = tokens[1];
        }

        public static TemplatedUriBuilder Create(string hostname, string pathTemplate, params object[] pathTemplateArgs)
            => new TemplatedUriBuilder(false, hostname, pathTemplate, pathTemplateArgs);

        public static TemplatedUriBuilder CreateSecure(string hostname, string pathTemplate, params object[] pathTemplateArgs)
            => new TemplatedUriBuilder(true, hostname, pathTemplate, pathTemplateArgs);
    }

}
