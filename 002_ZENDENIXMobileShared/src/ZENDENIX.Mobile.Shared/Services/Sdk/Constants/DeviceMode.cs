/*
 * Numbered implicitly as All 0, Website 1 and MobileApi 2; the default is All.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    public enum DeviceMode
    {
        All,
        Website,
        MobileApi
    }
}
