/*
 * Holds what the property details screen loads and keeps: the property, the header and full detail
 * models, their populated flags, the chosen photo view and section, and lists derived from the
 * full details. UpdateLists turns the full details into per-section lists and keeps them until
 * HomeownerFacts or HomeFacts is cleared. The members at the end derive values from the rest.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using ZENDENIX.Mobile.Droid.Adapters;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using static ZENDENIX.Mobile.Shared.PropertyDetailsEnums;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    public class PropertyDetailsFragmentBundle : ListFragmentBundleBase
    {
        /// <summary>
        /// A new bundle starts on first load and shows school details by default only on tablets.
        /// It holds empty detail models, so these properties are not null before a fetch fills
        /// them.
        /// </summary>
        public PropertyDetailsFragmentBundle()
        {
            FirstLoad = true;
            ShowSchoolDetails = ScreenHelper.IsTablet;
            HeaderDetails = new PropertyHeaderDetailsViewModel();
            FullDetails = new PropertyFullDetailsViewModel();
        }

        public bool FirstLoad { get; set; }
        public PropertySearchResultView Property { get; set; }

        public PropertyHeaderDetailsViewModel HeaderDetails { get; set; }
        public PropertyFullDetailsViewModel FullDetails { get; set; }

        public bool HeaderDetailsIsPopulated { get; set; }
        public bool FullDetailsIsPopulated { get; set; }

        public PhotoViewType PhotoViewType { get; set; }

        public List<OpenHouseViewModel> OpenHouses { get; set; }
        public List<KeyValuePair<string, string>> HomeownerFacts { get; set; }
        public HomeFactsList HomeFacts { get; set; }
        public List<KeyValuePair<string, string>> LeaseDetails { get; set; }
        public List<KeyValuePair<string, string>> HomeownerAssociationInfo { get; set; }
        public List<KeyValuePair<string, string>> InteriorFeatures { get; set; }
        public List<KeyValuePair<string, string>> ExteriorFeatures { get; set; }
        public List<SchoolViewModel> SchoolsListing { get; set; }
        public List<SchoolViewModel> SchoolsLocation { get; set; }
        public bool ShowSchoolDetails { get; set; }
        public DistressedRecordsList DistressedRecords { get; set; }
        public PriorSalesList PriorSalesTransactions { get; set; }
        public MortgageRecordsList MortgageRecords { get; set; }
        public TaxRecordsList TaxRecords { get; set; }
        public List<KeyValuePair<string, string>> LegalDescriptions { get; set; }
        public Section? VisibleSection { get; set; }
        public LocationModel RecentPropertyLocation { get; set; }
        
        public void UpdateLists()
        {
            // The state abbreviation is null when no property is set. It is passed to the home
            // facts and tax record lists.
            var stateAbbr = Property?.State();
            // Lists are built only while one of these two is null, so newer full details are
            // ignored until a caller clears one of them.
            if (HomeownerFacts == null || HomeFacts == null)
            {
                HomeownerFacts = FullDetails.HomeownerFactsToList();
                HomeFacts = FullDetails.HomeFactsToList(stateAbbr);
                // Lease details are filled only for a leased property; otherwise any earlier value
                // is kept.
                if (Property != null && Property.IsLeased())
                {
                    LeaseDetails = FullDetails.LeaseDetailsToList();
                }

                HomeownerAssociationInfo = FullDetails.HomeownerAssociationInfoToList();
                InteriorFeatures = FullDetails.InteriorFeatures.FeaturesToList();
                ExteriorFeatures = FullDetails.ExteriorFeatures.FeaturesToList();

                // The first schools list becomes the listing schools and the second becomes the
                // location schools. With one list SchoolsLocation is null, and with none both are.
                var schools = FullDetails.SchoolsToList();
                SchoolsListing = schools.Count >= 1 ? schools[0] : null;
                SchoolsLocation = schools.Count >= 2 ? schools[1] : null;
                DistressedRecords = FullDetails.DistressedRecordsToList();
                // Without a property, prior sales are built for Owner mode.
                PriorSalesTransactions = FullDetails.PriorSalesToList(Property?.PropertyMode ?? Shared.Sdk.PropertyMode.Owner);
                MortgageRecords = FullDetails.MortgageRecordsToList();
                TaxRecords = FullDetails.TaxRecordsToList(stateAbbr);
                LegalDescriptions = FullDetails.LegalDescriptionToList();
            }
        }

        /// <summary>
        /// Derived from other members, so it is left out of JSON.
        /// </summary>
        [JsonIgnore]
        public int LegalDescriptionRecordCount
        {
            get
            {
                // With no descriptions the count is 0 even if there is a plat map. Three
                // descriptions plus a plat map link give 4.
                if (LegalDescriptions == null)
                {
                    return 0;
                }
                return LegalDescriptions.Count + (HasPlatMapLink ? 1 : 0);
            }
        }

        [JsonIgnore]
        public bool HasPlatMapLink => !string.IsNullOrEmpty(FullDetails.LegalDescription?.PlatMapUrl);

        /// <summary>
        /// Null when there is no property or the property has no centroid.
        /// </summary>
        public GeoPointModel Centroid => Property is { Centroid: not null } ? Property.Centroid : null;
    }
}
