using System;

namespace ZENDENIX.Mobile.Shared
{
    /// <summary>
    /// An error that carries the state needed to diagnose it
    /// </summary>
    public class ForensicsException : Exception
    {
        public ForensicsException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Keeps the underlying error as the inner exception so its type and stack stay available.
        /// </summary>
        public ForensicsException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
