/*
 * Decides when the map has moved enough to offer a new search, and runs that search. Touches mark
 * the user as moving. 300 ms after a finger lifts, the visible center and zoom are compared with a
 * stored baseline, and if they differ the redo-search button fades in. Clicking the button queries
 * the plugin for the visible rectangle and makes that extent the new baseline. Camera changes also
 * replot the location and highlight markers and refresh the parcel-boundary overlay.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Shared;
using static ZENDENIX.Mobile.Shared.CommonEnums;
using ZENDENIX.Mobile.Shared.Sdk;
namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class MapChangeStateManager
    {
        readonly MapAdapterBundle adapterBundle;
        
        /// <summary>
        /// Baseline extent and zoom that CanRequery compares against; set by CaptureLastCameraStats
        /// and by Requery.
        /// </summary>
        LatLngBounds lastExtent;
        float lastZoom;
        /// <summary>
        /// Cancels a pending delayed requery check when a new touch starts.
        /// </summary>
        CancellationTokenSource checkRequeryCancellationSource;

        public MapChangeStateManager(MapAdapter adapter)
        {
            adapterBundle = adapter.Bundle;

            var redoSearchButton = adapterBundle.LayoutView.FindViewById<Button>(Resource.Id.redoSearchButton);
            // Hides the button first. Requery then searches the current camera position, or at
            // zoom 10 or below only shows a toast.
            redoSearchButton.Click += (sender, e) =>
            {
                ToggleRedoSearchButtonVisibility(false);
                Requery(adapterBundle.Map.CameraPosition);
                ServiceLocator.Get<IAnalyticsService>().Event(new AnalyticsEvent("Map Re-do Searched"), true);
            };
        }

        public bool IsPaused { get; set; }
        public bool IsUserMoving { get; set; }

        /// <summary>
        /// Only Down and Up are forwarded; move and other actions are ignored, so dragging itself
        /// changes no state.
        /// </summary>
        public void OnMapViewTouched(object sender, MotionEvent e)
        {
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    OnMapViewTouched(e);
                    break;
                case MotionEventActions.Up:
                    OnMapViewTouched(e);
                    break;
                default:
                    break;
            }
        }

        void OnMapViewTouched(MotionEvent e)
        {
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    // A new touch within 300 ms of the last release cancels that release's check.
                    // For example, Up at 0 ms schedules a check for 300 ms, and a Down at 200 ms
                    // cancels it.
                    checkRequeryCancellationSource?.Cancel();
                    IsUserMoving = true;
                    // Captures a baseline only if none exists yet; otherwise the extent recorded
                    // while the user was not touching is kept.
                    if (lastExtent == null) CaptureLastCameraStats();
                    break;

                case MotionEventActions.Up:
                    checkRequeryCancellationSource = new CancellationTokenSource();
                    ApplicationContext.Activity.RunOnUiAfterDelay(() =>
                    {
                        IsUserMoving = false;
                        CheckIfCanRequery();
                    }, 300, checkRequeryCancellationSource.Token);
                    break;
            }
        }

        public void OnMapCameraChange(object sender, GoogleMap.CameraChangeEventArgs e)
        {
            ApplicationContext.Activity.RunOnUi(() =>
            {
                var markerManager = adapterBundle.Plugin.MarkerManager;
                markerManager.PlotCurrentLocation(adapterBundle.CurrentLocation);
                markerManager.PlotHighlight();

                // While a finger is down the baseline is left alone, so the drag shows up as a
                // difference in CanRequery. Camera changes while not touching update the baseline,
                // so on their own they do not offer a redo search.
                if (!IsUserMoving)
                    CaptureLastCameraStats();

                UpdateParcelBoundaries();
            });
        }

        void CaptureLastCameraStats()
        {
            ApplicationContext.Activity.RunOnUi(() =>
            {
                if (adapterBundle.MapView.Width == 0) return;

                lastExtent = adapterBundle.Map.Projection.VisibleRegion.LatLngBounds;
                lastZoom = adapterBundle.Map.CameraPosition.Zoom;
            });
        }

        public GeoRectangleModel Rectangle
        {
            get => lastExtent == null ? null : lastExtent.ToGeoRectangleModel();
        }

        public void UpdateParcelBoundaries()
        {
            ApplicationContext.Activity.RunOnUi(() =>
            {
                var mapView = adapterBundle.MapView;
                if (mapView.Width == 0) return;

                // Old boundaries are removed on every call, so turning the setting off or zooming
                // below 17 leaves none shown.
                adapterBundle.MarkerManager.RemoveParcelBoundaries();
                if (!AuthContext.Settings.SearchResultsShowParcelBoundaries) return;

                if (adapterBundle.Map.CameraPosition.Zoom >= MapParameters.MinimumOffMarketZoomLevel)
                {
                    // The extent and view size are read here on the UI thread, and only these
                    // values are passed to the background task.
                    var extent = adapterBundle.Map.Projection.VisibleRegion.LatLngBounds;
                    var mapWidth = mapView.Width;
                    var mapHeight = mapView.Height;

                    TaskActionsDroid.LogExceptions(Task.Run(async () =>
                    {
                        var rectangle = extent.ToGeoRectangleModel();
                        var center = extent.Center.ToGeoPointModel();
                        var parcelBoundaryColor = AuthContext.Settings.MapDisplayMode == MapType.Standard ? ParcelBoundaryColor.White : ParcelBoundaryColor.Black;
                        // Passes the pixel size, then the west longitude, south latitude, east
                        // longitude and north latitude taken from the rectangle's corners.
                        var imageUrl = await ParcelBoundaryUtilities.GetImageUrl(mapWidth, mapHeight, GeoUtilities.NorthWestCorner(rectangle).Longitude, GeoUtilities.SouthEastCorner(rectangle).Latitude, GeoUtilities.SouthEastCorner(rectangle).Longitude, GeoUtilities.NorthWestCorner(rectangle).Latitude, parcelBoundaryColor);
                        if (!string.IsNullOrEmpty(imageUrl))
                        {
                            adapterBundle.MarkerManager.PlotParcelBoundaries(center, imageUrl);
                        }
                    }));
                }
            });
        }

        void CheckIfCanRequery()
        {
            if (adapterBundle.Map != null && adapterBundle.Map.Handle.IsValid() && adapterBundle.Map.CameraPosition != null && CanRequery(adapterBundle.Map.CameraPosition))
                ToggleRedoSearchButtonVisibility(true);
        }

        bool CanRequery(CameraPosition position)
        {
            if (IsPaused) return false;
            if (IsUserMoving) return false;

            LatLngBounds extent = adapterBundle.Map.Projection.VisibleRegion.LatLngBounds;

            // Centers are compared by hash code, so any change of center, or having no baseline at
            // all, counts as movement.
            if (lastExtent == null || lastExtent.Center.GetHashCode() != extent.Center.GetHashCode()) return true;

            // If the center is unchanged, a zoom change alone still qualifies and is reported as a
            // "Map Zoomed" analytics event.
            if (position.Zoom != lastZoom)
            {
                ServiceLocator.Get<IAnalyticsService>().Event(new AnalyticsEvent("Map Zoomed"), true);
                return true;
            }

            return false;
        }

        public void ToggleRedoSearchButtonVisibility(bool show)
        {
            var redoSearchButton = adapterBundle.LayoutView.FindViewById<Button>(Resource.Id.redoSearchButton);
            if (show && redoSearchButton.Visibility == ViewStates.Gone)
            {
                AnimationHelper.FadeInVisible(redoSearchButton);
            }
            else if (!show && redoSearchButton.Visibility == ViewStates.Visible)
            {
                AnimationHelper.FadeOutGone(redoSearchButton);
            }
        }

        void Requery(CameraPosition position)
        {
            // At zoom 10 or less the user gets a short toast and no query runs.
            if (position.Zoom <= MapParameters.MinimumQueryZoomLevel)
            {
                ApplicationContext.Activity.NotificationDialogBuilder().Ok("Please zoom in to search.", ToastLength.Short);
                return;
            }

            var markerManager = adapterBundle.Plugin.MarkerManager;

            // IsPaused makes CanRequery return false until the background query finishes, so the
            // redo button cannot reappear mid-search.
            IsPaused = true;
            ApplicationContext.Activity.RunOnUi(() =>
            {
                markerManager.ShowSearchAreaPolygon = false;
                markerManager.RemoveSearchAreaPolygon();

                LatLngBounds extent = adapterBundle.Map.Projection.VisibleRegion.LatLngBounds;

                var rectangle = extent.ToGeoRectangleModel();
                // At zoom 17 or more, off-market results are included and a low-level geometry
                // query follows the main one.
                var showingOffMarket = position.Zoom >= MapParameters.MinimumOffMarketZoomLevel;
                var cts = new CancellationTokenSource();

                TaskActionsDroid.LogExceptions(Task.Run(() =>
                {
                    try
                    {
                        adapterBundle.Plugin.QueryByGeometry(rectangle, showingOffMarket: showingOffMarket, cancelToken: cts.Token);
                        if (showingOffMarket)
                            adapterBundle.Plugin.QueryByLowLevelGeometry(rectangle);
                    }
                    finally
                    {
                        // Cleared in finally, so a failing query does not leave the requery checks
                        // disabled.
                        IsPaused = false;
                    }
                }, cts.Token));

                // The queried extent becomes the baseline for later movement checks.
                lastExtent = extent;
                lastZoom = position.Zoom;
            });
        }

        public void Dispose()
        {
            // Releases the Java bounds object held as the baseline.
            if (lastExtent != null) lastExtent.Dispose();
        }
    }
}
