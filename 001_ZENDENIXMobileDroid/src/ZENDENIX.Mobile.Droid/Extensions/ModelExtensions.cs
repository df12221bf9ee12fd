/*
 * Converts the Google Maps visible region or its lat/lng bounds into a GeoRectangleModel that
 * holds a south-west and a north-east corner point. A null input on either overload returns null
 * instead of throwing.
 */
using Android.Gms.Maps.Model;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace Android.Gms.Maps.Model
{
    public static class ModelExtensions
    {
        public static GeoRectangleModel ToGeoRectangleModel(this VisibleRegion region)
        {
            if (region == null)
                return null;

            // Delegates to the bounds overload, which also returns null if LatLngBounds is null.
            return region.LatLngBounds.ToGeoRectangleModel();
        }

        public static GeoRectangleModel ToGeoRectangleModel(this LatLngBounds bounds)
        {
            if (bounds == null)
                return null;

            var rectangle = new GeoRectangleModel();

            // Each double coordinate is cast to decimal before it is passed to the model, so a
            // south-west corner of (51.5, -0.2) is stored as 51.5m and -0.2m.
            rectangle.SouthWestCorner(new GeoPointModel
            {
                Latitude = (decimal)bounds.Southwest.Latitude,
                Longitude = (decimal)bounds.Southwest.Longitude
            });

            rectangle.NorthEastCorner(new GeoPointModel
            {
                Latitude = (decimal)bounds.Northeast.Latitude,
                Longitude = (decimal)bounds.Northeast.Longitude
            });

            return rectangle;
        }
    }
}
