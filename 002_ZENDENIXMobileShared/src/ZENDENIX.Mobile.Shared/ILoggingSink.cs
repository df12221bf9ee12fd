/*
 * A named log destination with its own LogLevel and optional message filter; Log returns a bool.
 */
using static ZENDENIX.Mobile.Shared.CommonEnums;

namespace ZENDENIX.Mobile.Shared
{
    public interface ILoggingSink
    {
        bool Log(LogMessage message);

        LogLevel LogLevel { get; set; }
        ILogMessageFilter MessageFilter { get; set; }
        string Name { get; set; }
    }
}
