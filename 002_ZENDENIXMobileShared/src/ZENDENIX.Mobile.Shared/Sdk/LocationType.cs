/*
 * Classifies a location entry; numbering starts at 1, so a default-initialized value matches no
 * member.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    public enum LocationType
    {
        ZipPlace = 1,
        NonZipPlace = 2,
        SavedArea = 3,
        Property = 4,
        Street = 5,
        ListingId = 6,
        ApnOrTaxId = 7,
        Other = 8        
    }
}
