using System;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// The server refused the user's credentials: the user has to sign in again.
    /// </summary>
    public class AuthenticationFailedException : Exception
    {
        /// <summary>
        /// Takes only a message; no inner exception is kept.
        /// </summary>
        public AuthenticationFailedException(string message)
            : base(message)
        {
        }
    }
}
