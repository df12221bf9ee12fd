using System;
using System.Globalization;

namespace ZENDENIX.Mobile.Shared
{
    public static class DateTimeExtensions
    {
        private static readonly CultureInfo UnitedStates = CultureInfo.GetCultureInfo("en-US");

        /// <summary>
        /// The date in the given format (US culture: "d" gives 3/14/2021); null when there is no date.
        /// </summary>
        public static string ToStringFormat(this DateTime? value, string format)
        {
            return value.HasValue ? value.Value.ToStringFormat(format) : null;
        }

        public static string ToStringFormat(this DateTime value, string format)
        {
            return value.ToString(format, UnitedStates);
        }

        /// <summary>
        /// The UTC time that many milliseconds after 1 January 1970 (Java and Android time stamps).
        /// </summary>
        public static DateTime FromEpochTime(this long milliseconds)
        {
            return DateTimeOffset.FromUnixTimeMilliseconds(milliseconds).UtcDateTime;
        }
    }
}
