using System.Collections.Generic;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    /// <summary>
    /// The buyer tour part of a report in the wizard: the tour as saved, the search its properties came from, and the properties.
    /// </summary>
    public class ReportConfigurationBuyerTourState
    {
        /// <summary>
        /// Sent with the report request only when the report is a buyer tour.
        /// </summary>
        public int? BuyerTourId { get; set; }

        public long? SearchCriteriaId { get; set; }

        public string Name { get; set; }

        public List<PropertySearchResultView> Properties { get; set; } = new List<PropertySearchResultView>();

        /// <summary>
        /// Takes the search the properties were picked from; the tour is named after it until the user names it.
        /// </summary>
        public void Update(long searchCriteriaId, string searchDescription)
        {
            SearchCriteriaId = searchCriteriaId;
            // A name already set is kept; only a null or empty name is replaced by the search
            // description.
            if (string.IsNullOrEmpty(Name))
            {
                Name = searchDescription;
            }
        }
    }
}
