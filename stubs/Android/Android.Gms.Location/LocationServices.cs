// Stand-in for Android.Gms.Location LocationServices, LocationRequest and the location-settings API
// (Xamarin.GooglePlayServices.Location). Location settings are always satisfied.
using Android.Content;
using Android.Gms.Common.Apis;

namespace Android.Gms.Location
{
    public sealed partial class LocationServices : Java.Lang.Object
    {
        public static Api API { get; } = new Api("LocationServices.API");

        public static ISettingsApi SettingsApi { get; } = new SettingsApiStandIn();

        public static FusedLocationProviderClient GetFusedLocationProviderClient(Context context) => new FusedLocationProviderClient(context);

        private sealed class SettingsApiStandIn : Java.Lang.Object, ISettingsApi
        {
            public PendingResult CheckLocationSettings(GoogleApiClient client, LocationSettingsRequest locationSettingsRequest)
            {
                // This stub always answers Success, whatever the request, so no resolution dialog
                // is ever needed. Android reports ResolutionRequired when location is off.
                return new PendingResult(new LocationSettingsResult(new Statuses(LocationSettingsStatusCodes.Success)));
            }
        }
    }

    public partial interface ISettingsApi : Android.Runtime.IJavaObject
    {
        PendingResult CheckLocationSettings(GoogleApiClient client, LocationSettingsRequest locationSettingsRequest);
    }

    public sealed partial class LocationRequest : Java.Lang.Object
    {
        public const int PriorityHighAccuracy = 100;
        public const int PriorityBalancedPowerAccuracy = 102;
        public const int PriorityLowPower = 104;
        public const int PriorityNoPower = 105;

        public static LocationRequest Create() => new LocationRequest();

        public int Priority { get; private set; } = PriorityBalancedPowerAccuracy;
        public long Interval { get; private set; } = 3600000;
        public long FastestInterval { get; private set; } = 600000;

        public LocationRequest SetPriority(int priority) { Priority = priority; return this; }
        public LocationRequest SetInterval(long millis) { Interval = millis; return this; }
        public LocationRequest SetFastestInterval(long millis) { FastestInterval = millis; return this; }
    }

    public sealed partial class LocationSettingsRequest : Java.Lang.Object
    {
        private LocationSettingsRequest(bool alwaysShow) { AlwaysShow = alwaysShow; }

        public bool AlwaysShow { get; }

        public sealed partial class Builder : Java.Lang.Object
        {
            private bool alwaysShow;

            /// <summary>
            /// This stub drops the request, whereas Android keeps it for the settings check.
            /// </summary>
            public Builder AddLocationRequest(LocationRequest request) => this;
            public Builder SetAlwaysShow(bool show) { alwaysShow = show; return this; }
            public LocationSettingsRequest Build() => new LocationSettingsRequest(alwaysShow);
        }
    }

    public sealed partial class LocationSettingsResult : Java.Lang.Object, IResult
    {
        public LocationSettingsResult(Statuses status) { Status = status; }
        public Statuses Status { get; }
    }

    public sealed partial class LocationSettingsStatusCodes : CommonStatusCodes
    {
    }
}
