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
    }
}
