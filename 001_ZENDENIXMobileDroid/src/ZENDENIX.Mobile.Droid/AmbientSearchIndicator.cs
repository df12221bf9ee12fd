using static ZENDENIX.Mobile.Shared.AmbientEnums;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// A count of properties near the user, and the search that lists them
    /// </summary>
    public class AmbientSearchIndicator
    {
        public AmbientSearchIndicatorType SearchId { get; set; }

        public string Description { get; set; }

        public int Count { get; set; }

        /// <summary>
        /// Whole number with group separators in the current culture: 12345 shows as "12,345" in
        /// English.
        /// </summary>
        public string FormattedValue => Count.ToString("N0");
    }
}
