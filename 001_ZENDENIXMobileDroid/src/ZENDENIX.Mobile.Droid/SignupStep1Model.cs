/*
 * Checks the first sign-up step: a last name is always required, then either an e-mail address or
 * an NRDS ID, depending on which one the screen shows.
 */
using System.Collections.Generic;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// Sign-up step 1: who the REALTOR® is (last name and e-mail address or NRDS ID)
    /// </summary>
    public class SignupStep1Model : IValidatable
    {
        /// <summary>
        /// Accepts a local part of letters, digits and common symbols with single dots, then
        /// dot-separated labels that neither start nor end with a hyphen.
        /// </summary>
        const string EmailPattern = @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z";

        public string LastName { get; set; }

        public string EmailAddress { get; set; }

        public string NrdsId { get; set; }

        /// <summary>
        /// True when the user identifies by e-mail address, false when by NRDS ID
        /// </summary>
        public bool DisplayingEmailAddress { get; set; } = true;

        /// <summary>
        /// Returns an empty list when valid. Each field gets at most one message, and whichever
        /// identifier is hidden isn't checked at all.
        /// </summary>
        public List<ValidationResult> Validate()
        {
            var results = new List<ValidationResult>();
            if (string.IsNullOrWhiteSpace(LastName))
            {
                results.Add("Enter your last name", nameof(LastName));
            }

            // A value typed into the hidden field is ignored, so switching modes never blocks the
            // step.
            if (DisplayingEmailAddress)
            {
                if (string.IsNullOrWhiteSpace(EmailAddress))
                {
                    results.Add("Enter your email", nameof(EmailAddress));
                }
                else if (!InputValidationUtilities.MatchesRegex(EmailAddress, EmailPattern))
                {
                    results.Add("Invalid email address", nameof(EmailAddress));
                }
            }
            else
            {
                if (string.IsNullOrWhiteSpace(NrdsId))
                {
                    results.Add("Enter your NRDS ID", nameof(NrdsId));
                }
                else if (!int.TryParse(NrdsId.Trim(), out var nrdsId) || nrdsId <= 0)
                {
                    results.Add("Invalid NRDS ID, it must be a number", nameof(NrdsId));
                }
            }

            return results;
        }
    }
}
