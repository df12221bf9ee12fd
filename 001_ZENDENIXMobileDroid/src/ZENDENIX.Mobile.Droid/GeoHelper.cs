/*
 * Launches external map navigation to a destination and provides spherical-earth geometry.
 * TryOpenNavigation tries three intents in turn: a turn-by-turn navigation URI, then a geo URI
 * labelled with the address, then a web maps URL with source and destination. Each step falls
 * through on ActivityNotFoundException. HaversineLength returns a great-circle distance in
 * kilometres, and GetPointsAroundCircle builds a closed ring of points at a radius given in miles.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.Net;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using Uri = Android.Net.Uri;

namespace ZENDENIX.Mobile.Droid
{
    public static class GeoHelper
    {
        public static bool TryOpenNavigation(GeoPointModel source, GeoPointModel destination, string address)
        {
            // A null destination counts as handled and opens nothing.
            if (destination == null) return true;

            var intent = CreateNavigationIntent(destination.Latitude, destination.Longitude);

            try
            {
                ApplicationContext.Activity.StartActivity(intent);

                return true;
            }
            catch (ActivityNotFoundException)
            {
                intent = CreateGeoIntent(destination.Latitude, destination.Longitude, address);

                try
                {
                    ApplicationContext.Activity.StartActivity(intent);

                    return true;
                }
                catch (ActivityNotFoundException)
                {
                    // A missing source becomes 0,0 in the start address.
                    intent = CreateMapsIntent(source?.Latitude ?? 0, source?.Longitude ?? 0, destination.Latitude, destination.Longitude);

                    try
                    {
                        ApplicationContext.Activity.StartActivity(intent);

                        return true;
                    }
                    catch (ActivityNotFoundException)
                    {
                        // Returns false only when none of the three intents finds an app to handle
                        // it; other exceptions from StartActivity propagate.
                        return false;
                    }
                }
            }
        }

        private static Intent CreateNavigationIntent(decimal latitude, decimal longitude)
        {
            // Invariant formatting keeps a dot as the decimal separator in every culture, because
            // a comma would break the coordinate pair.
            var uri = Uri.Parse(FormattableString.Invariant($"google.navigation:q={latitude},{longitude}"));
            
            return new Intent(Intent.ActionView, uri);
        }

        private static Intent CreateGeoIntent(decimal latitude, decimal longitude, string address)
        {
            // Only the address is URI-encoded; it becomes the label in parentheses after the
            // coordinates.
            var uri = Uri.Parse(FormattableString.Invariant($"geo:0,0?q={latitude},{longitude} ({Uri.Encode(address)})"));
            
            return new Intent(Intent.ActionView, uri);
        }

        private static Intent CreateMapsIntent(decimal sourceLatitude, decimal sourceLongitude, decimal destinationLatitude, decimal destinationLongitude)
        {
            var uri = Uri.Parse(FormattableString.Invariant($"http://maps.google.com/maps?t=m&saddr={sourceLatitude},{sourceLongitude}&daddr={destinationLatitude},{destinationLongitude}"));
            
            return new Intent(Intent.ActionView, uri);
        }

        public static decimal HaversineLength(LatLng first, LatLng second)
        {
            // Mean earth radius, so the result is in kilometres.
            const int earthRadiusInKilometers = 6371;

            var dLat = ((double)second.Latitude - (double)first.Latitude).DegreesToRadians();
            var dLon = ((double) second.Longitude - (double) first.Longitude).DegreesToRadians();

            var a =
                Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                Math.Cos(((double)first.Latitude).DegreesToRadians()) * Math.Cos(((double)second.Latitude).DegreesToRadians()) *
                Math.Sin(dLon / 2) * Math.Sin(dLon / 2);

            // Min clamps rounding that would push the root above 1 and make Asin return NaN.
            // Example: two points one degree of latitude apart give dLat 0.017453 rad, a 7.615e-5,
            // c 0.017453 and about 111.19 km.
            var c = 2 * Math.Asin(Math.Min(1, Math.Sqrt(a)));

            var d = (decimal) c * (decimal) earthRadiusInKilometers;
            return d;
        }

        public static List<GeoPointModel> GetPointsAroundCircle(GeoPointModel center, decimal radiusInMiles)
        {
            var result = new List<GeoPointModel>();
            var centerLatitude = (double)center.Latitude.DegreesToRadians();
            var centerLongitude = (double)center.Longitude.DegreesToRadians();
            // Mean earth radius in miles, to match the radius unit. dByR is the angular radius in
            // radians; for example, 10 miles gives about 0.002526 rad, or about 0.145 degrees.
            double earthRadiusInMiles = 3959;
            double dByR = (double)radiusInMiles / earthRadiusInMiles;

            // The inclusive bound gives 361 points; bearings 0 and 360 coincide, so the ring ends
            // on its first point.
            for (var i = 0; i <= 360; i++)
            {
                var angle = (double)i.DegreesToRadians();
                // Destination-point formula: the latitude reached after travelling dByR from the
                // center at this bearing, where bearing 0 points north.
                var latitude = Math.Asin(Math.Sin(centerLatitude) * Math.Cos(dByR) + Math.Cos(centerLatitude) * Math.Sin(dByR) * Math.Cos(angle));

                var longitude = centerLongitude + Math.Atan2(Math.Sin(angle) * Math.Sin(dByR) * Math.Cos(centerLatitude), Math.Cos(dByR) - Math.Sin(centerLatitude) * Math.Sin(latitude));

                result.Add(new GeoPointModel
                {
                    Latitude = ((decimal)latitude).RadiansToDegrees(),
                    Longitude = ((decimal)longitude).RadiansToDegrees()
                });
            }

            return result;
        }
    }
}
