using static ZENDENIX.Mobile.Shared.CommonEnums;

namespace ZENDENIX.Mobile.Shared
{
    public static class LoggingServiceExtensions
    {
        /// <summary>
        /// Logs (Verbose) that <paramref name="caller"/> begins to run <paramref name="method"/>.
        /// </summary>
        public static void LogBeginExecute(this ILoggingService loggingService, object caller, string method)
        {
            loggingService?.Log(LogLevel.Verbose, "{0}.{1}: begin execute", CallerName(caller), method);
        }

        /// <summary>
        /// Logs (Verbose) that <paramref name="caller"/> has finished running <paramref name="method"/>.
        /// </summary>
        public static void LogCompleteExecute(this ILoggingService loggingService, object caller, string method)
        {
            loggingService?.Log(LogLevel.Verbose, "{0}.{1}: complete execute", CallerName(caller), method);
        }

        private static string CallerName(object caller)
        {
            return caller == null ? "(none)" : caller as string ?? caller.GetType().Name;
        }
    }
}
