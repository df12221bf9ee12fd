/*
 * Device form factor, numbered from 1, so zero matches no member.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    public enum MobileDeviceFormat
    {
        Other = 1,
        Phone = 2,
        Tablet = 3
    }
}
