/*
 * Moves the map camera for other code: rotating to a bearing, fitting markers and search-area
 * polygons, centering on a point, placing a point near the top, or jumping to a position or zoom.
 * Every camera change is posted to the UI thread, and most first check that the map and its Java
 * handle are still valid. Fitting collects coordinates in a LatLngBounds builder, widens very
 * small bounds to a minimum span, and turns the result into a camera update with the default
 * padding.
 */
using System;
using System.Linq;
using Android.App;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using ZENDENIX.Mobile.Shared;
using static ZENDENIX.Mobile.Shared.CommonEnums;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class MapMovementManager
    {
        readonly MapAdapterBundle adapterBundle;
        readonly ILoggingService logService;

        public MapMovementManager(MapAdapterBundle adapterBundle)
        {
            this.adapterBundle = adapterBundle;
            logService = ServiceLocator.Get<ILoggingService>();
        }

        public void AnimateToBearing(float bearing)
        {
            ApplicationContext.Activity.RunOnUi(() =>
            {
                if (adapterBundle.Map != null && adapterBundle.Map.Handle.IsValid())
                {
                    // Copies the current camera position, changes only its bearing, and animates
                    // over 500 ms.
                    using (CameraPosition.Builder cameraPositionBuilder = new CameraPosition.Builder(adapterBundle.Map.CameraPosition).Bearing(bearing))
                    {
                        try
                        {
                            adapterBundle.Map.AnimateCamera(CameraUpdateFactory.NewCameraPosition(cameraPositionBuilder.Build()), MapParameters.MapBearingAnimationTimeMs, null);
                        }
                        catch (Java.Lang.IllegalStateException)
                        {
                            // An IllegalStateException from the map abandons the rotation
                            // silently.
                            return;
                        }
                    }
                }
            });
        }

        public void AnimateToBounds(bool ignoreMinimumZoom = false)
        {
            var markerManager = adapterBundle.Plugin.MarkerManager;
            var geoPolygons = adapterBundle.Plugin.GeoPolygons;
            // Returns without touching the camera when there are neither markers nor polygons.
            if(markerManager.MarkerCount == 0)
            {
                if(geoPolygons == null || !geoPolygons.Any())
                    return;
            }
            
            ApplicationContext.Activity.RunOnUi(() =>
            {
                // GetNewViewExtent can return null. The markers are still replotted, but the
                // camera moves only when an update exists.
                using (CameraUpdate cameraUpdate = GetNewViewExtent(markerManager, geoPolygons, ignoreMinimumZoom))
                {
                    markerManager.PlotCurrentLocation(adapterBundle.CurrentLocation);
                    markerManager.PlotHighlight();

                    if (adapterBundle.Map != null && adapterBundle.Map.Handle.IsValid() && cameraUpdate != null)
                    {
                        logService.Log(LogLevel.Info, $"Animating to marker bounds.");
                        try
                        {
                            adapterBundle.Map.AnimateCamera(cameraUpdate, MapParameters.MapMovementAnimationTimeMs, null);
                        }
                        catch (Java.Lang.IllegalStateException)
                        {
                            return;
                        }
                    }
                }
            });
        }

        CameraUpdate GetNewViewExtent(MapMarkerManagerBase markerManager, System.Collections.Generic.List<GeoPolygonModel> geoPolygons, bool ignoreMinimumZoom)
        {
            var builder = new LatLngBounds.Builder();
            // Polygon points count only while the search-area polygon is shown; marker coordinates
            // are always added.
            var isPolygonLocationsPresent = markerManager.ShowSearchAreaPolygon && geoPolygons != null && geoPolygons.Any();
            if (isPolygonLocationsPresent)
            {
                builder = new LatLngBounds.Builder();
                foreach (var polygon in geoPolygons)
                {
                    foreach (var point in polygon.Points)
                    {
                        using(LatLng polygonCoordinate = point.ToLatLng())
                        {
                            builder.Include(polygonCoordinate);
                        }
                    }
                }
            }
            foreach (LatLng markerCoordinate in markerManager.MarkerCoordinates)
                builder.Include(markerCoordinate);

            try
            {
                // With no polygon points and no markers there is nothing to fit, so null is
                // returned.
                if (isPolygonLocationsPresent || markerManager.MarkerCoordinates.Any())
                {
                    // Example: a single marker gives zero-size bounds, which
                    // AdjustNewViewExtentBoundsForMinimumZoom widens to a small area before the
                    // padded update is made.
                    using(LatLngBounds newBounds = AdjustNewViewExtentBoundsForMinimumZoom(builder.Build(), ignoreMinimumZoom))
                    {
                        return CameraUpdateFactory.NewLatLngBounds(newBounds, MapParameters.DefaultMapPaddingPixels);
                    }
                }
                else
                {
                    return null;
                }
            }
            catch (Java.Lang.IllegalStateException)
            {
                return null;
            }
            finally
            {
                // The builder is disposed on every path, including the null returns.
                if(builder != null)
                    builder.Dispose();
            }
        }

        /// <summary>
        /// Widens bounds that span less than MaximumZoomCoefficient degrees so that fitting them
        /// does not zoom in too far; with ignoreMinimumZoom the bounds come back unchanged.
        /// </summary>
        LatLngBounds AdjustNewViewExtentBoundsForMinimumZoom(LatLngBounds bounds, bool ignoreMinimumZoom)
        {
            if (ignoreMinimumZoom) return bounds;

            LatLng southWest = bounds.Southwest;
            LatLng northEast = bounds.Northeast;
            double extentHeight = Math.Abs(southWest.Latitude - northEast.Latitude);
            double extentWidth = Math.Abs(southWest.Longitude - northEast.Longitude);

            double maxZoomCoefficient = MapParameters.MaximumZoomCoefficient;
            // Only one axis is widened: latitude when the height is short, otherwise longitude
            // when the width is. Example: a height of 0.001 with a coefficient of 0.005 moves each
            // edge by 0.005 - 0.0005 = 0.0045, giving a height of 0.010.
            if (extentHeight < maxZoomCoefficient)
            {
                southWest.Latitude = southWest.Latitude - (maxZoomCoefficient - extentHeight / 2);
                northEast.Latitude = northEast.Latitude + (maxZoomCoefficient - extentHeight / 2);
                bounds = new LatLngBounds(southWest, northEast);
            }
            else if (extentWidth < maxZoomCoefficient)
            {
                southWest.Longitude = southWest.Longitude - (maxZoomCoefficient - extentWidth / 2);
                northEast.Longitude = northEast.Longitude + (maxZoomCoefficient - extentWidth / 2);
                bounds = new LatLngBounds(southWest, northEast);
            }

            return bounds;
        }

        public void ToCenter(GeoPointModel location, bool maintainZoomLevel = false)
        {
            ApplicationContext.Activity.RunOnUi(() =>
            {
                if (adapterBundle.Map.Handle.IsValid() && adapterBundle.Map.CameraPosition.Handle.IsValid())
                {
                    // Unless the zoom is to be kept, the camera fits a rectangle built with
                    // DefaultBoundingBoxDistanceKm (4.02 km) around the location instead of just
                    // panning.
                    if (!maintainZoomLevel)
                    {
                        var geoBounds = GeoUtilities.GetBoundingRectangle(location, MapParameters.DefaultBoundingBoxDistanceKm);

                        using (var southWest = new LatLng((double)GeoUtilities.SouthWestCorner(geoBounds).Latitude, (double)GeoUtilities.SouthWestCorner(geoBounds).Longitude))
                        using (var northEast = new LatLng((double)GeoUtilities.NorthEastCorner(geoBounds).Latitude, (double)GeoUtilities.NorthEastCorner(geoBounds).Longitude))
                        using (var bounds = new LatLngBounds(southWest, northEast))
                        {
                            var cameraPosition = adapterBundle.Map.CameraPosition;

                            logService.Log(LogLevel.Info, $"Centering map with default bounding box size.");
                            using(var cameraUpdate = CameraUpdateFactory.NewLatLngBounds(bounds, MapParameters.DefaultMapPaddingPixels))
                            {
                                adapterBundle.Map.AnimateCamera(cameraUpdate, MapParameters.MapMovementAnimationTimeMs, null);
                                // Returns so the pan-only update below is not issued as well.
                                return;
                            }
                        }
                    }

                    // Pan only: NewLatLng keeps the current zoom.
                    using (var latLng = location.ToLatLng())
                    using (var cameraUpdate = CameraUpdateFactory.NewLatLng(latLng))
                        adapterBundle.Map.AnimateCamera(cameraUpdate, MapParameters.MapMovementAnimationTimeMs, null);
                }
            });
        }

        public void ToTop(GeoPointModel location, bool animated = false)
        {
            ApplicationContext.Activity.RunOnUi(() =>
            {
                // Runs only when the projection handle is valid, because the offset depends on the
                // visible region.
                if (adapterBundle.Map.Projection.Handle.IsValid())
                {
                    var rectangle = adapterBundle.Map.Projection.VisibleRegion.ToGeoRectangleModel();
                    var height = rectangle.NorthLatitude - rectangle.SouthLatitude;
                    // Moves the camera center south of the location by 0.36 of the visible height,
                    // which places the location above center. Example: a visible height of 0.01
                    // degrees puts the center 0.0036 degrees south, so the location sits 14% of
                    // the height below the top edge.
                    var newLat = location.Latitude - height * 0.36M;
                    var newLng = location.Longitude;

                    using (var latLng = new LatLng((double)newLat, (double)newLng))
                    using (var cameraUpdate = CameraUpdateFactory.NewLatLng(latLng))
                    {
                        if (animated)
                            adapterBundle.Map.AnimateCamera(cameraUpdate, MapParameters.MapMovementAnimationTimeMs, null);
                        else
                            adapterBundle.Map.MoveCamera(cameraUpdate);
                    }
                }
            });
        }

        public void ToPosition(GeoPointModel center, bool animated = false)
        {
            if (center == null) return;

            using (var centerCoordinate = center.ToLatLng())
            {
                // A bare point is shown at a fixed zoom of 10.
                CameraUpdate cameraUpdate = CameraUpdateFactory.NewLatLngZoom(centerCoordinate, 10f);
                ToPosition(cameraUpdate, animated);
            }
        }

        public void ToPosition(LatLngBounds bounds, bool animated = false)
        {
            // Fits the bounds with no padding.
            CameraUpdate cameraUpdate = CameraUpdateFactory.NewLatLngBounds(bounds, 0);
            ToPosition(cameraUpdate, animated);
        }

        public void ToPosition(CameraPosition position, bool animated = false)
        {
            CameraUpdate cameraUpdate = CameraUpdateFactory.NewCameraPosition(position);
            ToPosition(cameraUpdate, animated);
        }

        /// <summary>
        /// Every ToPosition overload ends here. The update is disposed after use whether or not the
        /// map was valid.
        /// </summary>
        public void ToPosition(CameraUpdate update, bool animated = false)
        {
            logService.Log(LogLevel.Info, $"Moving map camera position.");
            ApplicationContext.Activity.RunOnUi(() =>
            {
                if (adapterBundle.Map != null && adapterBundle.Map.Handle.IsValid())
                {
                    // Either animates over 1500 ms or moves instantly.
                    if (animated)
                        adapterBundle.Map.AnimateCamera(update, MapParameters.MapMovementAnimationTimeMs, null);
                    else
                        adapterBundle.Map.MoveCamera(update);
                }
                update.Dispose();
            });
        }

        public void ToZoom(double zoom)
        {
            ApplicationContext.Activity.RunOnUi(() =>
            {
                // Keeps the current target and animates only the zoom, using the map's default
                // duration.
                using (var cameraUpdate = CameraUpdateFactory.NewLatLngZoom(adapterBundle.Map.CameraPosition.Target, (float)zoom))
                {
                    adapterBundle.Map.AnimateCamera(cameraUpdate);
                }
            });
        }
    }
}
