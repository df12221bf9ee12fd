// Stand-in for Android.Gms.Maps.Model.LatLngBounds and its Builder (Xamarin.GooglePlayServices.Maps).
using System;
using System.Globalization;

namespace Android.Gms.Maps.Model
{
    public sealed partial class LatLngBounds : Java.Lang.Object
    {
        public LatLngBounds(LatLng southwest, LatLng northeast)
        {
            if (southwest == null || northeast == null)
            {
                throw new ArgumentNullException(southwest == null ? nameof(southwest) : nameof(northeast));
            }
            if (northeast.Latitude < southwest.Latitude)
            {
                throw new Java.Lang.IllegalArgumentException(string.Format(CultureInfo.InvariantCulture,
                    "southern latitude exceeds northern latitude ({0} > {1})", southwest.Latitude, northeast.Latitude));
            }
            Southwest = new LatLng(southwest.Latitude, southwest.Longitude);
            Northeast = new LatLng(northeast.Latitude, northeast.Longitude);
        }

        public LatLng Southwest { get; }
        public LatLng Northeast { get; }

        public LatLng Center
        {
            get
            {
                var latitude = (Southwest.Latitude + Northeast.Latitude) / 2.0;
                var west = Southwest.Longitude;
                var east = Northeast.Longitude;
                var longitude = west <= east ? (east + west) / 2.0 : (east + 360.0 + west) / 2.0;
                return new LatLng(latitude, longitude);
            }
        }

        public bool Contains(LatLng point)
        {
            if (point == null || point.Latitude < Southwest.Latitude || point.Latitude > Northeast.Latitude)
            {
                return false;
            }
            var west = Southwest.Longitude;
            var east = Northeast.Longitude;
            return west <= east
                ? point.Longitude >= west && point.Longitude <= east
                : point.Longitude >= west || point.Longitude <= east;
        }

        public override bool Equals(object obj)
        {
            return obj is LatLngBounds other && Southwest.Equals(other.Southwest) && Northeast.Equals(other.Northeast);
        }

        public override int GetHashCode() => HashCode.Combine(Southwest, Northeast);

        public override string ToString() => "LatLngBounds{southwest=" + Southwest + ", northeast=" + Northeast + "}";

        public sealed partial class Builder : Java.Lang.Object
        {
            private double south = double.PositiveInfinity;
            private double north = double.NegativeInfinity;
            private double west = double.NaN;
            private double east = double.NaN;

            public Builder Include(LatLng point)
            {
                south = Math.Min(south, point.Latitude);
                north = Math.Max(north, point.Latitude);
                var longitude = point.Longitude;
                if (double.IsNaN(west))
                {
                    west = longitude;
                    east = longitude;
                }
                else if (!ContainsLongitude(longitude))
                {
                    if (Mod360(west - longitude) < Mod360(longitude - east))
                    {
                        west = longitude;
                    }
                    else
                    {
                        east = longitude;
                    }
                }
                return this;
            }

            public LatLngBounds Build()
            {
                if (double.IsNaN(west))
                {
                    throw new Java.Lang.IllegalStateException("no included points");
                }
                return new LatLngBounds(new LatLng(south, west), new LatLng(north, east));
            }

            private bool ContainsLongitude(double longitude)
            {
                return west <= east ? west <= longitude && longitude <= east : west <= longitude || longitude <= east;
            }

            private static double Mod360(double value) => ((value % 360.0) + 360.0) % 360.0;
        }
    }
}
