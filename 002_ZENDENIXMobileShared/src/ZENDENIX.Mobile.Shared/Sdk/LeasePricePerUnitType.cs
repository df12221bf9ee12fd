/*
 * Enumerates how a lease price is quantified, with zero meaning not applicable.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    public enum LeasePricePerUnitType
    {
        NotApplicable = 0,
        Total = 1,
        PerSqFt = 2,
        PerAcre = 3
    }
}
