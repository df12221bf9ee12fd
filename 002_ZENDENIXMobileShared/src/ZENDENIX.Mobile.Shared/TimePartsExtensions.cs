/*
 * Turns typed text into a TimeParts with one regular expression, then checks the hour against a
 * 12-hour clock when an am/pm letter was given and a 24-hour clock when not.
 */
using System.Globalization;
using System.Text.RegularExpressions;

namespace ZENDENIX.Mobile.Shared
{
    public static class TimePartsExtensions
    {
        /// <summary>
        /// The first branch needs an a or p (groups 1 to 3), the second is a bare hour with
        /// optional minutes (groups 4 and 5); minutes must be two digits, so "1:5" does not match.
        /// </summary>
        private static readonly Regex TimeExpression = new Regex(@"^(\d{1,2})(?::(\d{2}))?\s*([ap])\.?m?\.?$|^(\d{1,2})(?::(\d{2}))?$", RegexOptions.IgnoreCase);

        /// <summary>
        /// Reads a time of day such as "1", "1pm", "1:30PM", "1:30 p.m." or "13:30".
        /// The result is not valid when the text is not a time.
        /// </summary>
        public static TimeParts ParseTimeParts(this string text)
        {
            var timeParts = new TimeParts { TimeOfDay = string.Empty };
            if (string.IsNullOrWhiteSpace(text))
            {
                return timeParts;
            }

            var match = TimeExpression.Match(text.Trim());
            if (!match.Success)
            {
                return timeParts;
            }

            var hasTimeOfDay = match.Groups[1].Success;
            var hour = hasTimeOfDay ? match.Groups[1].Value : match.Groups[4].Value;
            var minute = hasTimeOfDay ? match.Groups[2].Value : match.Groups[5].Value;

            timeParts.Hour = int.Parse(hour, CultureInfo.InvariantCulture);
            timeParts.Minute = string.IsNullOrEmpty(minute) ? 0 : int.Parse(minute, CultureInfo.InvariantCulture);
            // Only the letter is captured, so "1:30 p.m." and "1:30PM" both end as "pm".
            timeParts.TimeOfDay = hasTimeOfDay ? match.Groups[3].Value.ToLowerInvariant() + "m" : string.Empty;
            // "13pm" matches the pattern but is not valid, since marked hours run 1 to 12, while a
            // bare "0" or "23" is valid.
            timeParts.IsValid = timeParts.Minute < 60
                && (hasTimeOfDay ? timeParts.Hour >= 1 && timeParts.Hour <= 12 : timeParts.Hour <= 23);

            return timeParts;
        }
    }
}
