/*
 * Turns an enum value into display text, using its DescriptionAttribute when it has one and
 * otherwise splitting its member name into words.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Text.RegularExpressions;

namespace ZENDENIX.Mobile.Shared
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The member's [Description], else its name in words ("NrdsIdNotFound" gives "Nrds id not found")
        /// </summary>
        public static string ToDescription(this Enum value)
        {
            var name = value.ToString();
            var description = value.GetType().GetField(name)?.GetCustomAttribute<DescriptionAttribute>()?.Description;
            if (description != null)
            {
                return description;
            }

            // Puts a space after a lower-case letter or digit that comes before a capital, and
            // before the last capital of a run that comes before a lower-case letter: "HTMLError"
            // gives "html error".
            var words = Regex.Replace(name, "(?<=[a-z0-9])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])", " ").ToLowerInvariant();
            return words.Length == 0 ? words : char.ToUpperInvariant(words[0]) + words.Substring(1);
        }
    }
}
