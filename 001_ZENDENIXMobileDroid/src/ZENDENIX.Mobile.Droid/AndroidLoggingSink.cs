using System;
using Android.Util;
using ZENDENIX.Mobile.Shared;
using static ZENDENIX.Mobile.Shared.CommonEnums;

namespace ZENDENIX.Mobile.Droid 
{
	/// <summary>
	/// System logging service.
	/// </summary>
    public class AndroidLoggingSink : LoggingSinkBase 
	{
		/// <summary>
		/// The name that distinguishes this application from others in device logs
		/// </summary>
        public static string Category = "com.zendenix.mobile";

        protected override bool LogInternal(LogMessage message) 
        {
            // Taken once, so the message line and the exception line share the same timestamp.
            var occurred = DateTime.UtcNow.ToString();

            if (!String.IsNullOrEmpty(message.Message)) 
            {
                // The message and the exception are written as separate entries, each split into
                // chunks if needed.
                ChunkOutput(message.LogLevel, "{0}: {1}".WithFormat(occurred, message.Message));
            }

            if (message.Exception != null) 
            {
                ChunkOutput(message.LogLevel, "{0}: {1}".WithFormat(occurred, message.Exception));
            }

            return true;
        }

        void ChunkOutput(LogLevel logLevel, string output)
        {
			//Android caps at 4,000 characters per output to Logcat. But if we apply UTF-8 multipler of 2 or 3 depending 
			//on the string characters the limit could even be slightly less.
            const int ChunkSize = 4000;
            // Each chunk is sent as its own Logcat entry, so a long stack trace spans several
            // entries.
            var chunks = output.SplitByLength(ChunkSize);

            foreach (var chunk in chunks) 
            {
                SendToLogcat(logLevel, chunk);
            }
        }

        private void SendToLogcat(LogLevel logLevel, string output) 
        {
            // Debug goes out as Verbose. Any level other than these three is not written.
            switch (logLevel) 
            {
	            case LogLevel.Debug:
	                Log.Verbose(Category, output); 
					break;
	            case LogLevel.Info:
	                Log.Info(Category, output); 
					break;
	            case LogLevel.Error:
	                Log.Error(Category, output); 
					break;
            }
        }
    }
}
