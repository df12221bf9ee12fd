/*
 * Carries a device token together with whether the device is secure.
 */
namespace ZENDENIX.Mobile.Shared
{
    public class DeviceTokenRenewalRequest
    {
        public string DeviceToken { get; set; }
        public bool IsDeviceSecure { get; set; }
    }
}
