/*
 * Routes log messages to a set of sinks, each with its own minimum level and optional filter.
 * Sinks come from the constructor or from AddSink, which swaps in a new list under a lock instead
 * of changing the old one, so Log can walk a snapshot without holding the lock. The other Log
 * overloads only build a LogMessage and pass it to Log(LogMessage), which does every level and
 * filter check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static ZENDENIX.Mobile.Shared.CommonEnums;

namespace ZENDENIX.Mobile.Shared
{
    /// <summary>
    /// Hands each log message to the registered sinks whose level it reaches and whose filter lets it through.
    /// </summary>
    public class LoggingService : ILoggingService
    {
        private readonly object sync = new object();
        /// <summary>
        /// Never changed once assigned. Every change replaces the whole list, which is what lets
        /// Log iterate it outside the lock.
        /// </summary>
        private List<ILoggingSink> sinks = new List<ILoggingSink>();

        public LoggingService()
        {
        }

        public LoggingService(IEnumerable<ILoggingSink> sinks)
        {
            if (sinks != null)
            {
                // Null entries are dropped here, so Log never has to test a sink for null.
                this.sinks = sinks.Where(s => s != null).ToList();
            }
        }

        private IReadOnlyList<ILoggingSink> Sinks
        {
            get
            {
                lock (sync)
                {
                    return sinks;
                }
            }
        }

        public void AddSink(ILoggingSink sink)
        {
            if (sink == null)
            {
                throw new ArgumentNullException(nameof(sink));
            }

            lock (sync)
            {
                // Copying and then adding leaves unchanged any list that a running Log already
                // holds. Adding the same sink twice gives it each message twice.
                sinks = new List<ILoggingSink>(sinks) { sink };
            }
        }

        public void Log(LogMessage message)
        {
            if (message == null || message.LogLevel == LogLevel.None)
            {
                return;
            }

            foreach (var sink in Sinks)
            {
                try
                {
                    // A sink at None gets nothing. Otherwise levels are compared by their enum
                    // values, and a message whose value is below the sink's is skipped.
                    if (sink.LogLevel == LogLevel.None || message.LogLevel < sink.LogLevel)
                    {
                        continue;
                    }

                    if (sink.MessageFilter != null && sink.MessageFilter.IsFiltered(message))
                    {
                        continue;
                    }

                    sink.Log(message);
                }
                catch (Exception)
                {
                    // A failing sink must not break the app nor keep the message from the other sinks.
                }
            }
        }

        public void Log(LogLevel logLevel, string format, params object[] args)
        {
            Log(new LogMessage { LogLevel = logLevel, Message = Format(format, args) });
        }

        public void Log(Exception exception)
        {
            Log(new LogMessage { LogLevel = LogLevel.Error, Exception = exception });
        }

        public void Log(Exception exception, string format, params object[] args)
        {
            Log(new LogMessage { LogLevel = LogLevel.Error, Message = Format(format, args), Exception = exception });
        }

        private static string Format(string format, object[] args)
        {
            // Without args the text is returned untouched, so braces in a plain message are never
            // parsed as placeholders.
            if (format == null || args == null || args.Length == 0)
            {
                return format;
            }

            try
            {
                return string.Format(format, args);
            }
            catch (FormatException)
            {
                // For example, "{0} {1}" with the single arg "a" throws, because index 1 has no
                // arg, and yields "{0} {1} a".
                return format + " " + string.Join(", ", args);
            }
        }
    }
}
