/*
 * Converts between the SDK's decimal GeoPointModel and the double-based LatLng and Android
 * Location types, and builds a ring of points around a center for drawing a circle on a map. The
 * conversions cast each coordinate directly, with no rounding or range checks. The ring builder
 * works in radians internally and returns its points in degrees.
 */
using System;
using System.Collections.Generic;
using Android.Gms.Maps.Model;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid
{
    public static class GeographyExtensions
    {
        public static LatLng ToLatLng(this GeoPointModel geoPointModel)
        {
            return new LatLng((double) geoPointModel.Latitude, (double) geoPointModel.Longitude);
        }

        public static GeoPointModel ToGeoPointModel(this LatLng latLng)
        {
            return new GeoPointModel {Latitude = (decimal) latLng.Latitude, Longitude = (decimal) latLng.Longitude};
        }

        public static GeoPointModel ToGeoPointModel(this Android.Locations.Location location)
        {
            return new GeoPointModel { Latitude = (decimal) location.Latitude, Longitude = (decimal) location.Longitude };
        }

        /// <summary>
        /// The points of a circle of the given radius around the point
        /// </summary>
        public static List<GeoPointModel> CreateCircleByRadiusInMiles(this GeoPointModel center, decimal radiusInMiles)
        {
            const double earthRadiusMiles = 3958.8;
            const int pointCount = 36;
            // Radius as an angle at the earth's center, in radians; e.g. 1 mile gives 1 / 3958.8 ≈
            // 0.000253 rad, about 0.0145 degrees.
            var angularDistance = (double) radiusInMiles / earthRadiusMiles;
            var latitude = (double) center.Latitude * Math.PI / 180d;
            var longitude = (double) center.Longitude * Math.PI / 180d;

            var circle = new List<GeoPointModel>();
            for (var i = 0; i < pointCount; i++)
            {
                // Bearings step 10 degrees clockwise from north, so i = 0 is due north and i = 9
                // due east; the first point is not repeated at the end, so the ring is open.
                var bearing = 2d * Math.PI * i / pointCount;
                var pointLatitude = Math.Asin(Math.Sin(latitude) * Math.Cos(angularDistance) + Math.Cos(latitude) * Math.Sin(angularDistance) * Math.Cos(bearing));
                var pointLongitude = longitude + Math.Atan2(Math.Sin(bearing) * Math.Sin(angularDistance) * Math.Cos(latitude),
                    Math.Cos(angularDistance) - Math.Sin(latitude) * Math.Sin(pointLatitude));

                circle.Add(new GeoPointModel
                {
                    Latitude = (decimal) (pointLatitude * 180d / Math.PI),
                    Longitude = (decimal) (pointLongitude * 180d / Math.PI)
                });
            }

            return circle;
        }
    }
}
