/*
 * Search kinds; numbering skips 3, 7 and 8, so those integers match no member.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    public enum SearchType
    {
        NotAssigned = 0,
        Properties = 1,
        Map = 2,
        Places = 4,
        Schools = 5,
        MarketActivity = 6,
        ValuationCompProperties = 9,
        Search = 10,
        Unknown = -1
    }
}
