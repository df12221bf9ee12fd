using System;

namespace ZENDENIX.Mobile.Shared
{
    /// <summary>
    /// One row of the status and type lists of the search filters (a transaction type, a listing status,
    /// a distressed status or a property type), bound to the SearchCriteriaSettings it was made from.
    /// </summary>
    public class SearchCriteriaSettingsOption
    {
        /// <summary>
        /// Gets or sets what the row stands for: the ListingStatus or PropertyType value; for transaction types
        /// (1 For Sale, 2 For Lease, 3 Public Records) and distressed status choices, the row's position.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the text shown on the row.
        /// </summary>
        public string LabelText { get; set; }

        /// <summary>
        /// Gets or sets whether the row is a section header (no switch).
        /// </summary>
        public bool IsHeader { get; set; }

        /// <summary>
        /// Gets or sets whether the row is shown indented under the one before it.
        /// </summary>
        public bool IsIndented { get; set; }

        /// <summary>
        /// Gets or sets the function that reads whether the option is on in the settings.
        /// </summary>
        public Func<bool> GetSetting { get; set; }

        /// <summary>
        /// Gets or sets the action that turns the option on or off in the settings.
        /// </summary>
        public Action<bool> SetSetting { get; set; }

        /// <summary>
        /// Returns the label, so any list or picker that shows the row through ToString shows the
        /// same text as the row itself. The result is null when LabelText was never set.
        /// </summary>
        public override string ToString()
        {
            return LabelText;
        }
    }
}
