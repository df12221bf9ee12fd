/*
 * Shows a fixed satellite map of the property in the detail header, centred on its centroid, with
 * a marker and a parcel-boundary overlay. The constructor initializes the Maps SDK and finds the
 * TouchMapView. Display starts setup only while no map has been received, and the asynchronous
 * ready callback configures the map and places the marker. It then requests the overlay image on a
 * background task sized to the map's visible region. Dispose pauses and destroys the map view,
 * releases the map and header view, and drops the bundle.
 */
using System;
using System.Threading.Tasks;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Views;
using ZENDENIX.Mobile.Droid.Controls;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class OverheadViewBuilder
    {
        private View headerView;
        private PropertyDetailsAdapterBundle bundle;
        private PropertyMapMarkerManager markerManager;

        private TouchMapView mapView;
        private GoogleMap map;

        public OverheadViewBuilder(PropertyDetailsAdapterBundle bundle, View headerView)
        {
            this.bundle = bundle;
            this.headerView = headerView;

            // The Maps SDK is initialized before any map object is used, so factory calls such as
            // CameraUpdateFactory work.
            MapsInitializer.Initialize(ApplicationContext.Activity);
            mapView = headerView.FindViewById<TouchMapView>(Resource.Id.PropertyOverheadMap);
        }

        public void Display()
        {
            // The map field is assigned only inside the ready callback, so once the map has
            // arrived later calls do nothing.
            if (map == null)
            {
                SetupMap();
            }
        }

        private void SetupMap()
        {
            var property = bundle.Data.Property;
            var centroid = property.Centroid;

            var readyListener = new MapReadyListener();
            readyListener.MapReady += (s, map) =>
            {
                // If the view is already gone or the property has no centroid, the callback stops
                // without keeping the map.
                if (mapView == null || centroid == null)
                {
                    return;
                }
                readyListener.Dispose();

                this.map = map;
                // Satellite imagery with the toolbar, scrolling and zooming turned off gives a
                // static overhead picture.
                map.MapType = GoogleMap.MapTypeSatellite;
                map.UiSettings.MapToolbarEnabled = false;
                map.UiSettings.ScrollGesturesEnabled = false;
                map.UiSettings.ZoomGesturesEnabled = false;

                markerManager = new PropertyMapMarkerManager(new MapAdapterBundle
                {
                    Map = map,
                    MapView = mapView
                });

                // Moves the camera straight to zoom 19 on the centroid, with no animation; the
                // update object is disposed once applied.
                var cameraUpdate = CameraUpdateFactory.NewLatLngZoom(centroid.ToLatLng(), 19);
                map.MoveCamera(cameraUpdate);
                cameraUpdate.Dispose();

                // Resumes the view after the OnCreate call made before GetMapAsync, completing its
                // lifecycle so the map renders.
                mapView.OnResume();

                var icon = MapIconFactory.Create();
                // Only the placement matters here; the managed marker wrapper, if one was placed,
                // is disposed at once.
                GoogleMapExtensions.TryPlaceMarker(map, property, false, icon, false, out var marker);
                marker?.Dispose();

                // Runs last because it reads the visible region produced by the camera move above.
                UpdateParcelBoundaries();
            };

            if (mapView.Handle.IsValid())
            {
                mapView.OnCreate(null);
                mapView.DisableCustomGetMapAsync = true;
                mapView.GetMapAsync(readyListener);
            }
        }

        private void UpdateParcelBoundaries()
        {
            // A view with zero width has no usable visible region, so no overlay is requested.
            var extent = mapView.Width > 0 ? map.Projection.VisibleRegion.LatLngBounds : null;

            // Size and extent are read here on the calling thread; the background task only uses
            // these captured values.
            var width = mapView.Width;
            var height = mapView.Height;

            if (extent != null)
            {
                TaskActionsDroid.LogExceptions(Task.Run(async () =>
                {
                    try
                    {
                        var extentBounds = extent.ToGeoRectangleModel();
                        var center = extent.Center.ToGeoPointModel();
                        // The request takes the view size in pixels, then the bounds as west,
                        // south, east, north, read from the north-west and south-east corners.
                        var overlayUrl = await ParcelBoundaryUtilities.GetImageUrl(width, height,
                            extentBounds.NorthWestCorner().Longitude,
                            extentBounds.SouthEastCorner().Latitude,
                            extentBounds.SouthEastCorner().Longitude,
                            extentBounds.NorthWestCorner().Latitude,
                            ParcelBoundaryColor.Red,
                            null);
                        // Nothing is plotted when the marker manager is missing or the returned
                        // URL is null or empty.
                        if (markerManager != null && !string.IsNullOrEmpty(overlayUrl))
                        {
                            markerManager.PlotParcelBoundaries(center, overlayUrl);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors are reported inside the task, so a failed request just leaves the
                        // map without an overlay.
                        ex.ProcessError();
                    }
                }));
            }
        }

        public void UpdateVisibility(bool isVisible)
        {
            mapView.IfValid(it => it.Visibility = isVisible ? ViewStates.Visible : ViewStates.Gone);
        }

        public void Reset()
        {
        }

        /// <summary>
        /// The view is paused and destroyed before its wrapper is disposed. The map is cleared and
        /// disposed only while its Java handle is still valid.
        /// </summary>
        public void Dispose()
        {
            if (mapView != null)
            {
                mapView.OnPause();
                mapView.OnDestroy();
                mapView.Dispose();
                mapView = null;
            }
            if (map != null && map.Handle.IsValid())
            {
                map.Clear();
                map.Dispose();
                map = null;
            }
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }

            bundle = null;
        }
    }
}
