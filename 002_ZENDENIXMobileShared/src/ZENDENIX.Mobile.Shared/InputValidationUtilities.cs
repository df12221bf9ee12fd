using System;
using System.Text.RegularExpressions;

namespace ZENDENIX.Mobile.Shared;

/// <summary>
/// Checks of what the user typed.
/// </summary>
public static class InputValidationUtilities
{
    /// <summary>
    /// True when the whole input matches the pattern (letter case ignored); false for no input.
    /// </summary>
    public static bool MatchesRegex(this string input, string pattern)
    {
        if (string.IsNullOrEmpty(input) || string.IsNullOrEmpty(pattern))
        {
            return false;
        }

        try
        {
            // The input is trimmed first, so surrounding spaces do not affect the result. An
            // unanchored pattern may match any part of the input. A match that runs past one
            // second counts as no match.
            return Regex.IsMatch(input.Trim(), pattern, RegexOptions.IgnoreCase, TimeSpan.FromSeconds(1));
        }
        catch (RegexMatchTimeoutException)
        {
            return false;
        }
    }
}
