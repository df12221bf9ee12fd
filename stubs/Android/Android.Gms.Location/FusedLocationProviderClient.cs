// Stand-in for Android.Gms.Location FusedLocationProviderClient, LocationCallback and LocationResult
// (Xamarin.GooglePlayServices.Location). The device's position is the static CurrentLocation, set by
// the host (`geo LAT LNG`); each change reaches the registered callbacks through the UI queue.
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;

namespace Android.Gms.Location
{
    public partial class FusedLocationProviderClient : Java.Lang.Object
    {
        private static readonly object Gate = new object();
        private static readonly List<LocationCallback> Callbacks = new List<LocationCallback>();
        private static Android.Locations.Location current;

        public FusedLocationProviderClient(Context context) { Context = context; }

        public Context Context { get; }

        // The device's position, null until the host sets one.
        public static Android.Locations.Location CurrentLocation
        {
            get
            {
                lock (Gate)
                {
                    return current;
                }
            }
        }

        // Host: move the device. Registered callbacks hear of it through the UI queue.
        public static void SetCurrentLocation(double latitude, double longitude)
        {
            var location = new Android.Locations.Location("fused")
            {
                Latitude = latitude,
                Longitude = longitude
            };
            LocationCallback[] callbacks;
            lock (Gate)
            {
                current = location;
                callbacks = Callbacks.ToArray();
            }
            foreach (var callback in callbacks)
            {
                Deliver(callback, location);
            }
        }

        public virtual Task<Android.Locations.Location> GetLastLocationAsync() => Task.FromResult(CurrentLocation);

        public virtual Task RequestLocationUpdatesAsync(LocationRequest request, LocationCallback callback)
            => RequestLocationUpdatesAsync(request, callback, Looper.MainLooper);

        /// <summary>
        /// This stub ignores the request's priority and intervals and the looper. Callbacks get the
        /// current position at once, if there is one, and then each change the host makes, always
        /// through the UI queue. Android paces updates by the request and calls back on the given
        /// looper.
        /// </summary>
        public virtual Task RequestLocationUpdatesAsync(LocationRequest request, LocationCallback callback, Looper looper)
        {
            Android.Locations.Location location;
            lock (Gate)
            {
                if (!Callbacks.Contains(callback))
                {
                    Callbacks.Add(callback);
                }
                location = current;
            }
            if (location != null)
            {
                Deliver(callback, location);
            }
            return Task.CompletedTask;
        }

        public virtual Task RemoveLocationUpdatesAsync(LocationCallback callback)
        {
            lock (Gate)
            {
                Callbacks.Remove(callback);
            }
            return Task.CompletedTask;
        }

        private static void Deliver(LocationCallback callback, Android.Locations.Location location)
        {
            var result = new LocationResult(new List<Android.Locations.Location> { location });
            UiQueue.Post(() =>
            {
                bool registered;
                lock (Gate)
                {
                    registered = Callbacks.Contains(callback);
                }
                if (registered)
                {
                    callback.OnLocationResult(result);
                }
            });
        }
    }

    public partial class LocationCallback : Java.Lang.Object
    {
        public virtual void OnLocationResult(LocationResult result) { }
    }

    public sealed partial class LocationResult : Java.Lang.Object
    {
        internal LocationResult(IList<Android.Locations.Location> locations) { Locations = locations; }

        public IList<Android.Locations.Location> Locations { get; }
        public Android.Locations.Location LastLocation => Locations.Count == 0 ? null : Locations[Locations.Count - 1];
    }
}
