/*
 * Holds the web api connection settings: the api version, the host name and the request timeout.
 */
using System;

namespace ZENDENIX.Mobile.Shared
{
    public class HttpConfiguration
    {
        public string ApiVersion { get; set; }

        public string HostName { get; set; }

        public TimeSpan Timeout { get; set; }
    }

    public static class ApiVersions
    {
        public const string Beta_20190417 = "20190417";
    }
}
