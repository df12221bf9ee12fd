/*
 * Status row kinds 0 through 6; PublicRecord is 0 and so is the default value.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    public enum StatusRowType
    {
        PublicRecord = 0,
        ForSaleActive = 1,
        ForLeaseActive = 2,
        ActiveUnderContract = 3,
        Pending = 4,
        Closed = 5,
        OffMarket = 6
    }
}
