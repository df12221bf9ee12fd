/*
 * Checks and applies the profile step of sign-up. Validate requires names and an e-mail address
 * and checks phone, fax and website only when they are filled in. ToProfile then writes the values
 * into the profile of AuthContext.
 */
using System;
using System.Collections.Generic;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// Sign-up step 4: the new user's profile (name, contact, photo and logo)
    /// </summary>
    public class SignupStep4Model : IValidatable
    {
        const string EmailPattern = @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z";
        /// <summary>
        /// Ten digits in groups of 3, 3 and 4, with optional parentheses, a dash, dot or space
        /// between groups, and an optional extension, so "(555) 123-4567 x89" and "5551234567" both
        /// match.
        /// </summary>
        const string PhonePattern = "^\\(?([0-9]{3})\\)?[-. ]?([0-9]{3})[-. ]?([0-9]{4})?[ ]?x?(\\d*)$";

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string MobilePhone { get; set; }

        public string OfficePhone { get; set; }

        public string Fax { get; set; }

        public string EmailAddress { get; set; }

        public string Website { get; set; }

        public List<byte> PhotoBytes { get; set; }

        public List<byte> LogoBytes { get; set; }

        /// <summary>
        /// Returns an empty list when everything is valid; the messages are keyed by property name
        /// for the screen.
        /// </summary>
        public List<ValidationResult> Validate()
        {
            var results = new List<ValidationResult>();
            if (string.IsNullOrWhiteSpace(FirstName))
            {
                results.Add("Enter your first name", nameof(FirstName));
            }

            if (string.IsNullOrWhiteSpace(LastName))
            {
                results.Add("Enter your last name", nameof(LastName));
            }

            // Phones are matched as entered, without trimming, so a leading space makes the
            // pattern fail.
            if (!string.IsNullOrWhiteSpace(MobilePhone) && !InputValidationUtilities.MatchesRegex(MobilePhone, PhonePattern))
            {
                results.Add("Invalid mobile phone number, please reenter in the format: (XXX) XXX-XXXX", nameof(MobilePhone));
            }

            if (!string.IsNullOrWhiteSpace(OfficePhone) && !InputValidationUtilities.MatchesRegex(OfficePhone, PhonePattern))
            {
                results.Add("Invalid office phone number, please reenter in the format: (XXX) XXX-XXXX", nameof(OfficePhone));
            }

            if (!string.IsNullOrWhiteSpace(Fax) && !InputValidationUtilities.MatchesRegex(Fax, PhonePattern))
            {
                results.Add("Invalid fax number, please reenter in the format: (XXX) XXX-XXXX", nameof(Fax));
            }

            if (string.IsNullOrWhiteSpace(EmailAddress))
            {
                results.Add("Enter your email", nameof(EmailAddress));
            }
            else if (!InputValidationUtilities.MatchesRegex(EmailAddress, EmailPattern))
            {
                results.Add("Invalid email address, please reenter", nameof(EmailAddress));
            }

            // The website is trimmed first, so surrounding spaces never fail it.
            if (!string.IsNullOrWhiteSpace(Website) && !IsWebsite(Website.Trim()))
            {
                results.Add("Invalid website address, please reenter", nameof(Website));
            }

            return results;
        }

        /// <summary>
        /// The signed-in user's profile with this step's values
        /// </summary>
        public ProfileModel ToProfile()
        {
            // Names, e-mail address and website are trimmed, while phone numbers are stored
            // exactly as typed.
            var profile = AuthContext.Profile;
            profile.FirstName = FirstName?.Trim();
            profile.LastName = LastName?.Trim();
            profile.MobilePhoneNumber = MobilePhone;
            profile.OfficePhoneNumber = OfficePhone;
            profile.PrimaryFaxNumber = Fax;
            profile.PrimaryEmailAddress = EmailAddress?.Trim();
            profile.PrimaryWebsiteUrl = Website?.Trim();
            // The photo and logo are set only when picked, so null keeps the profile's current
            // images.
            if (PhotoBytes != null)
            {
                profile.PhotoBytes = PhotoBytes;
            }

            if (LogoBytes != null)
            {
                profile.LogoBytes = LogoBytes;
            }

            return profile;
        }

        static bool IsWebsite(string website)
        {
            var url = website.Contains("://") ? website : "http://" + website;
            return Uri.TryCreate(url, UriKind.Absolute, out var uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                && uri.Host.Contains(".");
        }
    }
}
