/*
 * Unit a price is expressed in, where Total is 1 and the per-area units follow.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    public enum PricePerUnitType
    {
        Total = 1,
        PerLivingSqFt = 2,
        PerBuildingSqFt = 3,
        PerLotSqFt = 4,
        PerLotAcre = 5,
        PerLeasableSqFt = 6
    }
}
