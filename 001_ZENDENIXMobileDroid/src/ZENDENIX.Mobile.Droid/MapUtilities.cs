/*
 * Map helpers: a Street View metadata lookup over HTTP using the maps key from the app's manifest,
 * a great-circle bearing, and grouping of search results that share a coordinate. The lookup reads
 * the key from the application's meta-data on every call and builds its query with invariant
 * culture so decimal points stay dots. Bearing and grouping are pure computations over
 * GeoPointModel values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Android.Content.PM;
using Newtonsoft.Json;
using Xamarin.Android.Net;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid
{
    public static class MapUtilities
    {
        private const string MapsApiKeyName = "com.google.android.geo.API_KEY";
        /// <summary>
        /// Search radius passed as the radius parameter of the metadata query.
        /// </summary>
        private const int StreetViewSearchRadiusMeters = 50;

        /// <summary>
        /// Google's answer on whether a street view panorama is near a location.
        /// </summary>
        public class StreetViewMetadata
        {
            [JsonProperty("status")]
            public string Status { get; set; }

            [JsonIgnore]
            public bool IsAvailable => Status == "OK";
        }

        /// <summary>
        /// Asks the Street View metadata service whether there is a panorama near the location.
        /// </summary>
        public static async Task<QueryResponse<StreetViewMetadata>> GetStreetViewImageAvailability(GeoPointModel location, CancellationToken cancellationToken)
        {
            if (location == null)
            {
                return null;
            }

            // Starts as OK with empty metadata, so with no API key the caller gets an unavailable
            // result rather than an error.
            var response = new QueryResponse<StreetViewMetadata>(HttpStatusCode.OK) { Response = new StreetViewMetadata() };
            var apiKey = GetMapsApiKey();
            if (string.IsNullOrEmpty(apiKey))
            {
                return response;
            }

            var url = string.Format(CultureInfo.InvariantCulture,
                "https://maps.googleapis.com/maps/api/streetview/metadata?location={0},{1}&radius={2}&key={3}",
                location.Latitude, location.Longitude, StreetViewSearchRadiusMeters, Uri.EscapeDataString(apiKey));

            using (var client = new HttpClient(new AndroidMessageHandler()))
            {
                var message = await client.GetAsync(url, cancellationToken);
                // A failed HTTP status is copied through while Response keeps its empty metadata,
                // so IsAvailable stays false.
                response.StatusCode = message.StatusCode;
                if (message.IsSuccessStatusCode)
                {
                    var json = await message.Content.ReadAsStringAsync();
                    response.Response = JsonConvert.DeserializeObject<StreetViewMetadata>(json) ?? new StreetViewMetadata();
                }
            }

            return response;
        }

        /// <summary>
        /// The initial bearing, in degrees from north (-180 to 180), of the great circle from one point to another.
        /// </summary>
        public static double ComputeHeading(GeoPointModel from, GeoPointModel to)
        {
            var fromLatitude = ToRadians(from.Latitude);
            var toLatitude = ToRadians(to.Latitude);
            var deltaLongitude = ToRadians(to.Longitude) - ToRadians(from.Longitude);

            var heading = Math.Atan2(
                Math.Sin(deltaLongitude) * Math.Cos(toLatitude),
                Math.Cos(fromLatitude) * Math.Sin(toLatitude) - Math.Sin(fromLatitude) * Math.Cos(toLatitude) * Math.Cos(deltaLongitude));

            var degrees = heading * 180d / Math.PI;
            // Atan2 yields (-180, 180], and exactly 180 is mapped to -180. Example: from (0,0) to
            // (0,1) the second Atan2 argument is 0 and the first is positive, giving 90, due east.
            return degrees >= 180d ? degrees - 360d : degrees;
        }

        /// <summary>
        /// The properties grouped by the spot they stand on (one map marker each), in the order they came.
        /// </summary>
        public static List<PropertyGroup> GetGroupedList(List<PropertySearchResultView> properties)
        {
            var groups = new List<PropertyGroup>();
            if (properties == null)
            {
                return groups;
            }

            // The key is the exact latitude and longitude pair, so properties only slightly apart
            // get separate groups; null entries and null centroids are skipped.
            var bySpot = new Dictionary<(decimal, decimal), PropertyGroup>();
            foreach (var property in properties.Where(p => p?.Centroid != null))
            {
                var spot = (property.Centroid.Latitude, property.Centroid.Longitude);
                if (bySpot.TryGetValue(spot, out var group))
                {
                    group.Items.Add(property);
                    continue;
                }

                // A new group's rectangle is the single point of its first property.
                group = PropertyGroup.WithProperty(property, new GeoRectangleModel
                {
                    WestLongitude = property.Centroid.Longitude,
                    EastLongitude = property.Centroid.Longitude,
                    NorthLatitude = property.Centroid.Latitude,
                    SouthLatitude = property.Centroid.Latitude
                });
                bySpot.Add(spot, group);
                // Groups are appended when first seen, keeping input order.
                groups.Add(group);
            }

            return groups;
        }

        private static double ToRadians(decimal degrees)
        {
            return (double)degrees * Math.PI / 180d;
        }

        private static string GetMapsApiKey()
        {
            var context = Application.Context;
            // The key comes from a meta-data entry in the manifest; missing meta-data yields null,
            // which the Street View lookup treats as no key.
            var info = context.PackageManager.GetApplicationInfo(context.PackageName, PackageInfoFlags.MetaData);
            return info?.MetaData?.GetString(MapsApiKeyName);
        }
    }
}
