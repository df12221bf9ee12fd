using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace ZENDENIX.Mobile.Shared
{
    public static class StringExtensions
    {
        private static readonly Regex HtmlTag = new Regex("<[^>]*>", RegexOptions.Compiled);

        /// <summary>
        /// True when the text is empty or is a number equal to zero ("0", "0.00", "$0").
        /// </summary>
        public static bool IsEmptyOrZero(this string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return true;
            }

            var number = value.Trim().Replace("$", "").Replace(",", "").Replace("%", "");
            return decimal.TryParse(number, NumberStyles.Number, CultureInfo.InvariantCulture, out var result) && result == 0;
        }

        /// <summary>
        /// The text without its HTML tags, entities decoded.
        /// </summary>
        public static string StripHTML(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            return WebUtility.HtmlDecode(HtmlTag.Replace(value, string.Empty));
        }

        /// <summary>
        /// The text, or an empty text for none.
        /// </summary>
        public static string EnsureNotNull(this string value)
        {
            return value ?? string.Empty;
        }

        /// <summary>
        /// The text with its first letter in upper case.
        /// </summary>
        public static string Capitalize(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            return char.ToUpper(value[0], CultureInfo.CurrentCulture) + value.Substring(1);
        }

        /// <summary>
        /// True when the text is a number.
        /// </summary>
        public static bool IsNumeric(this string value)
        {
            return !string.IsNullOrWhiteSpace(value) && decimal.TryParse(value.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out _);
        }

        /// <summary>
        /// The text cut to at most maxLength characters, "..." added where it was cut.
        /// </summary>
        public static string Ellipsize(this string value, int maxLength)
        {
            if (string.IsNullOrEmpty(value) || value.Length <= maxLength)
            {
                return value;
            }

            return value.Substring(0, maxLength) + "...";
        }

        /// <summary>
        /// The part at the index of the text split by the separator (trimmed); empty where there is no such part.
        /// </summary>
        public static string GetIndexedValueOf(this string value, int index, string separator)
        {
            if (value == null)
            {
                return null;
            }

            var parts = value.Split(new[] { separator }, System.StringSplitOptions.None);
            return index >= 0 && index < parts.Length ? parts[index].Trim() : string.Empty;
        }

        /// <summary>
        /// The start of every occurrence of the search text in the text.
        /// </summary>
        public static IEnumerable<int> AllIndexesOf(this string value, string search)
        {
            if (string.IsNullOrEmpty(value) || string.IsNullOrEmpty(search))
            {
                yield break;
            }

            var index = value.IndexOf(search, System.StringComparison.Ordinal);
            while (index >= 0)
            {
                yield return index;
                index = value.IndexOf(search, index + search.Length, System.StringComparison.Ordinal);
            }
        }

        /// <summary>
        /// A US phone number as (555) 555-5555 (555-5555 for seven digits); other text as it is.
        /// </summary>
        public static string AsFormattedPhoneNumber(this string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return value;
            }

            var digits = new string(value.Where(char.IsDigit).ToArray());
            if (digits.Length == 11 && digits[0] == '1')
            {
                digits = digits.Substring(1);
            }

            if (digits.Length == 10)
            {
                return $"({digits.Substring(0, 3)}) {digits.Substring(3, 3)}-{digits.Substring(6)}";
            }

            if (digits.Length == 7)
            {
                return $"{digits.Substring(0, 3)}-{digits.Substring(3)}";
            }

            return value;
        }
    }
}
