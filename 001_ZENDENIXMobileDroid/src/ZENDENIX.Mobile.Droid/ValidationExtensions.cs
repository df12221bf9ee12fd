/*
 * EditText checks that, on failure, set an error message on the field, call ShowKeyboard, and
 * return false; on success they return true and change nothing.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Widget;

namespace ZENDENIX.Mobile.Droid
{
    public static class ValidationExtensions
    {
        public static bool ValidateRequired(this EditText editText, string message)
        {
            // Fails only on zero-length text, so text made of spaces passes.
            if (editText.Text.Length == 0)
            {
                editText.SetError(message, null);
                editText.ShowKeyboard();
                return false;
            }
            return true;
        }

        public static bool ValidateListRequired(this EditText editText, List<string> tags, int minCount, int maxCount, string message)
        {
            // Counts outside the inclusive range fail, for example 0 tags with minCount 1 or 6
            // tags with maxCount 5; the EditText only hosts the error message.
            if (tags.Count < minCount || tags.Count > maxCount)
            {
                editText.SetError(message, null);
                editText.ShowKeyboard();
                return false;
            }
            return true;
        }
    }
}
