/*
 * Wraps four map endpoints: a distance circle and a drive-time polygon around a point, one traffic
 * point by id, and a list of traffic points sent as a POST body. Each method builds a relative
 * url, reads the method's cache policy for the expiration, sends a QueryRequest through
 * BaseDataService, and once the answer is back removes the keys that policy lists. The cache key
 * is the method name plus the arguments that shape the url or body.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    public class MapsDataService : BaseDataService, IMapsDataService
    {
        /// <summary>
        /// GET /maps/tools/distanceCircle
        /// </summary>
        public async Task<MapToolPolygonViewModel> GetMapToolDistanceCircleAsync(GeoPointModel centroid, int selectedRadiusInMiles, CancellationToken cancellationToken = default)
        {
            // This is the Sdk UriBuilder. It takes the relative path as the path of a file uri, so
            // PathAndQuery later yields "/maps/tools/distanceCircle?..." with no scheme or host.
            var urlBuilder_ = new UriBuilder("/maps/tools/distanceCircle");

            var query = HttpUtility.ParseQueryString(urlBuilder_.Query);
            // Invariant formatting keeps '.' as the decimal separator whatever the device culture,
            // so 40.5 never goes out as 40,5. A null centroid throws here, before any request is
            // sent.
            query["latitude"] = centroid.Latitude.ToString(CultureInfo.InvariantCulture);
            query["longitude"] = centroid.Longitude.ToString(CultureInfo.InvariantCulture);
            query["selectedRadiusInMiles"] = string.Format("{0}", selectedRadiusInMiles);

            urlBuilder_.Query = query.ToString();

            var cachePolicy = CacheService.GetMethodCachePolicy(nameof(MapsDataService), nameof(GetMapToolDistanceCircleAsync));

            MapToolPolygonViewModel result = default;
            result = await GetAsync<MapToolPolygonViewModel>(new QueryRequest
            {
                Method = nameof(GetMapToolDistanceCircleAsync),
                Url = urlBuilder_.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey(nameof(GetMapToolDistanceCircleAsync), new object[]
                    {
                        centroid.Latitude,
                        centroid.Longitude,
                        selectedRadiusInMiles
                    }),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            }, true);

            CacheService.Remove(cachePolicy.InvalidatesKeys, true);

            return result;
        }

        /// <summary>
        /// GET /maps/tools/driveTimePolygon
        /// </summary>
        public async Task<MapToolPolygonViewModel> GetMapToolDriveTimePolygonAsync(GeoPointModel centroid, int selectedMinutes, int? dayOfWeek, int? hourOfDay, int? travelModeId, CancellationToken cancellationToken = default)
        {
            var urlBuilder_ = new UriBuilder("/maps/tools/driveTimePolygon");

            var query = HttpUtility.ParseQueryString(urlBuilder_.Query);
            query["latitude"] = centroid.Latitude.ToString(CultureInfo.InvariantCulture);
            query["longitude"] = centroid.Longitude.ToString(CultureInfo.InvariantCulture);
            query["selectedMinutes"] = string.Format("{0}", selectedMinutes);
            // Optional values are left out of the query when null rather than sent empty. For
            // example, dayOfWeek 3 with no hour and travelModeId 1 gives
            // ...&selectedMinutes=15&dayOfWeek=3&travelModeId=1.
            if (dayOfWeek != null)
            {
                query["dayOfWeek"] = string.Format("{0}", dayOfWeek);
            }
            if (hourOfDay != null)
            {
                query["hourOfDay"] = string.Format("{0}", hourOfDay);
            }
            if (travelModeId != null)
            {
                query["travelModeId"] = string.Format("{0}", travelModeId);
            }

            urlBuilder_.Query = query.ToString();

            var cachePolicy = CacheService.GetMethodCachePolicy(nameof(MapsDataService), nameof(GetMapToolDriveTimePolygonAsync));

            MapToolPolygonViewModel result = default;
            // The cache key still lists all six arguments, nulls included, each in a fixed
            // position.
            result = await GetAsync<MapToolPolygonViewModel>(new QueryRequest
            {
                Method = nameof(GetMapToolDriveTimePolygonAsync),
                Url = urlBuilder_.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey(nameof(GetMapToolDriveTimePolygonAsync), new object[]
                    {
                        centroid.Latitude,
                        centroid.Longitude,
                        selectedMinutes,
                        dayOfWeek,
                        hourOfDay,
                        travelModeId
                    }),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            }, true);

            CacheService.Remove(cachePolicy.InvalidatesKeys, true);

            return result;
        }

        /// <summary>
        /// GET /maps/trafficPoints/{trafficPointId}
        /// </summary>
        public async Task<TrafficPointDetailsViewModel> GetTrafficPointDetailAsync(int trafficPointId, CancellationToken cancellationToken = default)
        {
            var cachePolicy = CacheService.GetMethodCachePolicy(nameof(MapsDataService), nameof(GetTrafficPointDetailAsync));

            TrafficPointDetailsViewModel result = default;
            // The id is put straight into the path, so this request has no query string and needs
            // no UriBuilder.
            result = await GetAsync<TrafficPointDetailsViewModel>(new QueryRequest
            {
                Method = nameof(GetTrafficPointDetailAsync),
                Url = string.Format("/maps/trafficPoints/{0}", trafficPointId),
                CacheKey = CacheService.GetKey(nameof(GetTrafficPointDetailAsync), new object[]
                    {
                        trafficPointId
                    }),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            }, true);

            CacheService.Remove(cachePolicy.InvalidatesKeys, true);

            return result;
        }

        /// <summary>
        /// POST /maps/trafficPoints
        /// </summary>
        public async Task<List<TrafficPointViewModel>> GetTrafficPointsAsync(TrafficPointsInputModel request, CancellationToken cancellationToken = default)
        {
            var cachePolicy = CacheService.GetMethodCachePolicy(nameof(MapsDataService), nameof(GetTrafficPointsAsync));

            List<TrafficPointViewModel> result = default;
            // The input model goes out as the POST body and is itself handed to GetKey as the only
            // key part.
            result = await PostAsync<TrafficPointsInputModel, List<TrafficPointViewModel>>(new QueryRequest<TrafficPointsInputModel>
            {
                Method = nameof(GetTrafficPointsAsync),
                Body = request,
                Url = "/maps/trafficPoints",
                CacheKey = CacheService.GetKey(nameof(GetTrafficPointsAsync), new object[]
                    {
                        request
                    }),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            }, true);

            // As in the other methods, this runs only after a successful answer. An exception from
            // PostAsync skips it.
            CacheService.Remove(cachePolicy.InvalidatesKeys, true);

            return result;
        }
    }
}
