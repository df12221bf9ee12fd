// Stand-in for Microsoft.AppCenter.AppCenter and LogLevel (App Center SDK). Nothing is sent.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter
{
    public enum LogLevel
    {
        Verbose,
        Debug,
        Info,
        Warn,
        Error,
        Assert,
        None
    }

    public static partial class AppCenter
    {
        public static LogLevel LogLevel { get; set; } = LogLevel.Assert;
        public static string AppSecret { get; private set; }
        public static IList<Type> StartedServices { get; private set; } = new Type[0];
        public static string UserId { get; private set; }

        public static void Start(string appSecret, params Type[] services)
        {
            // This only records its arguments, while the SDK also starts each listed service.
            AppSecret = appSecret;
            StartedServices = services ?? new Type[0];
        }

        public static void SetUserId(string userId) { UserId = userId; }
    }
}
