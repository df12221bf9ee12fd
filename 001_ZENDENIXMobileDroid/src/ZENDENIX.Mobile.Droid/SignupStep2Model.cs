/*
 * Checks the account step: a valid e-mail address, a password entered twice alike, and a first and
 * last name.
 */
using System.Collections.Generic;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// Sign-up step 2: the account (e-mail address, password and name), opened from the e-mailed sign-up link
    /// </summary>
    public class SignupStep2Model : IValidatable
    {
        /// <summary>
        /// Same e-mail pattern as the other steps; each step keeps its own copy.
        /// </summary>
        const string EmailPattern = @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z";

        /// <summary>
        /// The sign-up token of the e-mailed link
        /// </summary>
        public string Token { get; set; }

        public string EmailAddress { get; set; }

        public string Password { get; set; }

        public string PasswordConfirm { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        /// <summary>
        /// Collects every problem rather than stopping at the first one, so the screen can mark all
        /// bad fields together.
        /// </summary>
        public List<ValidationResult> Validate()
        {
            var results = new List<ValidationResult>();
            if (string.IsNullOrWhiteSpace(EmailAddress))
            {
                results.Add("Enter your email", nameof(EmailAddress));
            }
            else if (!InputValidationUtilities.MatchesRegex(EmailAddress, EmailPattern))
            {
                results.Add("Invalid email address", nameof(EmailAddress));
            }

            // Only an empty password is refused here; a password of spaces passes this check.
            if (string.IsNullOrEmpty(Password))
            {
                results.Add("Enter a password", nameof(Password));
            }

            if (string.IsNullOrEmpty(PasswordConfirm))
            {
                results.Add("Confirm your password", nameof(PasswordConfirm));
            }
            else if (PasswordConfirm != Password)
            {
                results.Add("The passwords do not match", nameof(PasswordConfirm));
            }

            // Names must hold more than spaces, unlike the password.
            if (string.IsNullOrWhiteSpace(FirstName))
            {
                results.Add("Enter your first name", nameof(FirstName));
            }

            if (string.IsNullOrWhiteSpace(LastName))
            {
                results.Add("Enter your last name", nameof(LastName));
            }

            return results;
        }
    }
}
