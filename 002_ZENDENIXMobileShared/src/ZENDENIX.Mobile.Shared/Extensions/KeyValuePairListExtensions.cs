/*
 * Each helper adds a label/value pair only when the value is worth showing, so a caller can call
 * them for every field without checking first. Numbers are formatted with the en-US culture
 * regardless of the device.
 */
using System.Collections.Generic;
using System.Globalization;

namespace ZENDENIX.Mobile.Shared
{
    /// <summary>
    /// Building lists of label/value rows that leave out the rows without a value.
    /// </summary>
    public static class KeyValuePairListExtensions
    {
        private static readonly CultureInfo UnitedStates = CultureInfo.GetCultureInfo("en-US");

        public static void AddIfNotEmpty(this List<KeyValuePair<string, string>> items, string key, string value)
        {
            // Whitespace-only text counts as empty, so a value of "  " is skipped.
            if (!string.IsNullOrWhiteSpace(value))
            {
                items.Add(new KeyValuePair<string, string>(key, value));
            }
        }

        /// <summary>
        /// Applies the same text rule to the pair's key and value.
        /// </summary>
        public static void AddIfNotEmpty(this List<KeyValuePair<string, string>> items, KeyValuePair<string, string> item)
        {
            items.AddIfNotEmpty(item.Key, item.Value);
        }

        /// <summary>
        /// Adds the value in the given format (US culture) unless it is zero.
        /// </summary>
        public static void AddIfNotZero(this List<KeyValuePair<string, string>> items, string key, decimal value, string format)
        {
            // AddIfNotZero with "Price", 1250000m and "C0" adds ("Price", "$1,250,000"), and 0m
            // adds nothing. A non-zero value that rounds to zero in the format, such as 0.004 with
            // "N2", is still added as "0.00".
            if (value != 0)
            {
                items.Add(new KeyValuePair<string, string>(key, value.ToString(format, UnitedStates)));
            }
        }

        public static void AddIfNotZero(this List<KeyValuePair<string, string>> items, string key, double value, string format)
        {
            if (value != 0)
            {
                items.Add(new KeyValuePair<string, string>(key, value.ToString(format, UnitedStates)));
            }
        }

        public static void AddIfNotZero(this List<KeyValuePair<string, string>> items, string key, int value, string format)
        {
            if (value != 0)
            {
                items.Add(new KeyValuePair<string, string>(key, value.ToString(format, UnitedStates)));
            }
        }
    }
}
