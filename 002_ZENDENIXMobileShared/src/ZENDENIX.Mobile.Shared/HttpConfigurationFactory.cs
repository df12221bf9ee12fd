/*
 * Builds HTTP settings for the mobile API and picks API and website host names from the current
 * ApiEnvironment. Create fills an HttpConfiguration with a fixed API version, a 60-second timeout
 * and the GetHostName result, which is read afresh on every call. The host lookups are static and
 * read AuthContext, so the singleton keeps no state of its own.
 */
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Shared
{
    using System;

    public class HttpConfigurationFactory
    {
        public static HttpConfigurationFactory Instance => instance;
        private HttpConfigurationFactory() { }

        public HttpConfiguration Create()
        {
            return new HttpConfiguration
            {
                ApiVersion = ApiVersions.Beta_20190417,
                HostName = GetHostName(),
                Timeout = TimeSpan.FromSeconds(60),
            };
        }
        
        public static string GetHostName()
        {
            // Without stored settings, a new UserSettings is used, so its default ApiEnvironment
            // picks the host.
            var settings = AuthContext.HasSettings ? AuthContext.Settings : new UserSettings();
            switch (settings.ApiEnvironment)
            {
                case CommonEnums.BuildEnvironment.Dev:
                    return "mobileapi-int.realtyportal.example";
                case CommonEnums.BuildEnvironment.Test:
                    return "mobileapi-qa.realtyportal.example";
                default:
                    return "mobileapi.realtyportal.example";
            }
        }

        public static string GetWebsiteHostName()
        {
            // There is no HasSettings fallback here, so AuthContext.Settings is read as it is.
            var settings = AuthContext.Settings;
            switch (settings.ApiEnvironment)
            {
                case CommonEnums.BuildEnvironment.Dev:
                    return "int.realtyportal.example";
                case CommonEnums.BuildEnvironment.Test:
                    return "qa.realtyportal.example";
                default:
                    return "www.realtyportal.example";
            }
        }

        private static HttpConfigurationFactory instance = new HttpConfigurationFactory();
    }
}
