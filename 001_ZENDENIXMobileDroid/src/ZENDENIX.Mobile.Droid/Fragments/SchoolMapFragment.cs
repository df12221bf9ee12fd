/*
 * Shows school search results on a map. Initialize builds a SchoolMapPlugin over the shared data
 * and a MapAdapter. Once the map reports ready, MapInitialize centres the camera, wires events,
 * plots the current response and then restores traffic counts through Initialized. Message
 * subscriptions apply map settings, swap the action bar for each map mode, and rerun searches
 * addressed to this instance. Lifecycle overrides forward to the map view and save camera and
 * compass state. They also switch location updates between a balanced profile while resumed and a
 * low-power one while paused.
 */
using System;
using System.Linq;
using Android.App;
using Android.Gms.Maps;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Adapters;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Fragments {
    public class SchoolMapFragment : SchoolResultsFragmentBase {
        /// <summary>
        /// Created in Initialize and cleared in OnDestroy. Most handlers dereference it without a
        /// check, so they rely on running between those two points.
        /// </summary>
        protected SchoolMapPlugin plugin;

        private TouchMapView mapView;
        private MapAdapter adapter;

        private ILocationService locationService;

        public override void OnCreate( Bundle savedInstanceState ) {
            base.OnCreate( savedInstanceState );
            layoutResourceId = Resource.Layout.fragment_schoolmap;
            analyticsView = "School Results Map";
            locationService = ServiceLocator.Get<ILocationService>();
        }

        public override void SubscribeToMessages() {
            base.SubscribeToMessages();
            // After the settings are applied, ResetMarkers triggers a fixed sequence: reset the
            // marker configuration, replot markers, redraw the search polygon, then refresh parcel
            // boundaries.
            Subscriptions.Add<MapSettingsChangedMessage>( m => {
                RunOnUi( () => {
                    adapter.Bundle.Map.ApplySettings( m.Content );

                    if( m.ResetMarkers ) {
                        var markerManager = adapter.Bundle.Plugin.MarkerManager;
                        markerManager.ResetConfiguration();
                        markerManager.ReplotMarkers( false );
                        markerManager.PlotSearchAreaMapPolygon();
                        adapter.Bundle.ChangeStateManager.UpdateParcelBoundaries();
                    }
                } );
            } );
            Subscriptions.Add<MapActionBarChangedMessage>( m => {
                RunOnUi( () => {
                    var actionbar = Activity.ActionBar;
                    if (actionbar == null) {
                        return;
                    }

                    // Default changes the bar only on phones. Each other mode installs a new
                    // custom view and hooks its close button to leave that mode. Because the view
                    // is new each time, the handlers attach only to that view.
                    switch( m.Content ) {
                        case UIEnums.PropertyMapActionBar.Default:
                            if (!ScreenHelper.IsTablet) {
                                actionbar.SetCustomView( Resource.Layout.actionbar_search_map );
                                SetupDefaultActionBarEvents( actionbar );
                                SetupCustomActionBarEvents( actionbar );
                                UpdateActionBarColor();
                            }
                            break;
                        case UIEnums.PropertyMapActionBar.Draw:
                            actionbar.SetCustomView( Resource.Layout.actionbar_search_map_draw );
                            actionbar.CustomView.FindViewById<ImageButton>( Resource.Id.EX_BUTTON ).Click += ( sender, e ) => { DisableDraw(); };
                            UpdateActionBarColor();
                            break;
                        case UIEnums.PropertyMapActionBar.Traffic:
                            actionbar.SetCustomView( Resource.Layout.actionbar_search_map_traffic );
                            actionbar.CustomView.FindViewById<ImageButton>( Resource.Id.EX_BUTTON ).Click += ( sender, e ) => { ToggleTrafficCounts( false ); };
                            UpdateActionBarColor();
                            break;
                        case UIEnums.PropertyMapActionBar.MapView:
                            actionbar.SetCustomView( Resource.Layout.actionbar_search_map_mapview );
                            actionbar.CustomView.FindViewById<ImageButton>( Resource.Id.EX_BUTTON ).Click += ( sender, e ) => { HideMapViewOptions(); };
                            UpdateActionBarColor();
                            break;
                    }
                } );
            } );
            Subscriptions.Add<SchoolSearchRequestMessage>( m => {
                // Only requests whose CorrelationId matches this fragment's InstanceId are
                // handled. The search is blocked on with Wait, and then the refreshed
                // data.SearchResponse is pushed to the map with the message's context.
                if( m.CorrelationId == InstanceId && m.SchoolSearchRequest != null) {
                    data.ReexecuteSearchAsync( m.SchoolSearchRequest.UserEnteredCriteria, m.SearchContext.ShowSearchAreaPolygon, cts.Token ).Wait();
                    Refresh( data.SearchResponse, m.SearchContext );
                }
            } );
        }

        protected override void Initialize(Bundle savedInstanceState) {
            mapView = layoutView.FindViewById<TouchMapView>( Resource.Id.mapView );

            plugin = new SchoolMapPlugin( layoutView, data, ContainerId );
            LifetimeListeners.Add( new MapViewLifetimeListener( mapView ) );
            this.OnViewInitialize( savedInstanceState );

            adapter = new MapAdapter( plugin, layoutView, savedInstanceState );
            // The camera, events and markers all need a ready map, so that setup is deferred until
            // MapReady fires.
            adapter.MapReady += (sender, e) => {
                MapInitialize();
            };
        }

        private void MapInitialize() {
            SetInitialLocation();
            SetupEvents();
            plugin.ShowOverlayProgress();
            plugin.MarkerManager.GetAndSetCurrentLocation();
            if( data.SearchResponse != null ) {
                // If the adapter has been destroyed or its movement manager is not set, plotting
                // and the Initialized hook are both skipped.
                if( adapter == null || adapter.Bundle.MovementManager == null ) {
                    return;
                }
                UpdateAdapter( data.SearchResponse, Initialized );
            }
        }

        protected virtual void Initialized() {
            // Traffic markers are restored only when counts are enabled and there is at least one
            // point. The work runs on the UI thread after 500 ms and is tied to cts.Token.
            if( data.TrafficCountsEnabled && data.TrafficPoints != null && data.TrafficPoints.Any() ) {
                Activity.RunOnUiAfterDelay( () => {
                    ToggleTrafficCounts( true );
                    plugin.MarkerManager.PlotTrafficCountMarkers( data.TrafficPoints );
                    if( data.SelectedTrafficPoint != null ) {
                        plugin.EventManager.SelectTrafficCount( layoutView, data.SelectedTrafficPoint );
                    }
                }, 500, cts.Token );
            }
        }

        private void SetInitialLocation() {
            var location = GpsHelper.CachedLocation;
            // With results, the camera centres on the middle of their bounding box. For example,
            // latitudes 40.0 to 40.2 and longitudes -75.4 to -75.0 give (40.1, -75.2). Otherwise
            // it uses the cached GPS location, and with neither the camera is not moved.
            if( data.SearchResponse != null && data.SearchResponse.Results != null && data.SearchResponse.Results.Any() ) {
                var latMax = data.SearchResponse.Results.Max( s => s.Centroid.Latitude );
                var latMin = data.SearchResponse.Results.Min( s => s.Centroid.Latitude );
                var longMax = data.SearchResponse.Results.Max( s => s.Centroid.Longitude );
                var longMin = data.SearchResponse.Results.Min( s => s.Centroid.Longitude );
                location = new GeoPointModel {
                    Latitude = (latMax + latMin) / 2,
                    Longitude = (longMax + longMin) / 2
                };
            }

            if( location != null ) {
                mapView.Map.MoveCamera( CameraUpdateFactory.NewLatLngZoom( location.ToLatLng(), 14f ) );
            }
        }

        private void UpdateAdapter(PagingSchoolSearchResponse schoolsResponse, Action callback = null) {
            // The filter bundle is seeded from a response only while it is uninitialized. Later
            // responses leave the user's filter settings alone.
            if( !data.FilterSortingBundle.Initialized ) {
                data.FilterSortingBundle = SearchFilterSortingBundle.UpdateFromSearchResponse( data.FilterSortingBundle, schoolsResponse );
            }
            var context = new SchoolSearchContext { MoveMap = true, ShowSearchAreaPolygon = true };
            UpdateMap( schoolsResponse, context, true, callback );
        }

        private void UpdateMap(PagingSchoolSearchResponse schoolsResponse, SchoolSearchContext context, bool clearExisting, Action callback = null) {
            if( adapter == null ) {
                return;
            }

            RunOnUi( () => {
                UpdateBottomButtons();
                if( plugin != null ) {
                    // When the context hides the polygon, it is removed before the plugin redraws.
                    // The callback runs after the plugin update, still on the UI thread.
                    if( !context.ShowSearchAreaPolygon ) {
                        plugin.MarkerManager.RemoveSearchAreaPolygon();
                    }
                    plugin.Update( schoolsResponse, context, clearExisting );
                }
                callback?.Invoke();
            } );
        }

        public void ShowOverlayProgress() {
            plugin.ShowOverlayProgress();
        }

        protected override void Refresh(PagingSchoolSearchResponse response, SchoolSearchContext context, Action callback = null) {
            // Every refresh clears the existing markers before plotting the new response.
            UpdateMap( response, context, true, callback );
        }

        protected virtual void SetupEvents() {
            plugin.EventManager.Header.AttachEvents( layoutView, adapter );
            plugin.EventManager.AttachEvents( layoutView, plugin );
            (plugin.ActionsManager as SchoolMapActionsManager).AttachEvents( (response) => {
                // Responses from the actions manager that arrive after the fragment is destroyed
                // are dropped.
                if (!IsDestroyed) {
                    UpdateAdapter( response );
                }
            } );
            plugin.EventManager.Footer.AttachEvents( layoutView, adapter );

            SetupBottomButtonEvents();
        }

        public void ToggleTrafficCounts( bool enabled ) {
            // Storing the flag on the shared data lets Initialized restore traffic counts when the
            // fragment is rebuilt. The second argument is always the opposite of enabled.
            plugin.Data.TrafficCountsEnabled = enabled;
            plugin.ActionsManager.ToggleTrafficCountsEnabled( enabled, !enabled );
        }

        public void DisableDraw() {
            (plugin.ActionsManager as SchoolMapActionsManager).DisableDraw();
        }

        public void HideMapViewOptions() {
            (plugin.ActionsManager as SchoolMapActionsManager).HideMapViewOptions();
        }

        public override void OnSaveInstanceState(Bundle outState) {
            this.OnViewSaveInstanceState( outState );

            // Camera and compass state are saved only while the adapter exists, and the camera
            // only when the map exists.
            if( adapter != null ) {
                if( adapter.Bundle.Map != null ) {
                    var state = MapCameraState.FromCameraPosition( adapter.Bundle.Map.CameraPosition );
                    outState.PutObject( state );
                }

                adapter.Bundle.CompassManager.OnSaveInstanceState( outState );
            }

            base.OnSaveInstanceState( outState );
        }

        public override void OnResume() {
            base.OnResume();
            this.OnViewResume();
            OnResumeSetLocationUpdates();
        }

        protected virtual void OnResumeSetLocationUpdates() {
            locationService.RestartLocationUpdates( new LocationThresholdFactory().Balanced );
        }
        
        public override void OnPause() {
            if( plugin != null ) {
                // Bearing tracking is stopped before the pause is forwarded to the map view. After
                // that, location updates drop to the low-power profile.
                plugin.AdapterBundle.CompassManager.StopBearingTracking();
            }

            this.OnViewPause();
            base.OnPause();
            OnPauseSetLocationUpdates();
        }

        protected virtual void OnPauseSetLocationUpdates() {
            locationService.RestartLocationUpdates( new LocationThresholdFactory().LowPower );
        }

        public override void OnLowMemory() {
            this.OnViewLowMemory();
            base.OnLowMemory();
        }

        public override void OnDestroy() {
            if( adapter != null ) {
                // Events are removed before disposal. Nulling the adapter makes the null checks in
                // MapInitialize and UpdateMap skip any late work.
                adapter.RemoveEvents();
                adapter.Dispose();
                adapter = null;
            }

            this.OnViewDestroy();
            plugin = null;
            base.OnDestroy();
        }

        protected override void UpdateActionBarView(ActionBar actionBar) {
            actionBar.SetCustomView( Resource.Layout.actionbar_search_map );
        }

        protected override void SetupCustomActionBarEvents(ActionBar actionBar) {
            var toList = actionBar.CustomView.FindViewById<Button>( Resource.Id.BUTTON_GOTO_LISTVIEW );
            toList.Click += ( sender, e ) => {
                var context = NavigationContext.Default();
                context.RemovePreviousBackStack = true;
                // Hands the same data object to the list fragment and removes the previous back
                // stack, so the two views replace each other instead of stacking.
                context.Data.PutObject( EXTRA_DATA, data );
                NavigationHelper.Redirect<SchoolListFragment>( context );
            };
        }

        public MapAdapter Adapter {
            get { return adapter; }
        }
    }
}
