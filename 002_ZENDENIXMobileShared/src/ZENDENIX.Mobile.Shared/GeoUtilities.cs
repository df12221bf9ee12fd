using System;
using System.Collections.Generic;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Shared;

public static class GeoUtilities
{
    /// <summary>
    /// These bounds are in radians (±π/2 and ±π) because they are compared with the radian values
    /// computed below.
    /// </summary>
    private static decimal MinimumLatitude = -NumberExtensions.DegreesToRadians(90);
    private static decimal MaximumLatitude = NumberExtensions.DegreesToRadians(90);
    private static decimal MinimumLongitude = -NumberExtensions.DegreesToRadians(180);
    private static decimal MaximumLongitude = NumberExtensions.DegreesToRadians(180);

    // Earth radius in kilometers.
    private static readonly decimal earthRadius = new decimal(637101, 0, 0, false, 2);

    /// <summary>
    /// Rerturns the geographic rectangle that encloses the distance specified
    /// and that is centered by the geo point.
    /// </summary>
    /// <param name="geoPoint"> This GeoPointModel </param>
    /// <param name="distanceInKm"> Distance measured in kilometers </param>
    public static GeoRectangleModel GetBoundingRectangle(this GeoPointModel geoPoint, decimal distanceInKm)
    {
        // Zero is allowed and gives a rectangle whose corners both sit on the point.
        if (distanceInKm < 0)
        {
            throw new ArgumentException("Distance cannot be less than 0.");
        }

        // Calculate latitude bounds
        decimal angularDistance = distanceInKm / earthRadius;
        // Example: 10 km over the 6371.01 km radius gives an angular distance of about 0.00157
        // rad, which is about 0.09°.
        decimal latRadians = NumberExtensions.DegreesToRadians(geoPoint.Latitude);
        decimal lonRadians = NumberExtensions.DegreesToRadians(geoPoint.Longitude);

        decimal minLat = latRadians - angularDistance;
        decimal maxLat = latRadians + angularDistance;

        decimal minLon;
        decimal maxLon;

        // The comparisons are strict, so a box that reaches a pole exactly takes the else branch.
        // Once a pole lies inside the box, every longitude is inside it too.
        if (minLat > MinimumLatitude && maxLat < MaximumLatitude)
        {
            // Calculate longitude bounds without 180th meridian wraparound.
            decimal deltaLon = (decimal)Math.Asin(Math.Sin((double)angularDistance) / Math.Cos((double)latRadians));
            // The longitude half-width grows as the parallel shortens. At the equator it equals
            // the angular distance; at 60° latitude it is about twice as large.
            minLon = lonRadians - deltaLon;

            if (minLon < MinimumLongitude)
            {
                // Past the antimeridian the bound wraps to the other side, leaving the west
                // longitude greater than the east. Example: 179.95° ± 0.09° gives west 179.86° and
                // east -179.96°.
                minLon += 2 * (decimal)Math.PI;
            }

            maxLon = lonRadians + deltaLon;

            if (maxLon > MaximumLongitude)
            {
                maxLon -= 2 * (decimal)Math.PI;
            }
        }
        else
        {
            // Use extreme limits of the universe.
            minLat = Math.Max(minLat, MinimumLatitude);
            // Clamped to the poles so the latitudes stay within ±90°.
            maxLat = Math.Min(maxLat, MaximumLatitude);
            minLon = MinimumLongitude;
            maxLon = MaximumLongitude;
        }

        // The SouthWest setter fills the south and west sides and the NorthEast setter fills the
        // north and east sides, so together they set all four.
        var outResult = new GeoRectangleModel();

        //write data back into outResult
        outResult.SouthWestCorner(new GeoPointModel
        {
            Latitude = NumberExtensions.RadiansToDegrees(minLat),
            Longitude = NumberExtensions.RadiansToDegrees(minLon),
        });

        outResult.NorthEastCorner(new GeoPointModel
        {
            Latitude = NumberExtensions.RadiansToDegrees(maxLat),
            Longitude = NumberExtensions.RadiansToDegrees(maxLon),
        });

        return outResult;
    }

