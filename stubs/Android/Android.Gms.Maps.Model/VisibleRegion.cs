// Stand-in for Android.Gms.Maps.Model.VisibleRegion (Xamarin.GooglePlayServices.Maps).
namespace Android.Gms.Maps.Model
{
    public sealed partial class VisibleRegion : Java.Lang.Object
    {
        public VisibleRegion(LatLng nearLeft, LatLng nearRight, LatLng farLeft, LatLng farRight, LatLngBounds latLngBounds)
        {
            NearLeft = nearLeft;
            NearRight = nearRight;
            FarLeft = farLeft;
            FarRight = farRight;
            LatLngBounds = latLngBounds;
        }

        public LatLng NearLeft { get; }
        public LatLng NearRight { get; }
        public LatLng FarLeft { get; }
        public LatLng FarRight { get; }
        public LatLngBounds LatLngBounds { get; }

        public override string ToString() => "VisibleRegion{" + LatLngBounds + "}";
    }
}
