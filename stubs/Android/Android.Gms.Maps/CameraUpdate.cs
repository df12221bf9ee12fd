// Stand-in for Android.Gms.Maps.CameraUpdate and CameraUpdateFactory (Xamarin.GooglePlayServices.Maps).
// An update is a rule that turns the map's current camera and view size into the new camera.
using System;
using Android.Gms.Maps.Model;

namespace Android.Gms.Maps
{
    public sealed partial class CameraUpdate : Java.Lang.Object
    {
        private readonly Func<CameraPosition, int, int, CameraPosition> apply;

        internal CameraUpdate(Func<CameraPosition, int, int, CameraPosition> apply)
        {
            this.apply = apply;
        }

        internal CameraPosition ApplyTo(CameraPosition current, int width, int height) => apply(current, width, height);
    }

    public sealed partial class CameraUpdateFactory : Java.Lang.Object
    {
        /// <summary>
        /// These factories work at any time here, while the library's throw until the maps API has
        /// been initialized.
        /// </summary>
        public static CameraUpdate NewLatLng(LatLng latLng)
        {
            var target = Copy(latLng);
            return new CameraUpdate((current, w, h) => new CameraPosition(target, current.Zoom, current.Tilt, current.Bearing));
        }

        public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom)
        {
            var target = Copy(latLng);
            return new CameraUpdate((current, w, h) => new CameraPosition(target, Mercator.ClampZoom(zoom), current.Tilt, current.Bearing));
        }

        public static CameraUpdate NewCameraPosition(CameraPosition cameraPosition)
        {
            var position = cameraPosition;
            return new CameraUpdate((current, w, h) => new CameraPosition(position.Target, Mercator.ClampZoom(position.Zoom), position.Tilt, position.Bearing));
        }

        public static CameraUpdate NewLatLngBounds(LatLngBounds bounds, int padding)
        {
            var copy = new LatLngBounds(bounds.Southwest, bounds.Northeast);
            // This uses the map's view size when applied, and that size falls back to a default
            // when the view has none. The library's two-argument form throws IllegalStateException
            // when the map has not yet been laid out.
            return new CameraUpdate((current, w, h) => Mercator.Fit(copy, w, h, padding));
        }

        public static CameraUpdate NewLatLngBounds(LatLngBounds bounds, int width, int height, int padding)
        {
            var copy = new LatLngBounds(bounds.Southwest, bounds.Northeast);
            return new CameraUpdate((current, w, h) => Mercator.Fit(copy, width, height, padding));
        }

        private static LatLng Copy(LatLng value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }
            return new LatLng(value.Latitude, value.Longitude);
        }
    }
}
