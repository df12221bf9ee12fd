/*
 * Which size measure a price is divided by, numbered 1 through 5 without a zero member.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    public enum PricePerSizeType
    {
        LivingAreaPerSqFt = 1,
        LotSizePerSqFt = 2,
        LotSizePerAcre = 3,
        BuildingSizePerSqFt = 4,
        LeasableSizePerSqFt = 5
    }
}
