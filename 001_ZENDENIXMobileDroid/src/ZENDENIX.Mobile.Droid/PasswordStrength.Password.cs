/*
 * Checks a password against four rules each time Password is set: at least 8 characters, an
 * upper-case letter, a lower-case letter and a digit. Each result is stored in that rule's flag
 * and shown on that rule's icon and text.
 */
using System.Linq;
using Android.Widget;

namespace ZENDENIX.Mobile.Droid
{
    public partial class PasswordStrength
    {
        private string password = "";

        /// <summary>
        /// The password to check: setting it checks each rule and shows which are met
        /// </summary>
        public string Password
        {
            get => password;
            set
            {
                // A null value is kept as empty, so all four rules then show as not met.
                password = value ?? "";

                rule1IsValid = password.Length >= 8;
                rule2IsValid = password.Any(char.IsUpper);
                rule3IsValid = password.Any(char.IsLower);
                rule4IsValid = password.Any(char.IsDigit);

                ShowRule(icon1, text1, rule1IsValid);
                ShowRule(icon2, text2, rule2IsValid);
                ShowRule(icon3, text3, rule3IsValid);
                ShowRule(icon4, text4, rule4IsValid);
            }
        }

        private static void ShowRule(ImageView icon, TextView text, bool isValid)
        {
            icon?.SetImageResource(isValid ? Resource.Drawable.ic_check_circle : Resource.Drawable.response_error);
            text?.SetTextColor(ResourceHelper.GetColor(isValid ? Resource.Color.black : Resource.Color.fail));
        }
    }
}
