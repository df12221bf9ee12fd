using System.Globalization;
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
    }
}
