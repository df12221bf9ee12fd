/*
 * Asynchronous place queries. They give location suggestions for a text query near the user's
 * coordinates, and market counts and locations around a point in decimal latitude and longitude.
 * They also give indicator data for one place id.
 */
using ZENDENIX.Mobile.Shared.Sdk;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    public interface IPlacesDataService
    {
        Task<List<LocationModel>> GetLocationSuggestionsAsync(PropertyMode propertyMode, string userQuery, decimal userLatitude, decimal userLongitude, LocationSearchType searchType, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Only the point and radius are required. Both within-days filters default to null, and
        /// the property mode defaults to residential.
        /// </summary>
        Task<AmbientSearchCountsViewModel> GetMarketDataCountsAsync(decimal latitude, decimal longitude, decimal radiusInMiles,
                                       int? listedWithinDays = null, int? closedWithinDays = null, PropertyMode propertyMode = Sdk.PropertyMode.Residential, CancellationToken cancellationToken = default(CancellationToken));
        Task<List<LocationModel>> GetMarketDataLocationsAsync(decimal latitude, decimal longitude,
                                       CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// The indicator keys select which indicators are requested. A property type of null is the
        /// default.
        /// </summary>
        Task<IndicatorsViewModel> GetPlaceMarketDataAsync(int placeId, List<IndicatorKey> indicatorKeys, PropertyType? propertyType = null, PropertyMode propertyMode = PropertyMode.Residential, CancellationToken cancellationToken = default(CancellationToken));
    }
}
