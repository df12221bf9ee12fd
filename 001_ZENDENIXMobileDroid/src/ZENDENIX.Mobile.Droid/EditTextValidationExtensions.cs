using System.Collections.Generic;
using Android.Widget;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
    public static class EditTextValidationExtensions
    {
        /// <summary>
        /// Shows the message of the member's failed validation, if any, on the field and focuses it
        /// </summary>
        public static void SetErrorIfFailedValidation(this EditText editText, string memberName, List<ValidationResult> results)
        {
            // A null field, or no result for the member, leaves the field unchanged.
            if (editText != null && results.TryGetValidationResult(memberName, out var result))
            {
                editText.SetError(result.ErrorMessage, null);
                editText.ShowKeyboard();
            }
        }

        /// <summary>
        /// True when nothing is typed in the field
        /// </summary>
        public static bool IsEmpty(this EditText editText)
        {
            // A null field counts as empty.
            return string.IsNullOrEmpty(editText?.Text);
        }

        /// <summary>
        /// Removes the error shown on the field
        /// </summary>
        public static void ClearError(this EditText editText)
        {
            // Does nothing on a null field.
            editText?.SetError(null, null);
        }
    }
}
