// Stand-in for Android.Gms.Maps.Model.StreetViewPanoramaLocation and StreetViewPanoramaCamera (Xamarin.GooglePlayServices.Maps).
namespace Android.Gms.Maps.Model
{
    public partial class StreetViewPanoramaLocation : Java.Lang.Object
    {
        public StreetViewPanoramaLocation(LatLng position, string panoId)
        {
            Position = position;
            PanoId = panoId;
        }

        public LatLng Position { get; }
        public string PanoId { get; }

        public override string ToString() => "StreetViewPanoramaLocation{" + PanoId + ", " + Position + "}";
    }

    public partial class StreetViewPanoramaCamera : Java.Lang.Object
    {
        /// <summary>
        /// Unlike the library, this stub does not check the tilt, whose constructor rejects a tilt
        /// outside -90 to 90.
        /// </summary>
        public StreetViewPanoramaCamera(float zoom, float tilt, float bearing)
        {
            Zoom = zoom;
            Tilt = tilt;
            Bearing = ((bearing % 360f) + 360f) % 360f;
        }

        public float Zoom { get; }
        public float Tilt { get; }
        public float Bearing { get; }

        public sealed partial class Builder : Java.Lang.Object
        {
            private float zoom;
            private float tilt;
            private float bearing;

            public Builder() { }

            public Builder(StreetViewPanoramaCamera previous)
            {
                zoom = previous.Zoom;
                tilt = previous.Tilt;
                bearing = previous.Bearing;
            }

            public Builder Zoom(float value) { zoom = value; return this; }
            public Builder Tilt(float value) { tilt = value; return this; }
            public Builder Bearing(float value) { bearing = value; return this; }

            public StreetViewPanoramaCamera Build() => new StreetViewPanoramaCamera(zoom, tilt, bearing);
        }
    }
}
