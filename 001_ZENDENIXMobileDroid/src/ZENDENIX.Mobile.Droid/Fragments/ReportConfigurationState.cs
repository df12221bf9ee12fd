using System.Collections.Generic;
using Newtonsoft.Json;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    /// <summary>
    /// The report being put together in the report wizard: what it is about, its type, its content and its delivery.
    /// </summary>
    public class ReportConfigurationState
    {
        /// <summary>
        /// Type, content and delivery; picking and confirming properties add two more, giving 5.
        /// </summary>
        private const int StepCount = 3;
        private const int StepCountWithProperties = 5;

        public PropertySearchResultView Property { get; set; }

        public string SearchText { get; set; }

        public int? SearchPlaceId { get; set; }

        public int? SearchAreaId { get; set; }

        public long? SearchCriteriaId { get; set; }

        public List<SchoolViewModel> Schools { get; set; }

        public SchoolViewModel SelectedSchool { get; set; }

        /// <summary>
        /// The type to select once the types are loaded.
        /// </summary>
        public ReportType? DefaultType { get; set; }

        public List<ReportTypeView> Types { get; set; }

        public ReportTypeView SelectedType { get; set; }

        public ReportConfigurationView ConfigView { get; set; }

        public PropertyHeaderDetailsViewModel HeaderDetails { get; set; }

        public bool ShowingAboutSection { get; set; }

        public ReportRequestInputModel Request { get; set; } = new ReportRequestInputModel();

        public ReportConfigurationCompAnalysisState CompAnalysis { get; set; } = new ReportConfigurationCompAnalysisState();

        public ReportConfigurationBuyerTourState BuyerTour { get; set; } = new ReportConfigurationBuyerTourState();

        /// <summary>
        /// Derived members are not serialized; they follow from the stored members. With no
        /// Property the id is 0.
        /// </summary>
        [JsonIgnore]
        public int PropertyId => Property?.PropertyId ?? 0;

        [JsonIgnore]
        public string TypeName => SelectedType?.Name;

        /// <summary>
        /// The seller's report, made from comparable properties the user picks: chosen as its type, and once
        /// the subject's home facts are confirmed (the report is then made as a property report with the comps).
        /// </summary>
        [JsonIgnore]
        public bool IsCompAnalysis => SelectedType?.ReportType == ReportType.ResidentialSellersReport || CompAnalysis?.HomeFacts != null;

        /// <summary>
        /// The buyer tour, made from the properties the user picks.
        /// </summary>
        [JsonIgnore]
        public bool IsBuyerTour => SelectedType?.ReportType == ReportType.ResidentialBuyerTourReport;

        /// <summary>
        /// The wizard's steps: type, content and delivery; with properties to pick, also picking and confirming them.
        /// </summary>
        [JsonIgnore]
        public int TotalSteps => IsCompAnalysis || IsBuyerTour ? StepCountWithProperties : StepCount;

        /// <summary>
        /// The properties picked: the comps of a comp analysis, else the properties of the buyer tour.
        /// </summary>
        [JsonIgnore]
        public List<PropertySearchResultView> Properties
        {
            // The list used follows IsCompAnalysis at the time of the call, so confirming home
            // facts switches reads and writes from the buyer tour list to the comps list.
            get => IsCompAnalysis ? CompAnalysis.Properties : BuyerTour.Properties;
            set
            {
                if (IsCompAnalysis)
                {
                    CompAnalysis.Properties = value;
                }
                else
                {
                    BuyerTour.Properties = value;
                }
            }
        }

        /// <summary>
        /// Adds the property to the picked properties when it is selected for the report, else takes it out.
        /// </summary>
        public void UpdateProperty(PropertySearchResultView property)
        {
            var properties = Properties;
            // Removing by id first keeps at most one entry per property; a property still selected
            // replaces its older copy. Properties must not be null here.
            properties.RemoveAll(p => p.PropertyId == property.PropertyId);
            if (property.IsSelectedForReport)
            {
                properties.Add(property);
            }
        }

        /// <summary>
        /// The request for the report as configured.
        /// </summary>
        public ReportRequestInputModel GetRequest()
        {
            // With a new request the delivery settings kept in Request are not carried over.
            var request = Request ?? new ReportRequestInputModel();
            // SelectedType must be set before this is called.
            request.ReportType = SelectedType.ReportType;
            request.SearchArea = new ReportRequestSearchAreaInputModel
            {
                PropertyId = Property?.PropertyId,
                OrgId = Property?.OrgId,
                ListingId = Property?.ListingId,
                SchoolId = SelectedSchool?.SchoolId,
                PlaceId = SearchPlaceId,
                SearchAreaId = SearchAreaId
            };
            // Cleared for other types, so a tour id left from an earlier choice is not sent.
            request.BuyerTourId = IsBuyerTour ? BuyerTour.BuyerTourId : null;
            // Options chosen on the content step are added last; without a loaded ConfigView none
            // are added.
            ConfigView?.AddRequestOptions(request);
            return request;
        }
    }
}
