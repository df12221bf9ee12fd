/*
 * Shows property search results on a map, using a data object shared with the base class and a
 * PropertyMapPlugin that owns the marker, event and action managers. Initialize builds the plugin
 * and a MapAdapter. When the adapter raises MapReady, MapInitialize positions the camera, attaches
 * events, shows an overlay and plots results. Message hub subscriptions react to map settings,
 * marker refreshes, map moves, action bar modes and popup searches, and most of them run on the UI
 * thread. Lifecycle overrides forward to the map plugins and switch location updates between a
 * balanced profile and a low-power profile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Adapters;
using ZENDENIX.Mobile.Shared;
using static ZENDENIX.Mobile.Shared.CommonEnums;
using ZENDENIX.Mobile.Shared.Sdk;
using Object = Java.Lang.Object;

using Action = System.Action;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    /// <summary>
    /// Relies on the base class for the data object, the cancellation source cts, the layout view
    /// and the message subscriptions.
    /// </summary>
    public class PropertyMapFragment : PropertyResultsFragmentBase
    {
        #region ---- Members ----

        /// <summary>
        /// Created in Initialize and set to null in OnDestroy, so handlers that run late check it
        /// for null before use.
        /// </summary>
        protected PropertyMapPlugin plugin;
        private TouchMapView mapView;
        /// <summary>
        /// Created in Initialize, then removed, disposed and set to null in OnDestroy; a null
        /// adapter is how handlers tell that the view is gone.
        /// </summary>
        private MapAdapter adapter;
        /// <summary>
        /// Resolved once in OnCreate and used only by the resume and pause hooks to change how
        /// often location updates arrive.
        /// </summary>
        private ILocationService locationService;

        #endregion

        #region ---- Initialization ----

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // These base-class settings are assigned after base.OnCreate returns, so they override
            // any defaults set there.
            layoutResourceId = Resource.Layout.FragmentPropertyMap;
            analyticsView = "Property Results Map";
            disableDataLoad = true;
            showLoadingDialog = false;
            locationService = ServiceLocator.Get<ILocationService>();
        }

        public override void SubscribeToMessages()
        {
            base.SubscribeToMessages();

            // MapSettingsChanged message
            Subscriptions.Add<MapSettingsChangedMessage>(m =>
            {
                // Map objects are touched here, so the work is marshalled to the UI thread; the
                // hub publishes with PublishAsync elsewhere in this class.
                RunOnUi(() =>
                {
                    // Guard - View was destroyed
                    if (adapter == null)
                    {
                        return;
                    }

                    // Apply settings here
                    adapter.Bundle.Map.ApplySettings(m.Content);

                    // Reset all markers and polygons to account for new settings
                    if (m.ResetMarkers)
                    {
                        // Order matters: the configuration is reset and the markers replotted
                        // first, then the search area polygon and the parcel sketch overlays are
                        // drawn again on top.
                        var markerManager = adapter.Bundle.Plugin.MarkerManager;
                        markerManager.ResetConfiguration();

                        // Forcibly refresh marker list
                        markerManager.ReplotMarkers(false);

                        // Redraw search area polygon after reset/reconfiguration
                        markerManager.PlotSearchAreaMapPolygon();

                        // Redraw sketch polygons and markers after reset/reconfiguration
                        adapter.Bundle.ChangeStateManager.UpdateParcelBoundaries();
                    }
                });
            });

            // FragmentRefresh message
            Subscriptions.Add<FragmentRefreshMessage>(m =>
            {
                // Other refresh types are ignored by this fragment.
                if (m.Content == RefreshType.Markers)
                {
                    RunOnUi(() =>
                    {
                        // Guard - View was destroyed
                        if (plugin == null)
                        {
                            return;
                        }
                        
                        // Update map
                        var context = new PropertySearchContext
                        {
                            MoveMap = false,
                            ShowSearchAreaPolygon = true
                        };

                        // clearExisting is false and MoveMap is false, so existing markers stay on
                        // the map and the camera does not move.
                        UpdateMap(context, false);

                        // Expand property details panel, show property details template
                        if (!ScreenHelper.IsTablet)
                        {
                            // Only phones expand the details panel here; on tablets the refresh
                            // only updates the map.
                            plugin.ShowPropertyDetails(m.PropertyId);
                        }
                    });
                }
            });

            // MapMoved message (initiated elsewhere)
            Subscriptions.Add<MapMovedMessage>(m =>
            {
                // Send from another source - Property List
                if (m.CorrelationId == InstanceId || m.CorrelationId == ContainerId)
                {
                    // Only messages whose correlation id matches this fragment or its container
                    // set the flag; a response from the actions manager clears it again in
                    // SetupEvents.
                    data.ChangedLocation = true;
                }
            });

            // MapActionBar message
            Subscriptions.Add<MapActionBarChangedMessage>(m =>
            {
                RunOnUi(() =>
                {
                    // The activity's action bar may be null once the view is torn down, so it is
                    // read inside the UI callback and checked.
                    var actionBar = Activity.ActionBar;

                    // Guard - View was destroyed
                    if (actionBar == null)
                    {
                        return;
                    }

                    // Each mode swaps in a new custom view layout and attaches a Click handler to
                    // that freshly inflated left button, which leaves the mode it was opened for.
                    switch (m.Content)
                    {
                        case UIEnums.PropertyMapActionBar.Default:
                            // Tablet doesn't have button in action bar
                            if (ScreenHelper.IsTablet)
                            {
                                // On tablets the Default mode leaves the action bar unchanged.
                                break;
                            }

                            actionBar.SetCustomView(Resource.Layout.ActionBarMapDefault);

                            // Events
                            SetupDefaultActionBarEvents(actionBar);
                            SetupCustomActionBarEvents(actionBar);
                            UpdateActionBarColor();
                            break;
                        case UIEnums.PropertyMapActionBar.Draw:
                            actionBar.SetCustomView(Resource.Layout.ActionBarMapDraw);
                            actionBar.CustomView.FindViewById<ImageButton>(Resource.Id.BtnActionBarLeft).Click += (sender, e) =>
                            {
                                // Turn off drawing
                                DisableDraw();
                            };
                            UpdateActionBarColor();
                            break;
                        case UIEnums.PropertyMapActionBar.Traffic:
                            actionBar.SetCustomView(Resource.Layout.ActionBarMapTraffic);
                            actionBar.CustomView.FindViewById<ImageButton>(Resource.Id.BtnActionBarLeft).Click += (sender, e) =>
                            {
                                // Toggle off
                                ToggleTrafficCounts(false);
                            };
                            UpdateActionBarColor();
                            break;
                        case UIEnums.PropertyMapActionBar.MapView:
                            actionBar.SetCustomView(Resource.Layout.ActionBarMapView);
                            actionBar.CustomView.FindViewById<ImageButton>(Resource.Id.BtnActionBarLeft).Click += (sender, e) =>
                            {
                                HideMapViewOptions();
                            };
                            UpdateActionBarColor();
                            break;

                        // Schools
                        case UIEnums.PropertyMapActionBar.Schools:
                            actionBar.SetCustomView(Resource.Layout.ActionBarMapSchool);
                            actionBar.CustomView.FindViewById<ImageButton>(Resource.Id.BtnActionBarLeft).Click += (sender, e) =>
                            {
                                HideSchoolsOptions();
                            };
                            UpdateActionBarColor();
                            break;

                        // Any other mode value leaves the action bar unchanged.
                        default:
                            break;
                    }
                });
            });

            // PropertySearchCriteriaModel message - result from PropertyForm popup search
            Subscriptions.Add<PropertySearchCriteriaModelMessage>(m =>
            {
                // Show progress
                if (m.CorrelationId == InstanceId && m.PropertySearchCriteriaModel != null)
                {
                    // Runs only for searches tied to this fragment that carry criteria.
                    // WaitForTask shows the wait message while the search runs and shares cts, so
                    // cancelling the fragment also cancels the search.
                    Activity.WaitForTask
                        (
                            Task.Run(async () =>
                            {
                                // Whether the search area is requested follows the popup's search
                                // context.
                                var args = new PropertySearchRequestArgs
                                {
                                    Criteria = m.PropertySearchCriteriaModel,
                                    IncludeSearchArea = m.SearchContext.ShowSearchAreaPolygon
                                };

                                // Load data
                                await data.ExecuteSearchAsync(args, cts.Token);

                                // Back on UI thread
                                RunOnUi(() => Display());
                            }),
                            waitMessage: "Loading properties...",
                            errorMessage: "Error retrieving search results",
                            cancellationTokenSource: cts
                        );
                }
            });
        }

        #endregion

        #region ---- Abstract: PropertyResultsFragmentBase ----

        /// <summary>
        /// Order matters: the map view and the plugin must exist before the lifetime listener and
        /// the adapter use them. Map work is deferred until the adapter raises MapReady.
        /// </summary>
        protected override void Initialize(Bundle savedInstanceState)
        {
            // References
            mapView = layoutView.FindViewById<TouchMapView>(Resource.Id.mapView);

            // Fragment-level states
            plugin = new PropertyMapPlugin(layoutView, data, ContainerId);

            // Map lifecycle
            LifetimeListeners.Add(new MapViewLifetimeListener(mapView));

            // SupportV4 plugins...
            this.OnViewInitialize(savedInstanceState);

            // Adapters
            adapter = new MapAdapter(plugin, layoutView, savedInstanceState);
            adapter.MapReady += (sender, e) =>
            {
                // Display map info
                MapInitialize();
            };
        }

        /// <summary>
        /// Runs once the map is ready: camera first, then events, overlay, current-location marker
        /// and result pins, then an optional off-market query.
        /// </summary>
        private void MapInitialize()
        {
            SetInitialLocation();
            
            // Events
            SetupEvents();
            
            // Progress overlay
            if (!ShowNoLocation)
            {
                // ShowNoLocation is set from outside before the map is ready; it selects the 'no
                // location' overlay instead of the progress overlay.
                ShowOverlayProgress();
            }
            else // Show 'no location', as returning from blocked settings 
            {
                ShowOverlayNoLocation();
            }
            
            // Update current marker and snap to location 
            plugin.MarkerManager.GetAndSetCurrentLocation();
            
            // Show pins on map
            GetOrDisplay();
            
            // If only off-market markers, quick query to see if anything shows up
            if (data is { ViewOffMarketProperties: true })
            {
                // The visible region is read after SetInitialLocation has moved the camera, so for
                // off-market data it covers the zoom-18 view. The query runs on a background task
                // with cts.Token so it can be cancelled, and its exceptions are logged rather than
                // thrown.
                RunOnUi(() =>
                {
                    var region = mapView.Map.Projection.VisibleRegion.LatLngBounds;
                    var rectangle = region.ToGeoRectangleModel();

                    // Need to be able to interrupt the query if no off-market results are found
                    TaskActionsDroid.LogExceptions
                        (
                            Task.Run(() =>
                            {
                                plugin.QueryByLowLevelGeometry(rectangle, cts.Token);
                            }, cts.Token)
                        );
                });
            }
        }

        /// <summary>
        /// Picks the starting camera target in priority order: the center of the results' bounding
        /// box, then the first search area address centroid, then the cached GPS location.
        /// </summary>
        private void SetInitialLocation()
        {
            var criteria = data != null ? data.OriginalSearchCriteria : null;
            var searchCoords = GpsHelper.CachedLocation;

            // Use center of bounding box of results
            if (data.SearchResponse != null && data.SearchResponse.Properties != null && data.SearchResponse.Properties.Any(p => p.Centroid != null))
            {
                // Results without a centroid are skipped. Example: latitudes 40.0 and 40.2 with
                // longitudes -74.0 and -73.8 give a center of 40.1, -73.9.
                var props = data.SearchResponse.Properties.Where(p => p.Centroid != null).ToList();
                var maxLatitude = props.Max(p => p.Centroid.Latitude);
                var minLatitude = props.Min(p => p.Centroid.Latitude);
                var maxLongitude = props.Max(p => p.Centroid.Longitude);
                var minLongitude = props.Min(p => p.Centroid.Longitude);

                searchCoords = new GeoPointModel
                {
                    Latitude = (maxLatitude + minLatitude) / 2,
                    Longitude = (maxLongitude + minLongitude) / 2
                };
            }
            // Fall back to city coordinates
            else if (criteria?.SearchArea != null && criteria.SearchArea.AddressDetails != null && criteria.SearchArea.AddressDetails.Any())
            {
                // If the first address detail has no centroid, the cached GPS location is kept.
                if (criteria.SearchArea.AddressDetails.First().AddressDetailCentroid != null)
                {
                    searchCoords = criteria.SearchArea.AddressDetails.First().AddressDetailCentroid;
                }
            }

            // Move map
            if (searchCoords != null && mapView.Map != null)
            {
                // If no location is available or the map is not ready, the camera stays where it
                // is. Zoom is 14 for normal results and 18 for off-market viewing.
                mapView.Map.MoveCamera(CameraUpdateFactory.NewLatLngZoom(searchCoords.ToLatLng(), !data.ViewOffMarketProperties ? 14f : 18f));
            }
        }

        /// <summary>
        /// Virtual so subclasses can change the wiring. The header, actions and footer managers are
        /// cast with 'as', so they are expected to be the map-specific types.
        /// </summary>
        protected virtual void SetupEvents()
        {
            // Header...
            (plugin.EventManager.Header as PropertyMapHeaderEventManager).AttachEvents(layoutView, adapter, data);
            
            // Map...
            mapView.TouchCameraMoved += (sender, geoPoint) =>
            {
                // Subset on screen results
                MessageHub.PublishAsync(new MapMovedMessage(this, plugin.InstanceId));
            };
            
            // Markers, polygons...
            plugin.EventManager.AttachEvents(layoutView, plugin);

            // Map actions...
            (plugin.ActionsManager as PropertyMapActionsManager).AttachEvents(response =>
            {
                // The callback can arrive after the fragment is destroyed, when data and the map
                // are no longer usable.
                if (IsDestroyed)
                {
                    return;
                }

                // The response reflects the current map area, so the location-changed flag is
                // cleared before the map is refreshed.
                data.ChangedLocation = false;

                // Update map
                Refresh(response, new PropertySearchContext());
            });
            
            // Footer...
            (plugin.EventManager.Footer as PropertyMapFooterEventManager).AttachEvents(layoutView, adapter);
            
            // Bottom buttons
            SetupBottomButtonEvents();
        }

        #endregion
   
        #region ---- Data Load ----

        /// <summary>
        /// Builds a search task only on phones. If there are no initial search criteria, the list
        /// is empty and nothing is loaded here.
        /// </summary>
        protected override List<DataTask> BuildDataTasks()
        {
            var tasks = new List<DataTask>();

            // Load data, if needed
            if (!ScreenHelper.IsTablet)
            {
                var request = GetInitialSearchCriteria();

                if (request != null)
                {
                    // Previously used request args are reused when present, so the original
                    // options carry over. Otherwise new args wrap only the criteria.
                    var args = data.OriginalSearchRequestArgs ?? new PropertySearchRequestArgs
                    {
                        Criteria = request
                    };

                    // The search starts when BuildDataTasks runs, not when the factory is called;
                    // the factory hands back the task that is already running.
                    var task = data.ExecuteSearchAsync(args, cts.Token);

                    // Add task
                    tasks.Add(new DataTask()
                    {
                        TaskFactory = () => task,
                        Error = () =>
                        {
                            // On failure the response is marked loaded, so Display's IsLoaded
                            // check still lets the map refresh with whatever response exists.
                            if (data != null && data.SearchResponse != null)
                            {
                                data.SearchResponse.IsLoaded = true;
                            }
                        }
                    });
                }
            }

            return tasks;
        }

        /// <summary>
        /// Plots the loaded results, then restores traffic count state, then calls the Initialized
        /// hook last.
        /// </summary>
        protected override void Display()
        {
            if (data.SearchResponse != null)
            {
                // A non-null surrounding properties list switches the context to off-market mode.
                var hasOffMarket = data.SurroundingProperties != null;
                var context = new PropertySearchContext
                {
                    ShowingOffMarket = hasOffMarket,
                    AddOffMarketMarkers = hasOffMarket
                };

                // Off-market results -- don't execute own search because those results are displayed here and not in the list
                if (hasOffMarket)
                {
                    // The camera is held still for the main update; UpdateMap then sets MoveMap to
                    // true before the off-market markers are added, so only that step animates to
                    // their bounds.
                    context.MoveMap = false;
                }

                // Plot pins on map
                if (data.SearchResponse.IsLoaded)
                {
                    Refresh(null, context);
                }
            }

            // Display traffic counts (if any)
            if (data.TrafficCountsEnabled && data.TrafficPoints != null && data.TrafficPoints.Any())
            {
                // Traffic mode is turned on before its markers are plotted and before a saved
                // point is selected again.
                ToggleTrafficCounts(true);
                
                plugin.MarkerManager.PlotTrafficCountMarkers(data.TrafficPoints);

                // Selected point?
                if (data.SelectedTrafficPoint != null)
                {
                    plugin.EventManager.SelectTrafficCount(layoutView, data.SelectedTrafficPoint);
                }
            }

            Initialized();
        }

        /// <summary>
        /// Empty hook called at the end of Display for subclasses.
        /// </summary>
        protected virtual void Initialized() { }

        /// <summary>
        /// Merges the response into the shared data, then redraws the map with existing markers
        /// cleared.
        /// </summary>
        protected override void Refresh(PropertySearchResponseView response, PropertySearchContext context, Action callback = null)
        {
            // Update raw data
            data.Update(response, context);

            // Update map
            UpdateMap(context, true, callback);
        }

        /// <summary>
        /// Returns at once if the adapter is gone. The rest runs on the UI thread, and the callback
        /// runs even when the plugin is null.
        /// </summary>
        private void UpdateMap(PropertySearchContext context, bool clearExisting, Action callback = null)
        {
            // Guard - Was activity recreated?
            if (adapter == null)
            {
                return;
            }

            RunOnUi(() =>
            {
                // Sync bottom button states
                UpdateBottomButtons();

                if (plugin != null)
                {
                    plugin.Update(context, clearExisting);

                    // Off-market markers
                    if (context.AddOffMarketMarkers)
                    {
                        // plugin.Update above has already used the caller's MoveMap; setting it
                        // here makes UpdateOffMarket always animate the camera to the off-market
                        // bounds.
                        context.MoveMap = true;

                        plugin.UpdateOffMarket(clearExisting: clearExisting, animateCameraToBounds: context.MoveMap);
                    }
                }

                // Callback
                callback?.Invoke();
            });
        }

        #endregion

        #region ---- Overlay ----

        public void ShowOverlayProgress()
        {
            // The null-conditional call makes these overlay methods do nothing once OnDestroy has
            // cleared the plugin.
            plugin?.ShowOverlayProgress();
        }

        protected override void ShowOverlayResults()
        {
            plugin?.ShowOverlayResults();
        }

        public void ShowOverlayNoLocation()
        {
            plugin?.ShowOverlayNoLocation();
        }

        #endregion

        #region ---- Events ----

        /// <summary>
        /// The flag is written to the plugin's data before the actions manager is told, and the
        /// second argument is always the opposite of enabled.
        /// </summary>
        public void ToggleTrafficCounts(bool enabled)
        {
            // You cannot leave this in the future;
            // even if toggled off, display the traffic count panel but in disabled mode;
            // user is then forced to return or a new search has to be executed to reset
            plugin.Data.TrafficCountsEnabled = enabled;

            plugin.ActionsManager.ToggleTrafficCountsEnabled(enabled, !enabled);
        }

        /// <summary>
        /// These three methods are called from the action bar's left button handlers and cast the
        /// actions manager to the map-specific type.
        /// </summary>
        public void DisableDraw()
        {
            (plugin.ActionsManager as PropertyMapActionsManager).DisableDraw();
        }

        public void HideMapViewOptions()
        {
            (plugin.ActionsManager as PropertyMapActionsManager).HideMapViewOptions();
        }

        public void HideSchoolsOptions()
        {
            (plugin.ActionsManager as PropertyMapActionsManager).HideSchoolsOptions();
        }

        #endregion

        #region ---- Lifecycle ----

        /// <summary>
        /// Saves the camera position and compass state into the bundle before the base class saves
        /// its own state; the camera is skipped if no map exists.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            // SupportV4 plugins...
            this.OnViewSaveInstanceState(outState);

            if (adapter != null)
            {
                if (adapter.Bundle.Map != null)
                {
                    var cameraState = MapCameraState.FromCameraPosition(adapter.Bundle.Map.CameraPosition);
                    outState.PutObject(cameraState);
                }

                adapter.Bundle.CompassManager.OnSaveInstanceState(outState);
            }
            
            base.OnSaveInstanceState(outState);
        }

        public override void OnResume()
        {
            base.OnResume();

            // SupportV4 plugins...
            this.OnViewResume();

            // Start listening to location updates when this view is active -- high-accuracy GPS
            OnResumeSetLocationUpdates();
        }

        /// <summary>
        /// Virtual so subclasses can pick another location profile while the view is active.
        /// </summary>
        protected virtual void OnResumeSetLocationUpdates()
        {
            locationService.RestartLocationUpdates(new LocationThresholdFactory().Balanced);
        }

        /// <summary>
        /// Compass tracking stops before the map plugins pause. Location updates drop to low power
        /// after base.OnPause.
        /// </summary>
        public override void OnPause()
        {
            // Stop compass tracking
            if (plugin != null)
            {
                plugin.AdapterBundle.CompassManager.StopBearingTracking();
            }
            
            // SupportV4 plugins...
            this.OnViewPause();

            base.OnPause();

            // Stop listening to location updates when this view is active -- slow accuracy (battery saver)
            OnPauseSetLocationUpdates();
        }

        protected virtual void OnPauseSetLocationUpdates()
        {
            locationService.RestartLocationUpdates(new LocationThresholdFactory().LowPower);
        }

        public override void OnLowMemory()
        {
            // SupportV4 plugins...
            this.OnViewLowMemory();

            base.OnLowMemory();
        }

        /// <summary>
        /// While the details panel is visible, back removes any marker highlight and is consumed,
        /// so no navigation happens.
        /// </summary>
        public override bool OnBackPressed()
        {
            // Mobile details shown, remove highlight
            var mobileDetailsPanel = layoutView.FindViewById(Resource.Id.PropertyDetails);
            
            if (mobileDetailsPanel != null && mobileDetailsPanel.Visibility == ViewStates.Visible)
            {
                if (plugin.GetHighlight() != null)
                {
                    plugin.RemoveHighlight();
                }

                return true;
            }

            return base.OnBackPressed();
        }

        /// <summary>
        /// Events are removed before the adapter is disposed. Setting the adapter and plugin to
        /// null makes pending UI callbacks and message handlers return early.
        /// </summary>
        public override void OnDestroy()
        {
            if (adapter != null)
            {
                // Remove events
                adapter.RemoveEvents();
                adapter.Dispose();
                adapter = null;
            }

            // SupportV4 plugins...
            this.OnViewDestroy();

            plugin = null;

            base.OnDestroy();
        }

        #endregion

        #region ---- Actionbar ----

        /// <summary>
        /// The map view always starts with the default map action bar layout.
        /// </summary>
        protected override void UpdateActionBarView(ActionBar actionBar)
        {
            actionBar.SetCustomView(Resource.Layout.ActionBarMapDefault);
        }

        /// <summary>
        /// The right button opens the property list with the same data object and removes the
        /// previous view from the back stack.
        /// </summary>
        protected override void SetupCustomActionBarEvents(ActionBar actionBar)
        {
            actionBar.CustomView.FindViewById<Button>(Resource.Id.BtnActionBarRight).Click += (sender, e) =>
            {
                var context = NavigationContext.Default();
                
                // Clear previous view from stack
                context.RemovePreviousBackStack = true;
                
                // Data
                context.Data.PutObject(EXTRA_DATA, data);
                
                // Forward
                NavigationHelper.Redirect<PropertyListFragment>(context);
            };
        }

        #endregion

        #region ---- Properties ----

        public MapAdapter Adapter => adapter;
        public PropertyMapPlugin Plugin => plugin;

        /// <summary>
        /// Read only in MapInitialize, so it must be set before the map becomes ready.
        /// </summary>
        public bool ShowNoLocation { get; set; }

        #endregion
    }
}
