// Stand-in for Android.Gms.Maps.Model.CameraPosition and its Builder (Xamarin.GooglePlayServices.Maps).
using System;
using System.Globalization;

namespace Android.Gms.Maps.Model
{
    public sealed partial class CameraPosition : Java.Lang.Object
    {
        /// <summary>
        /// Unlike the library, this stub does not check the tilt, whose constructor rejects a tilt
        /// outside 0 to 90. A null target here gives ArgumentNullException, where the library
        /// throws Java's NullPointerException.
        /// </summary>
        public CameraPosition(LatLng target, float zoom, float tilt, float bearing)
        {
            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }
            Target = new LatLng(target.Latitude, target.Longitude);
            Zoom = zoom;
            Tilt = tilt;
            Bearing = ((bearing % 360f) + 360f) % 360f;
        }

        public LatLng Target { get; }
        public float Zoom { get; }
        public float Tilt { get; }
        public float Bearing { get; }

        public override bool Equals(object obj)
        {
            return obj is CameraPosition other && Target.Equals(other.Target) && Zoom.Equals(other.Zoom)
                && Tilt.Equals(other.Tilt) && Bearing.Equals(other.Bearing);
        }

        public override int GetHashCode() => HashCode.Combine(Target, Zoom, Tilt, Bearing);

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "CameraPosition{{target={0}, zoom={1}, tilt={2}, bearing={3}}}", Target, Zoom, Tilt, Bearing);
        }

        public sealed partial class Builder : Java.Lang.Object
        {
            private LatLng target;
            private float zoom;
            private float tilt;
            private float bearing;

            public Builder() { }

            public Builder(CameraPosition previous)
            {
                target = previous.Target;
                zoom = previous.Zoom;
                tilt = previous.Tilt;
                bearing = previous.Bearing;
            }

            public Builder Target(LatLng value) { target = value; return this; }
            public Builder Zoom(float value) { zoom = value; return this; }
            public Builder Tilt(float value) { tilt = value; return this; }
            public Builder Bearing(float value) { bearing = value; return this; }

            public CameraPosition Build() => new CameraPosition(target, zoom, tilt, bearing);
        }
    }
}