    /// <summary>
    /// Determine if the GeoPointModel is empty
    /// </summary>
    public static bool IsEmpty(this GeoPointModel geoPoint)
    {
        // A real point at 0° latitude, 0° longitude also counts as empty.
        return geoPoint.Latitude == 0 && geoPoint.Longitude == 0;
    }

    /// <summary>
    /// Compare GeoPointModel to another
    /// </summary>
    public static int CompareTo(this GeoPointModel geoPoint, GeoPointModel other)
    {
        // Compare longitudes first since point quadrants are measured
        // from longitude axis and iteration may compare delta longitude first.
        int longitudeResult = Math.Sign(geoPoint.Longitude - other.Longitude);
        // Points are ordered by longitude first and then by latitude. Only the sign is returned,
        // so the result is always -1, 0 or 1.
        if (longitudeResult != 0)
        {
            return longitudeResult;
        }

        // Compare latitudes only if longitudes are the same.
        return Math.Sign(geoPoint.Latitude - other.Latitude);
    }

    /// <summary>
    /// Both axes must differ by strictly less than 0.001°, which is about 111 m of latitude. A null
    /// other point is never close.
    /// </summary>
    public static bool IsCloseTo(this GeoPointModel geoPoint, GeoPointModel other)
    {
        if (other == null)
        {
            return false;
        }

        const decimal GeoLocationDifferenceThreshold = 0.001M;

        return Math.Abs(geoPoint.Latitude - other.Latitude) < GeoLocationDifferenceThreshold &&
               Math.Abs(geoPoint.Longitude - other.Longitude) < GeoLocationDifferenceThreshold;
    }

    /// <summary>
    /// Five points: the ring runs clockwise from the north-east corner, with the first point
    /// repeated at the end to close it.
    /// </summary>
    public static GeoPolygonModel FromRectangle(this GeoRectangleModel rectangle)
    {
        var polygon = new GeoPolygonModel();
        polygon.Points = new List<GeoPointModel>();
        polygon.Points.Add(rectangle.NorthEastCorner());
        polygon.Points.Add(rectangle.SouthEastCorner());
        polygon.Points.Add(rectangle.SouthWestCorner());
        polygon.Points.Add(rectangle.NorthWestCorner());
        polygon.Points.Add(rectangle.NorthEastCorner());
        return polygon;
    }

    /// <summary>
    /// The points are copied into a new list, so the caller's list is left unchanged. Fewer than 3
    /// points are copied as they are, with no closing point added.
    /// </summary>
    public static GeoPolygonModel FromPolygon(this List<GeoPointModel> polygon)
    {
        var polygonModel = new GeoPolygonModel();
        polygonModel.Points = new();
        polygonModel.Points.AddRange(polygon);

        if (polygonModel.Points.Count >= 3 && polygonModel.Points[0] != polygonModel.Points[^1])
        {
            polygonModel.Points.Add(polygonModel.Points[0]);
        }

        return polygonModel;
    }

    /// <summary>
    /// Convert a list of lists of points to a list of polygon view models.
    /// </summary>
    public static List<GeoPolygonModel> FromPolygons(this List<List<GeoPointModel>> polygons)
    {
        // Yields one polygon per input list, in the same order.
        var polygonModels = new List<GeoPolygonModel>();

        foreach (var polygon in polygons)
        {
            polygonModels.Add(FromPolygon(polygon));
        }

        return polygonModels;
    }

    /// <summary>
    /// Calculates a point of the Northwest corner of the rectangle
    /// </summary>
    /// <param name="rectangle">This rectangle</param>
    public static GeoPointModel NorthWestCorner(this GeoRectangleModel rectangle)
    {
        // Each corner getter builds a new point, so changing the returned point leaves the
        // rectangle unchanged.
        var corner = new GeoPointModel();
        corner.Latitude = rectangle.NorthLatitude;
        corner.Longitude = rectangle.WestLongitude;
        return corner;
    }

