/*
 * Mobile operating system of the client; zero matches no member.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    public enum MobileDevicePlatform
    {
        iOS = 1,
        Android = 2
    }
}
