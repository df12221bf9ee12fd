/*
 * Contract for writing log entries from a prepared message, a level with format arguments, or an
 * exception.
 */
using System;
using static ZENDENIX.Mobile.Shared.CommonEnums;

namespace ZENDENIX.Mobile.Shared
{
    public interface ILoggingService
    {
        void Log(LogMessage message);
        void Log(LogLevel logLevel, string format, params object[] args);
        void Log(Exception exception);
        void Log(Exception exception, string format, params object[] args);
    }
}
