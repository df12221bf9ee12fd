/*
 * Tracks the device position through a fused location client that Connect creates once and
 * Disconnect drops, while StartLocationUpdates and StopLocationUpdates turn periodic requests on
 * and off against it. Every update goes through UpdatesCallback into OnLocation, which always
 * stores the newest point but reports it only when it lies at least the threshold distance from
 * the last reported point. One lock guards the client, both points and the receiving flag, and
 * platform calls are made outside it. GetLastLocation and reporting read the user's override
 * settings on every call.
 */
using System;
using System.Threading.Tasks;
using Android.Gms.Location;
using Android.OS;
using AndroidX.Core.Content;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// The device's position from the fused location provider. A move at least as far as the monitoring threshold's
    /// smallest displacement is announced through LocationChanged and a LocationChangedMessage. While the user's settings
    /// override the location, the override is the position and moves of the device are not announced.
    /// </summary>
    public class LocationService : ILocationService
    {
        /// <summary>
        /// Mean Earth radius in miles, the scale of the haversine distance.
        /// </summary>
        private const double EarthRadiusMiles = 3958.8;

        private readonly object sync = new object();
        private readonly UpdatesCallback callback;
        private FusedLocationProviderClient client;
        private GeoPointModel lastLocation;
        /// <summary>
        /// The point moves are measured from; it advances only when a move is reported, so small
        /// steps add up until together they cross the threshold.
        /// </summary>
        private GeoPointModel lastReportedLocation;
        /// <summary>
        /// Keeps updates from being requested twice for the same callback.
        /// </summary>
        private bool receivingUpdates;

        public LocationService()
        {
            // One callback instance for the life of the service, so RemoveLocationUpdatesAsync
            // unregisters the same object that was registered.
            callback = new UpdatesCallback(this);
            MonitoringThreshold = new LocationThresholdFactory().Balanced;
        }

        public event EventHandler<LocationChangedEventArgs> LocationChanged;

        public LocationMonitoringThresholds MonitoringThreshold { get; set; }

        public void Connect()
        {
            FusedLocationProviderClient connected;
            // Repeat calls return while a client exists; Disconnect clears it so the next Connect
            // makes a new one.
            lock (sync)
            {
                if (client != null)
                {
                    return;
                }

                client = LocationServices.GetFusedLocationProviderClient(Application.Context);
                connected = client;
            }

            if (HasLocationPermission)
            {
                // Seeds the position from the provider's cached fix; a failed or empty result
                // leaves the fields as they are, and an already reported point is kept.
                connected.GetLastLocationAsync().ContinueWith(t =>
                {
                    if (t.Status == TaskStatus.RanToCompletion && t.Result != null)
                    {
                        lock (sync)
                        {
                            lastLocation = ToGeoPoint(t.Result);
                            lastReportedLocation = lastReportedLocation ?? lastLocation;
                        }
                    }
                }, TaskContinuationOptions.ExecuteSynchronously);
            }
        }

        public void Disconnect()
        {
            StopLocationUpdates();
            lock (sync)
            {
                client = null;
            }
        }

        public bool StartLocationUpdates()
        {
            if (!HasLocationPermission)
            {
                return false;
            }

            Connect();

            FusedLocationProviderClient connected;
            lock (sync)
            {
                if (receivingUpdates)
                {
                    return true;
                }

                receivingUpdates = true;
                connected = client;
            }

            var threshold = MonitoringThreshold ?? new LocationThresholdFactory().Balanced;
            // Minutes become milliseconds with a floor of one minute: IntervalMinutes of 0 or 1
            // gives 60000, and the fastest interval is half that, 30000.
            var intervalMilliseconds = Math.Max(1, threshold.IntervalMinutes) * 60000L;
            var request = LocationRequest.Create()
                .SetPriority(threshold.LocationRequest)
                .SetInterval(intervalMilliseconds)
                .SetFastestInterval(intervalMilliseconds / 2);

            // The request is not awaited, so true means updates were asked for, not that the
            // provider accepted them.
            connected.RequestLocationUpdatesAsync(request, callback, Looper.MainLooper).LogExceptions();
            return true;
        }

        public void RestartLocationUpdates(LocationMonitoringThresholds monitoringThreshold = null)
        {
            if (monitoringThreshold != null)
            {
                MonitoringThreshold = monitoringThreshold;
            }

            // Stopping first clears the receiving flag; otherwise StartLocationUpdates would
            // return early and the new threshold would never reach the provider.
            StopLocationUpdates();
            StartLocationUpdates();
        }

        public void StopLocationUpdates()
        {
            FusedLocationProviderClient connected;
            lock (sync)
            {
                // With no client there is nothing to unregister, but the flag is still cleared so
                // a later start goes through.
                if (!receivingUpdates || client == null)
                {
                    receivingUpdates = false;
                    return;
                }

                receivingUpdates = false;
                connected = client;
            }

            connected.RemoveLocationUpdatesAsync(callback).LogExceptions();
        }

        public GeoPointModel GetLastLocation()
        {
            // A configured override wins over any device fix, including before the first fix
            // arrives.
            var overrideLocation = OverrideLocation;
            if (overrideLocation != null)
            {
                return overrideLocation;
            }

            lock (sync)
            {
                return lastLocation;
            }
        }

        public void Dispose()
        {
            Disconnect();
        }

        private void OnLocation(Android.Locations.Location location)
        {
            var point = ToGeoPoint(location);
            bool moved;
            lock (sync)
            {
                lastLocation = point;
                // A null threshold means zero miles, so every update counts as a move; with
                // Balanced's 0.1 mile, a fix 0.05 miles from the last reported point is stored but
                // not announced.
                var displacement = (double)(MonitoringThreshold?.SmallestDisplacementMiles ?? 0m);
                moved = lastReportedLocation == null || DistanceInMiles(lastReportedLocation, point) >= displacement;
                if (moved)
                {
                    lastReportedLocation = point;
                }
            }

            // The reported point advances even while an override is on, so moves made then are not
            // replayed when it is turned off.
            if (!moved || OverrideLocation != null)
            {
                return;
            }

            // Listeners are called outside the lock, on the thread that delivered the update;
            // StartLocationUpdates registers with the main looper.
            LocationChanged?.Invoke(this, new LocationChangedEventArgs(point));
            ServiceLocator.Get<ITinyMessengerHub>()?.PublishAsync(new LocationChangedMessage(this, point));
        }

        private static bool HasLocationPermission =>
            ContextCompat.CheckSelfPermission(Application.Context, Android.Manifest.Permission.AccessFineLocation) == Android.Content.PM.Permission.Granted;

        private static GeoPointModel OverrideLocation
        {
            get
            {
                if (!AuthContext.HasSettings)
                {
                    return null;
                }

                var settings = AuthContext.Settings;
                if (!settings.AmbientOverrideLocation || !settings.AmbientOverrideLocationLatitude.HasValue || !settings.AmbientOverrideLocationLongitude.HasValue)
                {
                    return null;
                }

                return new GeoPointModel
                {
                    Latitude = settings.AmbientOverrideLocationLatitude.Value,
                    Longitude = settings.AmbientOverrideLocationLongitude.Value
                };
            }
        }

        private static GeoPointModel ToGeoPoint(Android.Locations.Location location)
        {
            return new GeoPointModel
            {
                Latitude = (decimal)location.Latitude,
                Longitude = (decimal)location.Longitude
            };
        }

        private static double DistanceInMiles(GeoPointModel from, GeoPointModel to)
        {
            var fromLatitude = ToRadians(from.Latitude);
            var toLatitude = ToRadians(to.Latitude);
            var deltaLatitude = toLatitude - fromLatitude;
            var deltaLongitude = ToRadians(to.Longitude) - ToRadians(from.Longitude);

            var a = Math.Sin(deltaLatitude / 2) * Math.Sin(deltaLatitude / 2)
                + Math.Cos(fromLatitude) * Math.Cos(toLatitude) * Math.Sin(deltaLongitude / 2) * Math.Sin(deltaLongitude / 2);
            // Haversine distance; Min clamps rounding that could push the square root just above 1
            // and make Asin return NaN. One degree of latitude gives about 69.1 miles.
            return 2 * EarthRadiusMiles * Math.Asin(Math.Min(1d, Math.Sqrt(a)));
        }

        private static double ToRadians(decimal degrees)
        {
            return (double)degrees * Math.PI / 180d;
        }

        private class UpdatesCallback : LocationCallback
        {
            private readonly LocationService service;

            public UpdatesCallback(LocationService service)
            {
                this.service = service;
            }

            public override void OnLocationResult(LocationResult result)
            {
                var location = result?.LastLocation;
                if (location != null)
                {
                    service.OnLocation(location);
                }
            }
        }
    }
}
