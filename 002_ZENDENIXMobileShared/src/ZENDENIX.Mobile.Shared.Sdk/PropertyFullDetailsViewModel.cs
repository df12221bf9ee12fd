/*
 * Aggregates a property's full detail set: mode, note and report counts, description text, chart
 * URLs, a tenant flag, and many nested view models and lists. ToString builds one summary line.
 * Scalars and strings print as values. Each nested object or list goes through one of the two
 * private helpers instead, which reduce it to "null", "<object>" or an item count. The line
 * therefore stays short and never recurses into child objects.
 */
using System.Collections.Generic;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    public class PropertyFullDetailsViewModel
    {
        public PropertyMode PropertyMode { get; set; }

        public int NotesCount { get; set; }

        public int ReportsCount { get; set; }

        public System.Collections.Generic.List<string> PropertyStatusBullets { get; set; }

        public System.Collections.Generic.List<ZENDENIX.Mobile.Shared.Sdk.OpenHouseViewModel> OpenHouses { get; set; }

        public ZENDENIX.Mobile.Shared.Sdk.ListingDetailsViewModel ListingDetails { get; set; }

        public string Description { get; set; }

        public ZENDENIX.Mobile.Shared.Sdk.LocationDetailsViewModel LocationDetails { get; set; }

        public ZENDENIX.Mobile.Shared.Sdk.HomeownerFactViewModel HomeownerFacts { get; set; }

        public System.Collections.Generic.List<ZENDENIX.Mobile.Shared.Sdk.HomeFactViewModel> HomeFacts { get; set; }

        public ZENDENIX.Mobile.Shared.Sdk.HomeownersAssociationInfoViewModel HomeownerAssociationInfo { get; set; }

        public System.Collections.Generic.List<ZENDENIX.Mobile.Shared.Sdk.FeatureViewModel> InteriorFeatures { get; set; }

        public System.Collections.Generic.List<ZENDENIX.Mobile.Shared.Sdk.FeatureViewModel> ExteriorFeatures { get; set; }

        /// <summary>
        /// Uses the same FeatureViewModel element type as the interior and exterior feature lists,
        /// and ToString shows it only as a count.
        /// </summary>
        public System.Collections.Generic.List<ZENDENIX.Mobile.Shared.Sdk.FeatureViewModel> ConfidentialListingData { get; set; }

        public System.Collections.Generic.List<ZENDENIX.Mobile.Shared.Sdk.UnitViewModel> Units { get; set; }

        public System.Collections.Generic.List<ZENDENIX.Mobile.Shared.Sdk.SuiteViewModel> Suites { get; set; }

        public ZENDENIX.Mobile.Shared.Sdk.LeaseViewModel LeaseDetails { get; set; }

        /// <summary>
        /// Stored independently of LeaseDetails, Units and Suites; nothing here derives it from
        /// them.
        /// </summary>
        public bool HasTenantData { get; set; }

        /// <summary>
        /// Both chart URL strings are printed in full by ToString, unlike the nested members.
        /// </summary>
        public string EstimatedHomeValuesChartUrl { get; set; }

        public string AarpLivabilityIndexChartUrl { get; set; }

        public System.Collections.Generic.List<ZENDENIX.Mobile.Shared.Sdk.ListingPriceChangesViewModel> PriceChangeHistory { get; set; }

        public ZENDENIX.Mobile.Shared.Sdk.PropertySalesTransactionsViewModel PriorSalesTransactions { get; set; }

        /// <summary>
        /// Schools from the listing and from the location are kept in two separate lists; nothing
        /// here merges or deduplicates them.
        /// </summary>
        public System.Collections.Generic.List<ZENDENIX.Mobile.Shared.Sdk.SchoolViewModel> SchoolsFromListing { get; set; }

        public System.Collections.Generic.List<ZENDENIX.Mobile.Shared.Sdk.SchoolViewModel> SchoolsFromLocation { get; set; }

        public System.Collections.Generic.List<ZENDENIX.Mobile.Shared.Sdk.DistressedRecordViewModel> DistressedInfo { get; set; }

        public System.Collections.Generic.List<ZENDENIX.Mobile.Shared.Sdk.MortgageRecordViewModel> MortgageRecords { get; set; }

        public System.Collections.Generic.List<ZENDENIX.Mobile.Shared.Sdk.TaxRecordViewModel> TaxInfo { get; set; }

        public System.Collections.Generic.List<ZENDENIX.Mobile.Shared.Sdk.RoomViewModel> Rooms { get; set; }

        public ZENDENIX.Mobile.Shared.Sdk.LegalDescriptionViewModel LegalDescription { get; set; }

        public ZENDENIX.Mobile.Shared.Sdk.PlaceOverviewViewModel PlaceOverview { get; set; }

        /// <summary>
        /// Labels follow the property declaration order. A new property needs a matching entry
        /// here: DescribeList for List&lt;T&gt; properties, DescribeObject for nested view models,
        /// and a plain placeholder for scalars and strings.
        /// </summary>
        public override string ToString()
        {
            // Description prints its whole text, and a null Description prints as nothing after
            // its label.
            return $"PropertyFullDetailsViewModel {{ PropertyMode: {PropertyMode}, NotesCount: {NotesCount}, ReportsCount: {ReportsCount}, " +
                   $"PropertyStatusBullets: {DescribeList(PropertyStatusBullets)}, OpenHouses: {DescribeList(OpenHouses)}, " +
                   $"ListingDetails: {DescribeObject(ListingDetails)}, Description: {Description}, " +
                   $"LocationDetails: {DescribeObject(LocationDetails)}, HomeownerFacts: {DescribeObject(HomeownerFacts)}, " +
                   $"HomeFacts: {DescribeList(HomeFacts)}, HomeownerAssociationInfo: {DescribeObject(HomeownerAssociationInfo)}, " +
                   $"InteriorFeatures: {DescribeList(InteriorFeatures)}, ExteriorFeatures: {DescribeList(ExteriorFeatures)}, " +
                   $"ConfidentialListingData: {DescribeList(ConfidentialListingData)}, Units: {DescribeList(Units)}, " +
                   $"Suites: {DescribeList(Suites)}, LeaseDetails: {DescribeObject(LeaseDetails)}, HasTenantData: {HasTenantData}, " +
                   $"EstimatedHomeValuesChartUrl: {EstimatedHomeValuesChartUrl}, AarpLivabilityIndexChartUrl: {AarpLivabilityIndexChartUrl}, " +
                   $"PriceChangeHistory: {DescribeList(PriceChangeHistory)}, PriorSalesTransactions: {DescribeObject(PriorSalesTransactions)}, " +
                   $"SchoolsFromListing: {DescribeList(SchoolsFromListing)}, SchoolsFromLocation: {DescribeList(SchoolsFromLocation)}, " +
                   $"DistressedInfo: {DescribeList(DistressedInfo)}, MortgageRecords: {DescribeList(MortgageRecords)}, " +
                   $"TaxInfo: {DescribeList(TaxInfo)}, Rooms: {DescribeList(Rooms)}, " +
                   $"LegalDescription: {DescribeObject(LegalDescription)}, PlaceOverview: {DescribeObject(PlaceOverview)} }}";
        }

        /// <summary>
        /// Generic, so every List&lt;T&gt; property can use it. It reads only Count and never
        /// enumerates the items: null gives "null", an empty list gives "&lt;list with count
        /// 0&gt;", and five items give "&lt;list with count 5&gt;".
        /// </summary>
        private static string DescribeList<T>(List<T> list)
        {
            return list != null ? $"<list with count {list.Count}>" : "null";
        }

        /// <summary>
        /// Takes object so any nested view model fits. It reports presence only and never calls the
        /// value's own ToString, so the output does not depend on how those types format
        /// themselves.
        /// </summary>
        private static string DescribeObject(object value)
        {
            return value != null ? "<object>" : "null";
        }
    }
}
