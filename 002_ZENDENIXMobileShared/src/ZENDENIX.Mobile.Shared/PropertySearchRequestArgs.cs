using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Shared
{
    /// <summary>
    /// Options for a property search. Criteria, PlaceId and SearchAreaId are each optional and left
    /// null when not supplied.
    /// </summary>
    public class PropertySearchRequestArgs
    {
        /// <summary>
        /// A new instance saves criteria, includes the search area and the recently closed filter,
        /// and does not reset filters. Callers set only what differs.
        /// </summary>
        public PropertySearchRequestArgs()
        {
            SaveCriteria = true;//default to true
            IncludeSearchArea = true;//default to true
            ResetFilters = false;
            // The recently closed filter is on unless a caller turns it off.
            FilterByRecentlyClosedDate = true;
        }

        /// <summary>
        /// If supplied, this data will be used for the property search. This data originated from a filter.
        /// </summary>
        public PropertySearchCriteriaModel Criteria { get; set; }

        /// <summary>
        /// If supplied, this data will be used for the property search.
        /// </summary>
        public int? PlaceId { get; set; }

        /// <summary>
        /// If supplied, this data will be used for the property search.
        /// A search area contains one or more address types including: Zip code boundaries, county boundaries, city boundaries, ad hoc areas (circles or polygons drawn by the consumer) or school attendance zones.
        /// </summary>
        public long? SearchAreaId { get; set; }

        /// <summary>
        /// If set to true, then default to saving the criteria.
        /// This logic allows us to discern if we should keep any canceled filtered data (from filter modal)
        /// </summary>
        public bool SaveCriteria { get; set; }

        /// <summary>
        /// If set to true, include search area data.
        /// </summary>
        public bool IncludeSearchArea { get; set; }

        /// <summary>
        /// If set to true, reset all filters to default.
        /// </summary>
        public bool ResetFilters { get; set; }

        /// <summary>
        /// If set to true, will include recently closed filter.
        /// </summary>
        public bool FilterByRecentlyClosedDate { get; set; }

        /// <summary>
        /// Used to set box drawn coordinates for a recent search
        /// </summary>
        public LocationModel RecentSearchLocation { get; set; }

        /// <summary>
        /// Used to set the description for the "Search this area box" for recent search purposes
        /// </summary>
        public string RecentSearchDescription { get; set; }
    }
}
