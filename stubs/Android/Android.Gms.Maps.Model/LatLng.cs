// Stand-in for Android.Gms.Maps.Model.LatLng (Xamarin.GooglePlayServices.Maps).
using System;
using System.Globalization;

namespace Android.Gms.Maps.Model
{
    public sealed partial class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude)
        {
            Latitude = Math.Max(-90.0, Math.Min(90.0, latitude));
            Longitude = longitude >= -180.0 && longitude < 180.0 ? longitude : ((longitude - 180.0) % 360.0 + 360.0) % 360.0 - 180.0;
        }

        /// <summary>
        /// These can be set here, unlike the library's read-only pair, and a value set this way
        /// skips the clamping and wrapping done above.
        /// </summary>
        public double Latitude { get; set; }
        public double Longitude { get; set; }

        public override bool Equals(object obj)
        {
            return obj is LatLng other && Latitude.Equals(other.Latitude) && Longitude.Equals(other.Longitude);
        }

        public override int GetHashCode() => HashCode.Combine(Latitude, Longitude);

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "lat/lng: ({0},{1})", Latitude, Longitude);
        }
    }
}
