using ZENDENIX.Mobile.Shared.Sdk;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    public interface IChartsDataService
    {
        /// <summary>
        /// Gets the charts for a property.
        /// </summary>
        /// <param name="chartType">Type of the chart.</param>
        /// <param name="propertyId">The ZENDENIX property identifier.</param>
        /// <param name="orgId">The organization identifier.</param>
        /// <param name="listingId">The listing identifier.</param>
        /// <param name="yearCount">The year count. Default is 3.</param>
        /// <param name="width">Input width. Default is 400. Pass zero (0) to exclude width to retrieve default behavior.</param>
        /// <param name="height">Input height. Pass zero (0) exclude height to retrieve default behavior.</param>
        /// <param name="fontSize">Size of the font. Pass zero (0) to exclude font size to retrieve default behavior.</param>
        /// <param name="lineWidth">Width of the line. Pass zero (0) to exclude line width to retrieve default behavior.</param>
        /// <param name="scaleRotate">The scale rotate. Pass zero (0) to exclude scale rotate to retrieve default behavior.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns></returns>
        Task<byte[]> GetChartByPropertyAndOrgAndListingAsync(ChartType chartType, int propertyId, string orgId = null, string listingId = null
            , int yearCount = 3, int width = 400, int height = 0, int fontSize = 0, int lineWidth = 0, int scaleRotate = 90, CancellationToken cancellationToken = default);
    }
}
