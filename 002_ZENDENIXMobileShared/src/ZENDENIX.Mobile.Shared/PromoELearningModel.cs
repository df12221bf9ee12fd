/*
 * Holds a person's name, email, company and two yes/no choices, and checks them with Validate.
 * Validate returns one message per failing field, each paired with that field's name. First name,
 * last name and email must be non-empty. A non-empty email must also match the address pattern, so
 * an empty email reports only the missing-email message, never both.
 */
using System.Collections.Generic;

namespace ZENDENIX.Mobile.Shared
{
    public class PromoELearningModel : IValidatable
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EmailAddress { get; set; }
        public string Company { get; set; }
        public bool IsCurrentlyUsingZENDENIX { get; set; }
        public bool SendZENDENIXNewsLetter { get; set; }

        public List<ValidationResult> Validate()
        {
            var errors = new List<ValidationResult>();
            if (string.IsNullOrEmpty(FirstName))
            {
                errors.Add("Enter your first name", nameof(FirstName));
            }
            if (string.IsNullOrEmpty(LastName))
            {
                errors.Add("Enter your last name", nameof(LastName));
            }
            if (string.IsNullOrEmpty(EmailAddress))
            {
                errors.Add("Enter your email", nameof(EmailAddress));
            }
            else if (!InputValidationUtilities.MatchesRegex(EmailAddress, @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z"))
            {
                errors.Add("Invalid email address", nameof(EmailAddress));
            }
            return errors;
        }
    }
}
