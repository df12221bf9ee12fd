/*
 * Property modes numbered 0 through 8 in hex, plus negative Unused and Unknown.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    public enum PropertyMode
    {
        NotAssigned = 0x0,
        /// <summary>
        /// Shares 0 with NotAssigned, so the two names are indistinguishable at runtime and cannot
        /// both be switch case labels.
        /// </summary>
        All = 0x0,
        Residential = 0x1,
        Commercial = 0x2,
        ActiveListing = 0x3,
        OffMarket = 0x4,
        Report = 0x5,
        TaxRecord = 0x6,
        Full = 0x7,
        Owner = 0x8,
        Unused = -2,
        Unknown = -1
    }
}
