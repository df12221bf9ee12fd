/*
 * Search enums for the advanced search kind, the combined search result kind and travel mode.
 * CombinedSearchResultType is numbered implicitly, so Unknown is 15 and the default 0 is Property.
 * TravelMode starts at 1, which leaves its default 0 unnamed.
 */
namespace ZENDENIX.Mobile.Shared
{
    public static class SearchEnums
    {
        public enum AdvancedSearchType
        {
            APNs,
            Keyword
        }

        public enum CombinedSearchResultType
        {
            Property,
            Place,
            ComplexPlace,
            Area,
            SearchCriteria,
            Suggestion,
            Schools,
            MyListings,
            OwnerName,
            Keyword,
            MarketAreas,
            MarketArea,
            ManageMarketAreas,
            Nearby,
            ChangeSearchDefaults,
            Unknown
        }

        public enum TravelMode
        {
            Walk = 1,
            Drive = 2
        }
    }
}
