/*
 * Decides whether the app can read the device location and, when it cannot, walks the user through
 * fixing it. CanGetLocation checks an ambient override setting, then the fine-location permission,
 * then whether the GPS or network provider is on, in that order. GetCurrentLocation and the prompt
 * methods are gated on that check. When providers are off, the prompt asks Google Play services to
 * resolve the location settings and falls back to the system settings screen. The last good fix is
 * kept in a static property.
 */
using System;
using Android;
using Android.App;
using Android.Content;
using Android.Gms.Common.Apis;
using Android.Gms.Location;
using Android.Locations;
using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Shared;
using static ZENDENIX.Mobile.Shared.CommonEnums;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid
{
    public static class GpsHelper
    {
        /// <summary>
        /// Request code passed to StartResolutionForResult; the activity's OnActivityResult sees
        /// this value when the settings dialog closes.
        /// </summary>
        public const int REQUEST_LOCATION_SERVICES = 1;

        /// <summary>
        /// Static, so it stays set for the life of the process: only the first
        /// PromptIfNoLocationOnce call can show any UI.
        /// </summary>
        private static bool prompted;

        public static bool CanGetLocation
        {
            get
            {
                // An override short-circuits everything, so neither the permission nor the
                // providers are queried.
                if (HasOverrideLocation) return true;

                // Always check permissions first, as calling location services
                // without permissions can cause a fatal error
                if (!HasPermissions) return false;

                // Location services must be on to retrieve coordinates
                if (!HasLocationServicesEnabled) return false;

                return true;
            }
        }

        /// <summary>
        /// Read on every access, so a change to the setting takes effect on the next check.
        /// </summary>
        public static bool HasOverrideLocation => AuthContext.Settings.AmbientOverrideLocation;

        public static bool HasPermissions
        {
            get
            {
                var activity = ApplicationContext.Activity;

                // With no current activity there is nothing to check against, so the answer is
                // false rather than an exception.
                if (activity == null) return false;

                // Passes 0 and false here, while PromptIfNoLocation passes true and, optionally, a
                // rationale string.
                return activity.CheckPermissions(Manifest.Permission.AccessFineLocation,
                    PermissionRequestCodes.GetLocation, 0, false);
            }
        }

        public static bool HasLocationServicesEnabled
        {
            get
            {
                var activity = ApplicationContext.Activity;

                if (activity == null) return false;

                var locationManager = (LocationManager)activity.GetSystemService(Context.LocationService);

                // Either provider is enough: for example, GPS off but network on still yields
                // true.
                var gpsEnabled = locationManager.IsProviderEnabled(LocationManager.GpsProvider);
                var networkEnabled = locationManager.IsProviderEnabled(LocationManager.NetworkProvider);

                ServiceLocator.Get<ILoggingService>()
                    .Log(LogLevel.Debug, $"HasLocationServicesEnabled, gpsEnabled: {gpsEnabled}, networkEnabled: {networkEnabled}");

                return gpsEnabled || networkEnabled;
            }
        }

        /// <summary>
        /// Updated only by GetCurrentLocation and only with a non-null location, so it holds the
        /// last successful fix.
        /// </summary>
        public static GeoPointModel CachedLocation { get; set; }

        /// <summary>
        /// Returns null without querying the location service when CanGetLocation is false.
        /// toastError controls only the user-facing messages, not the logging or the rethrow.
        /// </summary>
        public static GeoPointModel GetCurrentLocation(bool toastError = true)
        {
            if (!CanGetLocation)
            {
                // Prompts without the permission rationale string, and the prompt's result is
                // ignored.
                if (toastError) PromptIfNoLocation(showPermissionDialog: false);

                return null;
            }

            try
            {
                var location = ServiceLocator.Get<ILocationService>().GetLastLocation();

                // A null from the service leaves the previous CachedLocation untouched.
                if (location == null && toastError)
                    TaskActionsDroid.ToastError("Could not find your current location");
                else if (location != null) CachedLocation = location;

                return location;
            }
            catch (Exception exc)
            {
                ServiceLocator.Get<ILoggingService>()
                    .Log(LogLevel.Debug, $"GetCurrentLocation, failure: {exc}");

                if (toastError) TaskActionsDroid.ToastError("Error retrieving your current location");

                // The exception still reaches the caller after it has been logged and toasted.
                throw;
            }
        }

        /// <summary>
        /// The first call prompts with the rationale string; every later call only reports
        /// CanGetLocation.
        /// </summary>
        public static bool PromptIfNoLocationOnce(Activity context = null)
        {
            if (!prompted)
            {
                prompted = true;
                return PromptIfNoLocation(context, true);
            }

            return CanGetLocation;
        }

        public static bool PromptIfNoLocation(Activity context = null, bool showPermissionDialog = false)
        {
            // Falls back to the current activity when no context is given.
            context = context ?? ApplicationContext.Activity;

            // Always return true if we have an emulated location override
            if (HasOverrideLocation) return true;

            // Without the permission this returns false. With showPermissionDialog set, the
            // location rationale string resource is passed; otherwise 0 is passed.
            if (!context.CheckPermissions(Manifest.Permission.AccessFineLocation,
                PermissionRequestCodes.GetLocation,
                showPermissionDialog ? Resource.String.permission_location_rationale : 0, true))
                return false;

            // The permission is granted but both providers are off. This starts the asynchronous
            // settings prompt and returns false at once, because its outcome arrives later through
            // the callback or OnActivityResult.
            if (!HasLocationServicesEnabled)
            {
                LocationServicesPrompt();
                return false;
            }

            return CanGetLocation;
        }

        public static float CachedDeclination { get; set; }

        private static void LocationServicesPrompt()
        {
            var context = ApplicationContext.Activity;

            // A Play services client built just for this one settings check.
            var googleApiClient = new GoogleApiClient.Builder(context)
                .AddApi(LocationServices.API)
                .Build();

            googleApiClient.Connect();

            // High accuracy, with a 10000 ms interval and a 5000 ms fastest interval, describes
            // the location settings the check requires.
            var request = LocationRequest.Create();
            request.SetPriority(LocationRequest.PriorityHighAccuracy);
            request.SetInterval(10000);
            request.SetFastestInterval(5000);

            var builder = new LocationSettingsRequest.Builder()
                .AddLocationRequest(request);

            builder.SetAlwaysShow(true); //this is the key ingredient

            var result = LocationServices.SettingsApi.CheckLocationSettings(googleApiClient, builder.Build());

            // The callback runs when the settings check completes, which is after
            // PromptIfNoLocation has already returned false.
            result.SetResultCallback<LocationSettingsResult>(callback =>
            {
                switch (callback.Status.StatusCode)
                {
                    case LocationSettingsStatusCodes.Success:

                        // The current settings already satisfy the request, so location updates
                        // are restarted.
                        ServiceLocator.Get<ILocationService>().RestartLocationUpdates();

                        break;

                    case LocationSettingsStatusCodes.ResolutionRequired:

                        try
                        {
                            // Show the dialog by calling StartResolutionForResult(), 
                            // and check the result in onActivityResult().

                            callback.Status.StartResolutionForResult(context, REQUEST_LOCATION_SERVICES);
                        }
                        catch (IntentSender.SendIntentException)
                        {
                            // If the resolution intent cannot be sent, the system location
                            // settings screen is opened instead.
                            ApplicationContext.Activity.StartActivity(new Intent(Android.Provider.Settings.ActionLocationSourceSettings));
                        }

                        break;

                    default:
                        // Any other status, such as settings that cannot be changed, goes straight
                        // to the system location settings screen.
                        ApplicationContext.Activity.StartActivity(new Intent(Android.Provider.Settings.ActionLocationSourceSettings));
                        break;
                }
            });
        }
    }
}
