/*
 * Asynchronous contract for three monitoring calls, each returning a string.
 */
using System.Threading;
using System.Threading.Tasks;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    public interface IMonitoringDataService
    {
        /// <summary>
        /// Every parameter has a default, so a call with no arguments still works. This method and
        /// MonitorNearbySearchAsync share the same default coordinates and 2.5 mile radius.
        /// </summary>
        Task<string> MonitorLandingPageAsync(decimal latitude = 33.65006M, decimal longitude = -117.746882M, decimal radiusInMiles = 2.5M,
                   CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Both parameters have defaults: a query string and a null saved-criteria id.
        /// </summary>
        Task<string> MonitorMarketActivitySearchAsync(string query = "Irvine, California", long? searchCriteriaId = null,
                   CancellationToken cancellationToken = default(CancellationToken));

        Task<string> MonitorNearbySearchAsync(decimal latitude = 33.65006M, decimal longitude = -117.746882M, decimal radiusInMiles = 2.5M,
                   CancellationToken cancellationToken = default(CancellationToken));
    }
}
