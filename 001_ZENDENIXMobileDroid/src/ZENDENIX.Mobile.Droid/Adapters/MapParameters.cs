/*
 * Constants for map behaviour: animation durations, zoom thresholds, distances and padding. Sizes
 * given in dips are converted to pixels through Lazy wrappers, so ScreenHelper.DpToPixels runs
 * once, on first access, and the result is reused.
 */
using System;
namespace ZENDENIX.Mobile.Droid.Adapters
{
    public static class MapParameters
    {
        public const int DefaultMapPaddingDips = 25;
        public const int MapMovementAnimationTimeMs = 1500;
        public const int MapBearingAnimationTimeMs = 500;

        /// <summary>
        /// Measured in degrees of latitude or longitude; bounds that span less than this are
        /// widened when markers are fitted.
        /// </summary>
        public const double MaximumZoomCoefficient = 0.005;
        public const int HighlightScreenWidthFraction = 15;

        public const int MaximumOffMarketCount = 200;

        /// <summary>
        /// Off-market queries and parcel boundaries need zoom at or above 17, while Requery refuses
        /// zoom at or below MinimumQueryZoomLevel (10).
        /// </summary>
        public const float MinimumOffMarketZoomLevel = 17f;
        public const float MinimumQueryZoomLevel = 10f;
        public const float MinimimMapDrawZoomLevel = 12f;

        public const int DrawPolygonAutoCloseDistanceDips = 120;
        public const int DrawingStartBulletWidthFraction = 25;

        public const int ToleranceDistanceDips = 5;
        public const int PolylineBufferDistanceDips = 40;

        /// <summary>
        /// ToCenter uses this to size the bounding rectangle around a centered location.
        /// </summary>
        public const decimal DefaultBoundingBoxDistanceKm = 4.02M;

        static Lazy<int> defaultMapPaddingPixels = new Lazy<int>(() => ScreenHelper.DpToPixels(DefaultMapPaddingDips));
        public static int DefaultMapPaddingPixels => defaultMapPaddingPixels.Value;

        static Lazy<int> drawPolygonAutoCloseDistancePixels = new Lazy<int>(() => ScreenHelper.DpToPixels(DrawPolygonAutoCloseDistanceDips));
        public static int DrawPolygonAutoCloseDistancePixels => drawPolygonAutoCloseDistancePixels.Value;
        
        static Lazy<int> toleranceDistancePixels = new Lazy<int>(() => ScreenHelper.DpToPixels(ToleranceDistanceDips));
        public static int ToleranceDistancePixels => toleranceDistancePixels.Value;

        static Lazy<int> polylineBufferDistancePixels = new Lazy<int>(() => ScreenHelper.DpToPixels(PolylineBufferDistanceDips));
        public static int PolylineBufferDistancePixels => polylineBufferDistancePixels.Value;
    }
}
