using System;
using System.Collections.Generic;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// The credentials typed on a sign-in screen
    /// </summary>
    public class SigninModel
    {
        public string Username { get; set; }

        public string Password { get; set; }

        public PropertyMode PropertyMode { get; set; }

        public bool FingerprintUsed { get; set; }

        public List<ValidationResult> Validate()
        {
            var results = new List<ValidationResult>();
            if (string.IsNullOrWhiteSpace(Username))
            {
                results.Add("Your email address is required.", nameof(Username));
            }

            if (string.IsNullOrEmpty(Password))
            {
                results.Add("Your password is required.", nameof(Password));
            }

            return results;
        }
    }

    /// <summary>
    /// A sign-in request and how its screen answers a refusal
    /// </summary>
    public class SigninArgs
    {
        public SigninModel Model { get; set; }

        /// <summary>
        /// Called with the response and the number of refusals in a row
        /// </summary>
        public Action<SigninDataResponse, int> InvalidCredentials { get; set; }

        public Action<bool> UpdateShowPasswordVisibility { get; set; }
    }
}
