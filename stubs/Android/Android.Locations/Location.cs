// Stand-in for Android.Locations.Location and LocationManager (Mono.Android).
// Where the device is comes from the host (Android.Gms.Location.FusedLocationProviderClient, `geo` on the Device).
namespace Android.Locations
{
    public partial class Location : Java.Lang.Object
    {
        public Location(string provider)
        {
            Provider = provider;
        }

        public string Provider { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }

        public override string ToString() => "Location[" + Provider + " " + Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + "]";
    }

    // Location services are switched on: both providers answer as enabled.
    public partial class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";

        public LocationManager() { }

        /// <summary>
        /// True for gps and network always; Android follows device settings.
        /// </summary>
        public virtual bool IsProviderEnabled(string provider) => provider == GpsProvider || provider == NetworkProvider;
    }
}
