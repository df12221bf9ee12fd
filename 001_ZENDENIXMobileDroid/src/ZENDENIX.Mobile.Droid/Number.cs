using System;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// Time spans from whole numbers: 5.Seconds(), 500.Milliseconds().
    /// </summary>
    public static class Number
    {
        /// <summary>
        /// Negative values give negative spans; nothing here checks the range.
        /// </summary>
        public static TimeSpan Seconds(this int value)
        {
            return TimeSpan.FromSeconds(value);
        }

        public static TimeSpan Milliseconds(this int value)
        {
            return TimeSpan.FromMilliseconds(value);
        }
    }
}
