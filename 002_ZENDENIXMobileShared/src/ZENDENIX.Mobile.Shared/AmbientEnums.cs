/*
 * Two nested enums name the ambient pages and the search indicator kinds; the indicator kinds
 * carry explicit numbers, with 0 reserved for NotAssigned.
 */
namespace ZENDENIX.Mobile.Shared
{
    public static class AmbientEnums
    {
        public enum AmbientPage
        {
            Search,
            NearbyProperties,
            MarketData
        }

        public enum AmbientSearchIndicatorType
        {
            NotAssigned = 0,
            ForSale = 1,
            ForLease = 2,
            NewForSale = 3,
            NewForLease = 4,
            OpenHouse = 5,
            RecentlyClosed = 6,
            Distressed = 7
        }
    }
}
