/*
 * Fetches maintenance messages for a device platform and app version asynchronously, and saves a
 * list of them.
 */
using ZENDENIX.Mobile.Shared.Sdk;
using System.Collections.Generic;
using System.Threading.Tasks;
using static ZENDENIX.Mobile.Shared.CommonEnums;

namespace ZENDENIX.Mobile.Shared
{
    public interface ISystemMessagesService
    {
        Task<List<MaintenanceMessageView>> GetSystemMessagesAsync(MobileDevicePlatform platform, string appVersion);

        void SaveSystemMessages(List<MaintenanceMessageView> list);
    }
}
