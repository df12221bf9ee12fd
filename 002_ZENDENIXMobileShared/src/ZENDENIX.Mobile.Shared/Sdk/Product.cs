/*
 * Product identifiers numbered 1 through 4, with no zero member.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    public enum Product
    {
        Website = 1,
        MobileApp = 2,
        FeeManager = 3,
        ZendenixPhotoNote = 4
    }
}
