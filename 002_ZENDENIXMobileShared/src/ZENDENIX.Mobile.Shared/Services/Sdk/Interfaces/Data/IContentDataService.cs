/*
 * Asynchronous contract that returns a list of maintenance messages for a device platform and app
 * version string.
 */
using System.Threading;
using System.Threading.Tasks;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    public interface IContentDataService
    {
        Task<System.Collections.Generic.List<MaintenanceMessageViewModel>> GetMaintenanceMessagesAsync(MobileDevicePlatform platform, string mobileAppVersion, CancellationToken cancellationToken = default(CancellationToken));
    }
}
