/*
 * Turns numbers into US-formatted display text (currency, square feet, ordinals) and converts
 * angles between degrees and radians. Every formatter uses the en-US culture, so the output does
 * not depend on the device's culture. The nullable overloads return null when there is no value
 * instead of formatting zero.
 */
using System;
using System.Globalization;

namespace ZENDENIX.Mobile.Shared
{
    /// <summary>
    /// Formatting and conversion of numbers.
    /// </summary>
    public static class NumberExtensions
    {
        /// <summary>
        /// Loaded once and shared by every formatter in the class.
        /// </summary>
        private static readonly CultureInfo UnitedStates = CultureInfo.GetCultureInfo("en-US");

        #region Currency

        /// <summary>
        /// The amount in US dollars ("C0" by default: $1,250,000); null when there is no amount.
        /// </summary>
        public static string ToUSCurrency(this decimal? value, string format = "C0")
        {
            // A null amount gives null, not "$0"; 1250000 gives "$1,250,000".
            return value.HasValue ? value.Value.ToString(format, UnitedStates) : null;
        }

        public static string ToUSCurrency(this decimal value, string format = "C0")
        {
            return value.ToString(format, UnitedStates);
        }

        public static string ToUSCurrency(this double? value, string format = "C0")
        {
            return value.HasValue ? value.Value.ToString(format, UnitedStates) : null;
        }

        public static string ToUSCurrency(this double value, string format = "C0")
        {
            return value.ToString(format, UnitedStates);
        }

        public static string ToUSCurrency(this long? value, string format = "C0")
        {
            return value.HasValue ? value.Value.ToString(format, UnitedStates) : null;
        }

        public static string ToUSCurrency(this long value, string format = "C0")
        {
            return value.ToString(format, UnitedStates);
        }

        public static string ToUSCurrency(this int? value, string format = "C0")
        {
            return value.HasValue ? value.Value.ToString(format, UnitedStates) : null;
        }

        public static string ToUSCurrency(this int value, string format = "C0")
        {
            return value.ToString(format, UnitedStates);
        }

        #endregion

        #region Square feet

        /// <summary>
        /// A number of square feet with thousands separators (2,232).
        /// </summary>
        public static string AsFormattedSqFt(this long value)
        {
            // "N0" rounds to a whole number with group separators, so 2232.4 gives "2,232".
            return value.ToString("N0", UnitedStates);
        }

        public static string AsFormattedSqFt(this int value)
        {
            return value.ToString("N0", UnitedStates);
        }

        public static string AsFormattedSqFt(this decimal value)
        {
            return value.ToString("N0", UnitedStates);
        }

        public static string AsFormattedSqFt(this double value)
        {
            return value.ToString("N0", UnitedStates);
        }

        #endregion

        #region Angles

        public static decimal DegreesToRadians(this decimal degrees)
        {
            // Converting Math.PI to decimal keeps only about 15 significant digits of π, so the
            // decimal result is no more precise than the double overload.
            return degrees * (decimal)Math.PI / 180m;
        }

        public static decimal DegreesToRadians(this int degrees)
        {
            return DegreesToRadians((decimal)degrees);
        }

        public static double DegreesToRadians(this double degrees)
        {
            return degrees * Math.PI / 180d;
        }

        public static decimal RadiansToDegrees(this decimal radians)
        {
            // Uses the same converted π as DegreesToRadians, so a degree-to-radian-to-degree round
            // trip can differ in the last decimal places.
            return radians * 180m / (decimal)Math.PI;
        }

        #endregion

        #region Ordinals

        /// <summary>
        /// The number as an English ordinal: 1st, 2nd, 3rd, 4th, 11th, 12th, 13th, 21st…
        /// </summary>
        public static string AsOrdinal(this int value)
        {
            // The suffix is taken from the absolute value, so negative numbers get the same suffix
            // as positive ones. int.MinValue has no positive counterpart, so Math.Abs throws for
            // it.
            var lastTwoDigits = Math.Abs(value) % 100;
            // For 112, the last two digits are 12, giving "th". For 122, they are 22, which is
            // outside 11 to 13, so the last digit 2 gives "nd". For -3, the result is "-3rd".
            var suffix = lastTwoDigits >= 11 && lastTwoDigits <= 13
                ? "th"
                : (Math.Abs(value) % 10) switch
                {
                    1 => "st",
                    2 => "nd",
                    3 => "rd",
                    _ => "th"
                };

            // The invariant culture adds no group separators, so 1000 gives "1000th".
            return value.ToString(CultureInfo.InvariantCulture) + suffix;
        }

        #endregion

        #region Sign

        /// <summary>
        /// True when the number is below zero.
        /// </summary>
        public static bool IsNegative(this decimal value)
        {
            return value < 0;
        }

        #endregion
    }
}
