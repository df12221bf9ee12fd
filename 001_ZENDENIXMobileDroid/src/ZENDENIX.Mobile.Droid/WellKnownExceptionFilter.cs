using System;
using System.Net;
using Newtonsoft.Json;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
	/// <summary>
	/// Filter well-known exceptions.
	/// </summary>
	public class WellKnownExceptionFilter : ILogMessageFilter
	{
		/// <summary>
		/// Determines if the given log message should be filtered.
		/// </summary>
		/// <returns>True if the message should be filtered, else false.</returns>
		/// <param name="message">The message to process.</param>
	    public bool IsFiltered(LogMessage message) 
		{
            // A message with no exception is never filtered.
            var filtered = false;

            if (message.Exception != null) 
			{
                filtered = IsFiltered(message.Exception);

                if (filtered)
				{ 
                    return filtered;
                }

                // Reached only when the outer exception did not match; after Flatten, only the
                // first inner exception is checked and any others are ignored.
                var aggregateException = message.Exception as AggregateException;
                if (aggregateException != null) 
				{
                    var exception = aggregateException.Flatten().InnerException;
                    return IsFiltered(exception);
                }
            }
            
            return filtered;
        }

        bool IsFiltered(Exception exc) 
		{
            // Checks use 'is', so subclasses also match. "401" is matched anywhere in the message
            // text.
            if (exc is AuthenticationFailedException ||
               // 401 bypasses unauthorized handling for 3rd-party requests attempting to invoke authenticated ZENDENIX API methods.
               (exc is ForensicsException && exc.Message.Contains("401")) ||
                // Ignore the known exceptions related to transient network issues or offline situations.
                // These will be handled in the UI.
                exc is OperationCanceledException ||
                exc is WebException ||
                exc is Java.Net.SocketException || 
                exc is Java.Net.UnknownHostException ||
                exc is Java.Net.ConnectException) 
			{
                return true;
            }

            return false;
        }
    }
}
