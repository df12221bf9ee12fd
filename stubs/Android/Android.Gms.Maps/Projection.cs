// Stand-in for Android.Gms.Maps.Projection (Xamarin.GooglePlayServices.Maps): Web Mercator over the
// map's camera and view size (256 px tiles, bearing honoured, tilt ignored).
using System;
using Android.Gms.Maps.Model;

namespace Android.Gms.Maps
{
    public sealed partial class Projection : Java.Lang.Object
    {
        private readonly CameraPosition camera;
        private readonly int width;
        private readonly int height;

        internal Projection(CameraPosition camera, int width, int height)
        {
            this.camera = camera;
            this.width = width;
            this.height = height;
        }

        public VisibleRegion VisibleRegion
        {
            get
            {
                // Tilt is ignored, so the far edge is as wide as the near edge, whereas on Android
                // a tilted camera widens the far edge.
                var farLeft = FromScreen(0, 0);
                var farRight = FromScreen(width, 0);
                var nearLeft = FromScreen(0, height);
                var nearRight = FromScreen(width, height);
                var bounds = new LatLngBounds.Builder()
                    .Include(farLeft).Include(farRight).Include(nearLeft).Include(nearRight)
                    .Build();
                return new VisibleRegion(nearLeft, nearRight, farLeft, farRight, bounds);
            }
        }

        public LatLng FromScreenLocation(Android.Graphics.Point point) => FromScreen(point.X, point.Y);

        public Android.Graphics.Point ToScreenLocation(LatLng location)
        {
            var size = Mercator.WorldSize(camera.Zoom);
            var centerX = Mercator.X(camera.Target.Longitude) * size;
            var centerY = Mercator.Y(camera.Target.Latitude) * size;
            var dxWorld = Mercator.X(location.Longitude) * size - centerX;
            if (dxWorld > size / 2)
            {
                dxWorld -= size;
            }
            else if (dxWorld < -size / 2)
            {
                dxWorld += size;
            }
            var dyWorld = Mercator.Y(location.Latitude) * size - centerY;
            var bearing = camera.Bearing * Math.PI / 180.0;
            var dx = dxWorld * Math.Cos(bearing) + dyWorld * Math.Sin(bearing);
            var dy = -dxWorld * Math.Sin(bearing) + dyWorld * Math.Cos(bearing);
            return new Android.Graphics.Point((int)Math.Round(width / 2.0 + dx), (int)Math.Round(height / 2.0 + dy));
        }

        private LatLng FromScreen(double x, double y)
        {
            var size = Mercator.WorldSize(camera.Zoom);
            var dx = x - width / 2.0;
            var dy = y - height / 2.0;
            var bearing = camera.Bearing * Math.PI / 180.0;
            var worldX = Mercator.X(camera.Target.Longitude) * size + dx * Math.Cos(bearing) - dy * Math.Sin(bearing);
            var worldY = Mercator.Y(camera.Target.Latitude) * size + dx * Math.Sin(bearing) + dy * Math.Cos(bearing);
            return new LatLng(Mercator.Latitude(worldY / size), Mercator.Longitude(worldX / size));
        }
    }

    internal static partial class Mercator
    {
        public const float MinZoom = 2f;
        public const float MaxZoom = 21f;

        public static double WorldSize(float zoom) => 256.0 * Math.Pow(2.0, zoom);

        public static float ClampZoom(float zoom) => Math.Max(MinZoom, Math.Min(MaxZoom, zoom));

        // Fractions of the world (0..1) from the west edge and from the north edge.
        public static double X(double longitude) => (longitude + 180.0) / 360.0;

        public static double Y(double latitude)
        {
            var sin = Math.Sin(latitude * Math.PI / 180.0);
            sin = Math.Max(-0.9999, Math.Min(0.9999, sin));
            return 0.5 - Math.Log((1 + sin) / (1 - sin)) / (4 * Math.PI);
        }

        public static double Longitude(double x)
        {
            var longitude = x * 360.0 - 180.0;
            return ((longitude + 180.0) % 360.0 + 360.0) % 360.0 - 180.0;
        }

        public static double Latitude(double y)
        {
            var n = Math.PI - 2.0 * Math.PI * y;
            return 180.0 / Math.PI * Math.Atan(Math.Sinh(n));
        }

        // The camera that shows the bounds inside a width x height box less padding on each side.
        public static CameraPosition Fit(LatLngBounds bounds, int width, int height, int padding)
        {
            var west = bounds.Southwest.Longitude;
            var east = bounds.Northeast.Longitude;
            var lngSpan = east - west;
            if (lngSpan < 0)
            {
                lngSpan += 360.0;
            }
            var north = Y(bounds.Northeast.Latitude);
            var south = Y(bounds.Southwest.Latitude);
            var xFraction = lngSpan / 360.0;
            var yFraction = south - north;
            var availableWidth = Math.Max(1, width - 2 * padding);
            var availableHeight = Math.Max(1, height - 2 * padding);
            var zoomX = xFraction > 0 ? Math.Log(availableWidth / (256.0 * xFraction), 2) : MaxZoom;
            var zoomY = yFraction > 0 ? Math.Log(availableHeight / (256.0 * yFraction), 2) : MaxZoom;
            var zoom = ClampZoom((float)Math.Min(zoomX, zoomY));
            var center = new LatLng(Latitude((north + south) / 2.0), west + lngSpan / 2.0);
            return new CameraPosition(center, zoom, 0f, 0f);
        }
    }
}
