using System;
using static ZENDENIX.Mobile.Shared.CommonEnums;

namespace ZENDENIX.Mobile.Shared
{
    /// <summary>
    /// An entry for the logging sinks: its level, its text and the exception it reports, if any.
    /// </summary>
    public class LogMessage
    {
        public LogLevel LogLevel { get; set; }

        public string Message { get; set; }

        public Exception Exception { get; set; }

        public override string ToString()
        {
            return $"{LogLevel}: {Message}{(Exception != null ? " " + Exception : string.Empty)}";
        }
    }
}
