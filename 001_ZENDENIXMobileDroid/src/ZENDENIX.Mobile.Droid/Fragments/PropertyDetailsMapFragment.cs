/*
 * Shows one property on a full-screen map, with an optional traffic-count mode. Initialize builds
 * the details manager and sets the toggle icon and panels from the bundle, then asks for the
 * GoogleMap asynchronously. Once the map is ready, it centres on the property at zoom 16, places
 * the property marker, refreshes parcel-boundary overlays on every camera change and wires the
 * traffic-count events. Traffic mode locks panning, queries traffic points for the visible bounds
 * on a background task behind a wait dialog, and plots them. The bundle's TrafficCountsEnabled and
 * SelectedTrafficPoint are the shared state all handlers read and write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using Android.OS;
using Android.Gms.Maps.Model;
using Android.Gms.Maps;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Adapters;
using ZENDENIX.Mobile.Droid.Controls;
using System.Threading;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    public class PropertyDetailsMapFragment : DataFragmentBase<PropertyDetailsMapFragmentBundle>
    {
        /// <summary>
        /// Created only inside the map-ready callback, so it is null until that runs; every plot,
        /// highlight or removal call below depends on the callback having happened.
        /// </summary>
        private PropertyMapMarkerManager markerManager;
        private TouchMapView mapView;
        /// <summary>
        /// Set in the map-ready callback; ToggleTrafficCountsEnabled and UpdateParcelBoundaries
        /// read its projection and UI settings, so they need the map to be ready first.
        /// </summary>
        private GoogleMap map;
        /// <summary>
        /// Fetches and displays details for a selected traffic point into this fragment's layout.
        /// </summary>
        private TrafficCountDetailsManager trafficCountDetailsManager;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            this.layoutResourceId = Resource.Layout.fragment_property_details_map;
            this.analyticsView = "Property Details Map";
        }

        protected override void Initialize(Bundle savedInstanceState)
        {
            base.Initialize(savedInstanceState);

            // On phones the details and legend views are drawn over the map; on tablets they are
            // not, and the side panel toggled in UpdateTrafficCountDetailsVisibility is used
            // instead.
            this.trafficCountDetailsManager = new TrafficCountDetailsManager(this.layoutView, displayDetailsAndLegendViewsOnMap: !ScreenHelper.IsTablet);

            // Syncs the toggle icon and details panel with the bundle's flag before the map
            // exists; when traffic mode starts on, the panel shows, and the query runs later in
            // the map-ready callback.
            this.UpdateTrafficCountsButton();
            if (this.data.TrafficCountsEnabled)
            {
                this.UpdateTrafficCountDetailsVisibility(visible: true);
            }

            this.SetupMap(savedInstanceState);
            this.SetupEvents();

            // savedInstanceState is null only on a fresh creation, so the pan/zoom hint toast is
            // not repeated when the fragment is recreated from saved state.
            if (this.data.TrafficCountsEnabled == false && savedInstanceState == null)
            {
                ApplicationContext.Activity.NotificationDialogBuilder().Ok("Now you can zoom and pan the map", ToastLength.Short);
            }
        }

        /// <summary>
        /// The tablet-only details button works in steps. With traffic mode on and a point
        /// selected, it clears the selection and falls back to the legend view. With traffic mode
        /// on and nothing selected, it turns traffic mode off. With traffic mode off, it navigates
        /// back.
        /// </summary>
        private void SetupEvents()
        {
            if (ScreenHelper.IsTablet)
            {
                this.layoutView.FindViewById<ImageButton>(Resource.Id.TrafficCountDetailsButton).Click +=
                    (sender, e) =>
                    {
                        if (ScreenHelper.IsTablet && data.TrafficCountsEnabled)
                        {
                            if (this.data.SelectedTrafficPoint != null)
                            {
                                this.markerManager.PlotHighlight(null);
                                this.data.SelectedTrafficPoint = null;
                                this.UpdateTrafficCountDetailsVisibility(visible: true);
                            }
                            else
                            {
                                this.ToggleTrafficCountsEnabled();
                            }
                        }
                        else
                        {
                            NavigationHelper.Back();
                        }
                    };
            }

            this.layoutView.FindViewById<TextView>(Resource.Id.DirectionsTextView).Click +=
                (sender, e) =>
                {
                    var gpsLocation = GpsHelper.GetCurrentLocation(toastError: true);
                    // Without a current location there is no start point for directions, so the
                    // click does nothing further.
                    if (gpsLocation == null)
                    {
                        return;
                    }

                    PropertyActionHelper.Navigate(gpsLocation, this.data.Property.Centroid, this.data.Property.StreetAddress);
                };
        }

        /// <summary>
        /// Registers the MapView with LifetimeListeners and passes the saved state to
        /// OnViewInitialize; the lifecycle overrides at the end of the class forward to the
        /// matching OnView* methods.
        /// </summary>
        private void SetupMap(Bundle savedInstanceState)
        {
            this.mapView = this.layoutView.FindViewById<TouchMapView>(Resource.Id.MapView);
            this.LifetimeListeners.Add(new MapViewLifetimeListener(this.mapView));

            this.OnViewInitialize(savedInstanceState);

            MapsInitializer.Initialize(ApplicationContext.Activity);

            var listener = new MapReadyListener();
            listener.MapReady += (sender, map) =>
            {
                // The callback is asynchronous and may fire when the bundle is null; it then
                // leaves map, markerManager and all map events unset.
                if (this.data == null)
                {
                    return;
                }

                this.map = map;
                this.map.UiSettings.MapToolbarEnabled = false;

                // Centres on the property's centroid at zoom level 16 with no animation.
                var cameraUpdate = CameraUpdateFactory.NewLatLngZoom(this.data.Property.Centroid.ToLatLng(), 16f);
                map.MoveCamera(cameraUpdate);

                // Traffic points are queried only for the bounds visible at load or toggle time,
                // and panning is disabled while they are shown; zoom gestures stay on in both
                // modes.
                this.map.UiSettings.ScrollGesturesEnabled = !this.data.TrafficCountsEnabled;
                this.map.UiSettings.ZoomGesturesEnabled = true;

                this.markerManager = new PropertyMapMarkerManager(
                    new MapAdapterBundle
                    {
                        Map = map,
                        MapView = this.mapView
                    });

                var iconFactory = MapIconFactory.Create();
                Marker marker;
                map.TryPlaceMarker(this.data.Property, isOffMarketEstimate: false, iconFactory: iconFactory, isTransparent: false, marker: out marker);

                // Every camera change starts a new parcel-boundary image request for the new
                // extent and size.
                map.CameraChange += (sender2, e2) =>
                {
                    this.UpdateParcelBoundaries();
                };

                // Wired here rather than in SetupEvents because it subscribes to this.map's click
                // events and uses markerManager, which only exist now.
                this.SetupTrafficCountEvents();

                if (this.data.TrafficCountsEnabled)
                {
                    // The visible bounds are read here, before Task.Run, because GoogleMap objects
                    // must be accessed on the main thread.
                    var rectangle = map.Projection.VisibleRegion.LatLngBounds.ToGeoRectangleModel();
                    ApplicationContext.Activity
                        .WaitForTask(
                            Task.Run(async () =>
                            {
                                await this.QueryTrafficCounts(rectangle);
                            }).LogExceptions(),
                        waitMessage: "Loading traffic counts...", errorMessage: "Error loading traffic counts");
                }
            };

            this.mapView.GetMapAsync(listener);
        }

        /// <summary>
        /// Reads the extent and view size on the calling thread, then builds the boundary image URL
        /// on a background task. The corners are passed as west, south, east, north. For example,
        /// NW (40.8, -74.0) and SE (40.7, -73.9) pass -74.0, 40.7, -73.9, 40.8. A null or empty URL
        /// plots nothing and leaves any earlier overlay as it was.
        /// </summary>
        private void UpdateParcelBoundaries()
        {
            var extent = this.map.Projection.VisibleRegion.LatLngBounds;
            int width = this.mapView.Width;
            int height = this.mapView.Height;

            Task.Run(async () =>
            {
                var rectangle = extent.ToGeoRectangleModel();
                var center = extent.Center.ToGeoPointModel();
                var imageUrl = await ParcelBoundaryUtilities.GetImageUrl(
                    width,
                    height,
                    GeoUtilities.NorthWestCorner(rectangle).Longitude,
                    GeoUtilities.SouthEastCorner(rectangle).Latitude,
                    GeoUtilities.SouthEastCorner(rectangle).Longitude,
                    GeoUtilities.NorthWestCorner(rectangle).Latitude,
                    ParcelBoundaryColor.White);

                if (!String.IsNullOrEmpty(imageUrl))
                {
                    this.markerManager.PlotParcelBoundaries(center, imageUrl);
                }
            }).LogExceptions();
        }

        /// <summary>
        /// Fetches traffic points for the rectangle, clears the parcel overlay, then plots the
        /// points. If a point was already selected, it re-highlights that point and reloads its
        /// details. Failures are logged and toasted rather than thrown. The analytics event is
        /// recorded after the try/catch, so it fires on success and failure alike, and the method
        /// returns true on every path.
        /// </summary>
        private async Task<bool> QueryTrafficCounts(GeoRectangleModel rectangle, CancellationToken cancelToken = new CancellationToken())
        {
            var input = new TrafficPointsInputModel
            {
                MapBoundingBox = rectangle
            };

            try
            {
                var trafficPoints = await DataSdk.Maps.GetTrafficPointsAsync(input, cancelToken);

                // Parcel boundaries come off as soon as points arrive; ToggleTrafficCountsEnabled
                // restores them via UpdateParcelBoundaries when traffic mode is switched off.
                this.markerManager.RemoveParcelBoundaries();

                if (trafficPoints != null)
                {
                    this.markerManager.PlotTrafficCountMarkers(trafficPoints ?? new List<TrafficPointViewModel>());
                }

                if (this.data.SelectedTrafficPoint != null)
                {
                    markerManager.PlotHighlight(this.data.SelectedTrafficPoint.Point);
                    trafficCountDetailsManager.GetAndDisplay(layoutView, this.data.SelectedTrafficPoint);
                }

                // A null result and an empty list both get the same "no traffic counts" toast.
                if (trafficPoints == null || !trafficPoints.Any())
                {
                    ApplicationContext.Activity.NotificationDialogBuilder().Error("Sorry, no traffic counts are available in this area", ToastLength.Short);
                }
            }
            catch (Exception ex)
            {
                TaskActionsDroid.ProcessError(ex);
                TaskActionsDroid.ToastError("Error retrieving traffic counts");
            }

            this.Analytics.Event(new AnalyticsEvent
            {
                Action = "Map Actions Traffic Enabled",
                Attributes = new Dictionary<string, string>
                {
                    { "Location", this.data.Property.FullAddress() }
                }
            });

            return true;
        }

        /// <summary>
        /// A click on empty map clears the highlight and selection but keeps the panel visible, so
        /// it shows the legend state. A marker click is resolved against TrafficCountMarkers by
        /// marker Id.
        /// </summary>
        private void SetupTrafficCountEvents()
        {
            this.layoutView.FindViewById<TextView>(Resource.Id.TrafficCountToggleTextView).Click +=
                (sender, e) =>
                {
                    this.ToggleTrafficCountsEnabled();
                };

            this.map.MapClick +=
                (mapSender, e) =>
                {
                    this.markerManager.PlotHighlight(null);
                    this.data.SelectedTrafficPoint = null;
                    this.UpdateTrafficCountDetailsVisibility(visible: true);
                };

            this.map.MarkerClick +=
                (markerSender, e) =>
                {
                    var item = this.markerManager.TrafficCountMarkers.FirstOrDefault(m => m.Value.Id == e.Marker.Id);
                    // Markers not in the dictionary, such as the property's own marker, yield the
                    // default pair with a null Key and are ignored.
                    if (item.Key != null)
                    {
                        this.data.SelectedTrafficPoint = item.Key;
                        markerManager.PlotHighlight(this.data.SelectedTrafficPoint.Point);
                        trafficCountDetailsManager.GetAndDisplay(layoutView, this.data.SelectedTrafficPoint);
                        this.UpdateTrafficCountDetailsVisibility(visible: true);
                    }
                };
        }

        /// <summary>
        /// Flips the bundle flag, then syncs the icon, panel and scroll lock to it. Turning on
        /// queries the current visible bounds. Turning off removes the highlight and all traffic
        /// markers, restores parcel boundaries and shows the pan hint. SelectedTrafficPoint is not
        /// cleared on the way off, so turning traffic mode back on re-highlights that point in
        /// QueryTrafficCounts.
        /// </summary>
        private void ToggleTrafficCountsEnabled()
        {
            this.data.TrafficCountsEnabled = !this.data.TrafficCountsEnabled;

            this.UpdateTrafficCountsButton();
            this.UpdateTrafficCountDetailsVisibility(visible: this.data.TrafficCountsEnabled);

            this.map.UiSettings.ScrollGesturesEnabled = !this.data.TrafficCountsEnabled;

            if (this.data.TrafficCountsEnabled)
            {
                var rectangle = map.Projection.VisibleRegion.LatLngBounds.ToGeoRectangleModel();
                // No query is started when the bounds give no rectangle.
                if (rectangle != null)
                {
                    ApplicationContext.Activity
                        .WaitForTask(
                            Task.Run(async () =>
                            {
                                await this.QueryTrafficCounts(rectangle);
                            }).LogExceptions(),
                        waitMessage: "Loading traffic counts...", errorMessage: "Error loading traffic counts");
                }
            }
            else
            {
                this.markerManager.PlotHighlight(null);
                this.markerManager.RemoveAllTrafficCountMarkers();
                this.UpdateParcelBoundaries();
                ApplicationContext.Activity.NotificationDialogBuilder().Ok("Now you can zoom and pan the map", ToastLength.Short);
            }
        }

        private void UpdateTrafficCountsButton()
        {
            var textView = this.layoutView.FindViewById<TextView>(Resource.Id.TrafficCountToggleTextView);
            // The stoplight icon shows while traffic mode is on; the zoom-in icon shows while it
            // is off.
            int drawableResource = this.data.TrafficCountsEnabled ? Resource.Drawable.icon_traffic_stoplight : Resource.Drawable.icon_zoom_in;

            textView.SetCompoundDrawablesWithIntrinsicBounds(0, drawableResource, 0, 0);
        }

        /// <summary>
        /// On tablets, visible toggles the side panel, and the placeholder image shows only while
        /// no point is selected. On phones, it toggles the map footer. The details layout needs
        /// both visible and a selection. Example: visible true with no selection on a tablet shows
        /// the panel and image but hides the details.
        /// </summary>
        private void UpdateTrafficCountDetailsVisibility(bool visible)
        {
            if (ScreenHelper.IsTablet)
            {
                this.layoutView.FindViewById<ViewGroup>(Resource.Id.RightFillerLayout).Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
                this.layoutView.FindViewById<CachedImageView>(Resource.Id.TrafficCountImageView).Visibility = this.data.SelectedTrafficPoint == null ? ViewStates.Visible : ViewStates.Gone;
            }
            else
            {
                this.layoutView.FindViewById<ViewGroup>(Resource.Id.MapFooter).Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
            }

            this.layoutView.FindViewById<ViewGroup>(Resource.Id.TrafficCountDetailsLayout).Visibility = visible && this.data.SelectedTrafficPoint != null ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Resume forwards to the map view after the base call, while pause, save, low-memory and
        /// destroy forward before it.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            this.OnViewResume();
        }

        public override void OnPause()
        {
            this.OnViewPause();
            base.OnPause();
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            this.OnViewSaveInstanceState(outState);
            base.OnSaveInstanceState(outState);
        }

        public override void OnLowMemory()
        {
            this.OnViewLowMemory();
            base.OnLowMemory();
        }

        public override void OnDestroy()
        {
            this.OnViewDestroy();

            base.OnDestroy();
        }

        protected override void UpdateActionBarView(Android.App.ActionBar actionBar)
        {
            actionBar.SetCustomView(Resource.Layout.component_actionbar_with_back_button_gray_and_title);

            // The title reflects the traffic flag at the time the action bar is built.
            this.SetTitle(!this.data.TrafficCountsEnabled ? "Enlarged Map" : "Traffic Counts");
        }

        /// <summary>
        /// Never asks the base class to refresh this fragment.
        /// </summary>
        protected override bool RefreshRequired
        {
            get { return false; }
        }
    }

    /// <summary>
    /// Navigation payload for the map screen; handlers in the fragment read and change it while the
    /// screen is shown.
    /// </summary>
    public class PropertyDetailsMapFragmentBundle : FragmentBundle
    {
        public PropertySearchResultView Property { get; set; }

        public bool TrafficCountsEnabled { get; set; }

        public List<TrafficPointViewModel> TrafficPoints { get; set; }

        /// <summary>
        /// The currently highlighted traffic point; null means no selection and drives which panel
        /// views are visible.
        /// </summary>
        public TrafficPointViewModel SelectedTrafficPoint { get; set; }
    }
}
