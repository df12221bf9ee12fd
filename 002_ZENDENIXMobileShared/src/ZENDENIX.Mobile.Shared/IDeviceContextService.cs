/*
 * Read-only view of the current device: identifiers, model, format, operating system, app version,
 * connectivity and security flags, plus a DeviceViewModel.
 */
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Shared
{
    public interface IDeviceContextService
    {
        string DeviceId { get; }
        string DeviceName { get; }
        string ModelName { get; }
        MobileDeviceFormat Format { get; }
        string OSName { get; }
        string OSVersion { get; }
        bool IsOnline { get; }
        DeviceViewModel GetDevice();
        string AppVersion { get; }
        bool IsDeviceSecure { get; }
    }
}
