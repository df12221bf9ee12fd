using System.Collections.Generic;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    /// <summary>
    /// The comp analysis part of a report in the wizard: the subject's home facts, the comps and the valuation made from them.
    /// </summary>
    public class ReportConfigurationCompAnalysisState
    {
        /// <summary>
        /// Once set, the report counts as a comp analysis whatever type is selected (see
        /// IsCompAnalysis).
        /// </summary>
        public HomeFactsList HomeFacts { get; set; }

        public List<PropertySearchResultView> Properties { get; set; } = new List<PropertySearchResultView>();

        /// <summary>
        /// Starts with no value; the delivery step fills it and reloads while it has none.
        /// </summary>
        public PropertyAnalysisValuationViewModel Valuation { get; set; } = new PropertyAnalysisValuationViewModel();
    }
}