    /// <summary>
    /// Set the corner to the northwest corner.
    /// </summary>
    public static void NorthWestCorner(this GeoRectangleModel rectangle, GeoPointModel value)
    {
        // Each corner setter writes only two of the four sides. Setting two opposite corners fully
        // defines the rectangle.
        rectangle.WestLongitude = value.Longitude;
        rectangle.NorthLatitude = value.Latitude;
    }

    /// <summary>
    /// Calculates a point of the Northeast corner of the rectangle
    /// </summary>
    /// <param name="rectangle">This rectangle</param>
    public static GeoPointModel NorthEastCorner(this GeoRectangleModel rectangle)
    {
        var corner = new GeoPointModel();
        corner.Latitude = rectangle.NorthLatitude;
        corner.Longitude = rectangle.EastLongitude;
        return corner;
    }

    /// <summary>
    /// Set the corner to the northeast corner.
    /// </summary>
    public static void NorthEastCorner(this GeoRectangleModel rectangle, GeoPointModel value)
    {
        rectangle.EastLongitude = value.Longitude;
        rectangle.NorthLatitude = value.Latitude;
    }

    /// <summary>
    /// Calculates a point of the Southeast corner of the rectangle
    /// </summary>
    /// <param name="rectangle">This rectangle</param>
    public static GeoPointModel SouthEastCorner(this GeoRectangleModel rectangle)
    {
        var corner = new GeoPointModel();
        corner.Latitude = rectangle.SouthLatitude;
        corner.Longitude = rectangle.EastLongitude;
        return corner;
    }

    /// <summary>
    /// Set the corner to the southeast corner.
    /// </summary>
    public static void SouthEastCorner(this GeoRectangleModel rectangle, GeoPointModel value)
    {
        rectangle.EastLongitude = value.Longitude;
        rectangle.SouthLatitude = value.Latitude;
    }

    /// <summary>
    /// Calculates a point of the Southwest corner of the rectangle
    /// </summary>
    /// <param name="rectangle">This rectangle</param>
    public static GeoPointModel SouthWestCorner(this GeoRectangleModel rectangle)
    {
        var corner = new GeoPointModel();
        corner.Latitude = rectangle.SouthLatitude;
        corner.Longitude = rectangle.WestLongitude;
        return corner;
    }

    /// <summary>
    /// Set the corner to the southwest corner.
    /// </summary>
    public static void SouthWestCorner(this GeoRectangleModel rectangle, GeoPointModel value)
    {
        rectangle.WestLongitude = value.Longitude;
        rectangle.SouthLatitude = value.Latitude;
    }

    /// <summary>
    /// Calculates a point in the center of the rectangle.  This is not the centroid.
    /// </summary>
    public static GeoPointModel Center(this GeoRectangleModel rectangle)
    {
        // This is the plain arithmetic midpoint of the sides. Example: north 10 and south 0 give
        // latitude 5.
        decimal latitude = rectangle.NorthLatitude + (rectangle.SouthLatitude - rectangle.NorthLatitude) / 2;
        decimal longitude = rectangle.WestLongitude + (rectangle.EastLongitude - rectangle.WestLongitude) / 2;
        return new GeoPointModel { Latitude = latitude, Longitude = longitude };
    }

    /// <summary>
    /// Determine if the rectangle contains the centroid of the point.
    /// </summary>
    /// <param name="rectangle">This rectangle</param>
    /// <param name="pt">The point of the centroid.</param>
    public static bool ContainsCentroid(this GeoRectangleModel rectangle, GeoPointModel pt)
    {
        if (pt == null)
        {
            return false;
        }

        // All four sides are inclusive, so a point lying on an edge counts as inside. A null point
        // is never contained.
        return pt.Latitude >= rectangle.SouthWestCorner().Latitude && pt.Latitude <= rectangle.NorthEastCorner().Latitude
            && pt.Longitude >= rectangle.SouthWestCorner().Longitude && pt.Longitude <= rectangle.NorthEastCorner().Longitude;
    }
}
