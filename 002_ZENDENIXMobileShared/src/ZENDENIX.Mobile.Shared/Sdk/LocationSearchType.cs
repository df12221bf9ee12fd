/*
 * Names the kinds of location search; Property is 0, so it is the default value of this enum.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    public enum LocationSearchType
    {
        Property = 0,
        School = 1,
        SchoolDistrict = 2,
        Report = 3,
        MarketAreas = 4,
        Any = 5,
        None = 6,
        Geography = 7
    }
}
