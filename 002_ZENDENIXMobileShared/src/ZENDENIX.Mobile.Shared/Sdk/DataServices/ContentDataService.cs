/*
 * Fetches the maintenance messages for a device platform and app version through the shared GET
 * path of BaseDataService. The request carries a cache key made of the method name and both
 * arguments, and an expiration from the method's cache policy. Once the answer is back, the method
 * removes the keys that policy lists as invalidated.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    public class ContentDataService : BaseDataService, IContentDataService
    {
        /// <summary>
        /// GET /content/maintenanceMessages?platform=&amp;mobileAppVersion=
        /// </summary>
        public async Task<List<MaintenanceMessageViewModel>> GetMaintenanceMessagesAsync(MobileDevicePlatform platform, string mobileAppVersion, CancellationToken cancellationToken = default)
        {
            var urlBuilder_ = new UriBuilder("/content/maintenanceMessages");

            var query = HttpUtility.ParseQueryString(urlBuilder_.Query);
            // The enum goes out as its number, so a platform whose value is 2 becomes platform=2.
            // A null version is sent as an empty mobileAppVersion= value, while GetKey gets the
            // argument as given.
            query["platform"] = string.Format("{0}", (int)platform);
            query["mobileAppVersion"] = mobileAppVersion ?? "";

            urlBuilder_.Query = query.ToString();

            var cachePolicy = CacheService.GetMethodCachePolicy(nameof(ContentDataService), nameof(GetMaintenanceMessagesAsync));

            List<MaintenanceMessageViewModel> result = default;
            result = await GetAsync<List<MaintenanceMessageViewModel>>(new QueryRequest
            {
                Method = nameof(GetMaintenanceMessagesAsync),
                Url = urlBuilder_.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey(nameof(GetMaintenanceMessagesAsync), new object[]
                    {
                        platform,
                        mobileAppVersion
                    }),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            }, true);

            // Runs only after the request returns. If GetAsync throws, no entries are removed.
            CacheService.Remove(cachePolicy.InvalidatesKeys, true);

            return result;
        }
    }
}
