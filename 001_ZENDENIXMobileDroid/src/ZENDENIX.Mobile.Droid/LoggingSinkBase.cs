/*
 * Gives concrete log sinks their configuration properties and one entry point, the explicitly
 * implemented Log, which gates messages before the subclass writes them.
 */
using ZENDENIX.Mobile.Shared;
using static ZENDENIX.Mobile.Shared.CommonEnums;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// A log sink that passes each message its filter lets through to LogInternal.
    /// </summary>
    public abstract class LoggingSinkBase : ILoggingSink
    {
        protected LoggingSinkBase()
        {
            // GetType returns the runtime subclass, so each sink is named after its concrete class
            // unless Name is set.
            Name = GetType().Name;
        }

        public LogLevel LogLevel { get; set; }

        public ILogMessageFilter MessageFilter { get; set; }

        public string Name { get; set; }

        bool ILoggingSink.Log(LogMessage message)
        {
            // LogLevel is not consulted here; a null message or one the filter rejects returns
            // false.
            if (message == null || (MessageFilter != null && MessageFilter.IsFiltered(message)))
            {
                return false;
            }

            return LogInternal(message);
        }

        protected abstract bool LogInternal(LogMessage message);
    }
}
