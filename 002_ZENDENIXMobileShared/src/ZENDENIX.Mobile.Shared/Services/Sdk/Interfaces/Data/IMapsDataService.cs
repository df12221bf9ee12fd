/*
 * Asynchronous map-tool contract. It builds a polygon around a centre point, either a circle of
 * whole miles or a drive-time area of whole minutes, and it reads traffic points as a list or as
 * one detail by integer id.
 */
using System.Threading;
using System.Threading.Tasks;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    public interface IMapsDataService 
    {
        Task<MapToolPolygonViewModel> GetMapToolDistanceCircleAsync(GeoPointModel centroid, int selectedRadiusInMiles, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// The day, hour and travel mode are nullable ints, so any of them can be left unset.
        /// </summary>
        Task<MapToolPolygonViewModel> GetMapToolDriveTimePolygonAsync(GeoPointModel centroid, int selectedMinutes, int? dayOfWeek, int? hourOfDay, int? travelModeId, CancellationToken cancellationToken = default(CancellationToken));
        Task<TrafficPointDetailsViewModel> GetTrafficPointDetailAsync(int trafficPointId, CancellationToken cancellationToken = default(CancellationToken));
        Task<System.Collections.Generic.List<TrafficPointViewModel>> GetTrafficPointsAsync(TrafficPointsInputModel request, CancellationToken cancellationToken = default(CancellationToken));
    }
}
