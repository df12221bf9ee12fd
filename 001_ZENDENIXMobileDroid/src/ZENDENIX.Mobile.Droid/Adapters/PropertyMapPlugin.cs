/*
 * Runs property searches for a map screen and draws their results as markers and as a results
 * overlay. The four QueryByGeometry overloads build criteria from the current search criteria and
 * pass them to Query. Query either publishes the criteria through the messenger hub, when the
 * instance id is set, or runs the search in the background and then calls Update on the UI thread.
 * The PropertyResultsFragmentBundle in data is shared by every method and holds the search
 * response, off-market results and traffic points. The marker and actions managers start as null
 * and are only assigned by their Create methods, so those calls must come before any method that
 * plots markers or shows the overlay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Annotation;
using Android.Views;
using Android.Widget;
using Com.Google.Android.Gms.Maps;
using Com.Google.Android.Gms.Maps.Model;
using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    /// <inheritdoc />
    /// <summary>
    /// Map Plugin for Property Maps.
    /// </summary>
    /// <seealso cref="T:ZENDENIX.Mobile.Droid.Adapters.IMapPlugin" />
    public class PropertyMapPlugin : IMapPlugin
    {
        /// <summary>
        /// Root view that every FindViewById lookup for the overlay widgets searches, and that is
        /// passed to the header and footer event managers.
        /// </summary>
        private Android.Views.View layoutView;
        /// <summary>
        /// Shared bundle that search calls read and write; the SearchResponse property reads and
        /// writes its response directly.
        /// </summary>
        private PropertyResultsFragmentBundle data;
        /// <summary>
        /// Null until CreateMarkerManager runs; Update, UpdateOffMarket, RemoveHighlight and the
        /// traffic and off-market queries call it without a null check.
        /// </summary>
        private PropertyMapMarkerManager markerManager;
        private PropertyMapEventManager eventManager;
        /// <summary>
        /// Null until CreateActionsManager runs; every overlay method hides or shows its open
        /// button.
        /// </summary>
        private PropertyMapActionsManager actionsManager;
        /// <summary>
        /// Assigned once by the first CreateDrawManager call; that call also fixes its concrete
        /// type.
        /// </summary>
        private MapDrawManagerBase drawManager;
        /// <summary>
        /// Only set through SetHighlight and cleared by RemoveHighlight; nothing else in this class
        /// reads it except GetHighlight.
        /// </summary>
        private SearchResultView highlightedSearchResult;

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyMapPlugin"/> class.
        /// </summary>
        /// <param name="layoutView">The layout view.</param>
        /// <param name="data">The data.</param>
        public PropertyMapPlugin(Android.Views.View layoutView, PropertyResultsFragmentBundle data, Guid instanceId)
        {
            this.layoutView = layoutView;
            this.data = data;

            // Built in the constructor, unlike the other managers, because the overlay methods use
            // its Header and Footer from the start.
            eventManager = new PropertyMapEventManager(new PropertyMapHeaderEventManager(), new PropertyMapFooterEventManager());
            // A non-empty id sends Query and QueryOriginalSearch down the messenger path instead
            // of running the search here.
            InstanceId = instanceId;
        }

        /// <inheritdoc />
        /// <summary>
        /// Performs a search by geometry.
        /// </summary>
        /// <param name="center">The center.</param>
        /// <param name="animateToMarkerBounds">Determines whether we should animate to the new search bounds.</param>
        /// <param name="cancelToken">The cancel token.</param>
        public void QueryByGeometry(GeoPointModel center, bool animateToMarkerBounds = false, bool isDrawingRequest = false, CancellationToken cancelToken = default)
        {
            // Merges the center with the current criteria, so data.SearchResponse must already
            // hold a response with criteria.
            var criteria = PropertySearchCriteriaBuilder.BuildForSearchByRadius(center, data.SearchResponse.Criteria);
            // The context travels with the search and decides in Update whether the camera moves.
            var context = new PropertySearchContext { MoveMap = animateToMarkerBounds, IsDrawingRequest = isDrawingRequest };
            Query(criteria, context, cancelToken);
        }

        /// <inheritdoc />
        /// <summary>
        /// Performs a search by geometry.
        /// </summary>
        /// <param name="rectangle">The rectangle.</param>
        /// <param name="animateToMarkerBounds">Determines whether we should animate to the new search bounds.</param>
        /// <param name="showingOffMarket">true if off-market is enabled</param>
        /// <param name="cancelToken">The cancel token.</param>
        public void QueryByGeometry(GeoRectangleModel rectangle, bool animateToMarkerBounds = false, bool showingOffMarket = false, CancellationToken cancelToken = default)
        {
            var criteria = PropertySearchCriteriaBuilder.BuildForSearchBySearchArea(rectangle, data.SearchResponse.Criteria);
            // ShowingOffMarket set to true makes Update keep the surrounding properties and skip
            // replotting the regular markers.
            var context = new PropertySearchContext { MoveMap = animateToMarkerBounds, ShowingOffMarket = showingOffMarket };
            Query(criteria, context, cancelToken);
        }

        /// <inheritdoc />
        /// <summary>
        /// Performs a search by geometry.
        /// </summary>
        /// <param name="polygon">The polygon.</param>
        /// <param name="animateToMarkerBounds">Determines whether we should animate to the new search bounds.</param>
        /// <param name="cancelToken">The cancel token.</param>
        public void QueryByGeometry(List<GeoPointModel> polygon, bool animateToMarkerBounds = false, CancellationToken cancelToken = default)
        {
            var criteria = PropertySearchCriteriaBuilder.BuildForSearchBySearchArea(polygon, data.SearchResponse.Criteria);
            var context = new PropertySearchContext { MoveMap = animateToMarkerBounds };
            Query(criteria, context, cancelToken);
        }

        /// <inheritdoc />
        /// <summary>
        /// Performs a search by geometry.
        /// </summary>
        /// <param name="polygons">The polygons.</param>
        /// <param name="animateToMarkerBounds">Determines whether we should animate to the new search bounds.</param>
        /// <param name="cancelToken">The cancel token.</param>
        public void QueryByGeometry(List<List<GeoPointModel>> polygons, bool animateToMarkerBounds = false, bool isDrawingRequest = false, CancellationToken cancelToken = default)
        {
            var criteria = PropertySearchCriteriaBuilder.BuildForSearchBySearchArea(polygons, data.SearchResponse.Criteria);
            var context = new PropertySearchContext { MoveMap = animateToMarkerBounds, IsDrawingRequest = isDrawingRequest };
            Query(criteria, context, cancelToken);
        }

        /// <summary>
        /// Executes a search.
        /// </summary>
        /// <param name="criteria">The criteria.</param>
        /// <param name="context">The context.</param>
        private void Query(PropertySearchCriteriaModel criteria, PropertySearchContext context, CancellationToken cancelToken = default)
        {
            // The spinner is shown on both paths, but the messenger path returns without calling
            // Update, so the spinner stays until something else calls ShowOverlayResults.
            ShowOverlayProgress();
            if (InstanceId != Guid.Empty)
            {
                var message = new PropertySearchCriteriaModelMessage(this, InstanceId, criteria);
                // The context is attached only when one is given; otherwise the message keeps
                // whatever context it was built with.
                if (context != null)
                {
                    message.SearchContext = context;
                }
                // Publishing is not awaited, so Query returns at once.
                ServiceLocator.Get<ITinyMessengerHub>().PublishAsync(message);
                return;
            }

            // The search runs on a thread-pool task, and LogExceptions records any fault that
            // escapes the try block.
            TaskActionsDroid.LogExceptions(Task.Run(async () =>
            {
                try
                {
                    // Only the IncludeSearchArea and ResetFilters flags are copied from the
                    // context into the request.
                    var request = new PropertySearchRequestArgs { Criteria = criteria, IncludeSearchArea = context.IncludeSearchArea, ResetFilters = context.ResetFilters };
                    await data.ExecuteSearchAsync(request, cancelToken);
                    // Update touches map markers and views, so it is marshalled to the UI thread
                    // after ExecuteSearchAsync has stored the new response in data.
                    ApplicationContext.Activity.RunOnUi(() => { Update(context, true); });
                }
                catch (Exception ex)
                {
                    TaskActionsDroid.ProcessError(ex);
                    // Update also runs on failure, so the overlay leaves its progress state and
                    // shows whatever response data still holds.
                    ApplicationContext.Activity.RunOnUi(() => { Update(context, true); });
                    TaskActionsDroid.ToastError("Error retrieving search results");
                }
            }, cancelToken));
        }

        /// <summary>
        /// Performs a search for surrounding properties.
        /// </summary>
        /// <param name="rectangle">The rectangle.</param>
        /// <param name="cancellationToken">The cancel token.</param>
        public void QueryByLowLevelGeometry(GeoRectangleModel rectangle, CancellationToken cancellationToken = default)
        {
            // Existing off-market markers are removed on the calling thread before the fetch
            // starts, so the map is empty of them while the request runs.
            markerManager.RemoveAllOffMarketMarkers();
            TaskActionsDroid.LogExceptions(Task.Run(async () =>
             {
            try
            {
                // The rectangle is turned into a geometry by GeoUtilities.FromRectangle and
                // queried with the current AuthContext.PropertyMode.
                var surroundingPropertiesViewModel = await DataSdk.PropertySearches.GetSurroundingSearchResultsAsync(GeoUtilities.FromRectangle(rectangle), true, AuthContext.PropertyMode, cancellationToken);
                // Non-public records come first, then public records, all turned into
                // PropertySearchResultView. A null response gives an empty list, so the replot
                // that follows leaves no off-market markers.
                var list = surroundingPropertiesViewModel != null
                    ? surroundingPropertiesViewModel.NonPublicRecords.Select(r => r.ToPropertySearchResultView()).Concat(surroundingPropertiesViewModel.PublicRecords.Select(r => r.ToPropertySearchResultView())).ToList()
                    : new List<PropertySearchResultView>();
                // The list goes into data, and UpdateOffMarket below reads
                // data.SurroundingProperties when it plots.
                data.UpdateOffMarket(list);
                
                // The camera stays where the user put it while the surrounding results are
                // plotted.
                ApplicationContext.Activity.RunOnUi(() => { UpdateOffMarket(animateCameraToBounds: false); });
            }
            catch (Exception ex)
            {
                TaskActionsDroid.ProcessError(ex);
                TaskActionsDroid.ToastError("Error retrieving surrounding properties");
            }
             }, cancellationToken));     
        }

        /// <summary>
        /// Re-executes the Original Search Request.
        /// </summary>
        /// <param name="refresh">The refresh.</param>
        public void QueryOriginalSearch(Action<PropertySearchResponseView> refresh)
        {
            // The token source is local and never shared, so nothing outside this method can
            // cancel this search.
            ShowOverlayProgress();
            var cts = new CancellationTokenSource();
            TaskActionsDroid.LogExceptions(Task.Run(async () =>
            {
                // There are three cases: original criteria exist, this is a comp search, or
                // neither. In the last case refresh is never called and the spinner stays.
                if (data.OriginalSearchCriteria != null)
                {
                    if (InstanceId != Guid.Empty)
                    {
                        var message = new PropertySearchCriteriaModelMessage(this, InstanceId, data.OriginalSearchCriteria);
                        // This writes to the message's own SearchContext, so the message must
                        // create one when it is constructed; refresh is not called on this path.
                        message.SearchContext.IncludeSearchArea = true;
                        ServiceLocator.Get<ITinyMessengerHub>().PublishAsync(message);
                    }
                    else
                    {
                        try
                        {
                            // Stored request args are reused so their flags carry over; without
                            // them a request is built from the original criteria alone.
                            var act = data.OriginalSearchRequestArgs;
                            if (act == null)
                            {
                                act = new PropertySearchRequestArgs
                                {
                                    Criteria = data.OriginalSearchCriteria
                                };
                            }
                            var result = await data.ExecuteSearchAsync(act, cts.Token);
                            ApplicationContext.Activity.RunOnUi(() =>
                            {
                                // A null result leaves refresh uncalled.
                                if (result != null)
                                {
                                    refresh(result);
                                }
                            });
                        }
                        catch (Exception ex)
                        {
                            TaskActionsDroid.ProcessError(ex);
                            // refresh receives null on failure, so the caller is told the search
                            // ended without a result.
                            ApplicationContext.Activity.RunOnUi(() => { refresh(null); });
                            TaskActionsDroid.ToastError("Error retrieving search results");
                        }
                    }
                }
                else if (data.IsCompSearch)
                {
                    // The first sticky result that is a property is used as the comp subject; with
                    // none, nothing is requested.
                    var propertyResult = data.StickyResults.FirstOrDefault(r => r.IsProperty);
                    if (propertyResult != null)
                    {
                        var settings = AuthContext.Settings;
                        try
                        {
                            // The search radius and page size come from the user's settings, along
                            // with the property's id, org id and listing id.
                            var result = await DataSdk.PropertySearches.GetCompSearchResultsAsync(propertyResult.Property.PropertyId, propertyResult.Property.OrgId, propertyResult.Property.ListingId,
                                settings.SearchRadiusInMiles, settings.SearchResultsPageSize, AuthContext.PropertyMode, cts.Token);

                            ApplicationContext.Activity.RunOnUi(() =>
                            {
                                if (result != null)
                                {
                                    // The comp result is wrapped together with its own criteria
                                    // into the response type that refresh expects.
                                    refresh(new PropertySearchResponseView(result?.Criteria, result));
                                }
                            });
                        }
                        catch (Exception ex)
                        {
                            TaskActionsDroid.ProcessError(ex);
                            ApplicationContext.Activity.RunOnUi(() => { refresh(null); });
                            TaskActionsDroid.ToastError("Error retrieving comps");
                        }
                    }
                }
            }, cts.Token));
        }

        /// <summary>
        /// Query properties around current location.
        /// </summary>
        public void QueryNearby()
        {
            // A null location ends the method without touching the overlay.
            var currentLocation = GpsHelper.GetCurrentLocation(true);
            if (currentLocation == null)
            {
                return;
            }

            // Moving the camera and starting the query both run on the UI thread. The bounding
            // rectangle around the location is queried with animateToMarkerBounds set to true, and
            // data.CurrentLocation is updated first.
            ApplicationContext.Activity.RunOnUi(() =>
            {
                // Animate to current location.
                AdapterBundle.MovementManager.ToCenter(currentLocation);

                // Calculate bounding rectangle around current location.
                var area = GeoUtilities.GetBoundingRectangle(currentLocation, 4.02M);

                // Update Fragment Data
                data.CurrentLocation = currentLocation;

                // Query properties within area.
                QueryByGeometry(area, true);
            });
        }

        /// <summary>
        /// Query traffic counts within the given area.
        /// </summary>
        public async Task<bool> QueryTrafficCounts(GeoRectangleModel rectangle, CancellationToken cancelToken = default)
        {
            // The request carries only the bounding box of the given rectangle.
            var request = new TrafficPointsInputModel
            {
                MapBoundingBox = rectangle
            };

            try
            {
                var trafficPoints = await DataSdk.Maps.GetTrafficPointsAsync(request, cancelToken);
                // A null result keeps the previous traffic points and markers unchanged.
                if (trafficPoints != null)
                {
                    data.TrafficPoints = trafficPoints;
                    // Markers are plotted from the stored copy in data, which RemoveTrafficCounts
                    // later clears.
                    markerManager.PlotTrafficCountMarkers(data.TrafficPoints);
                }
            }
            catch (Exception e)
            {
                TaskActionsDroid.ProcessError(e);
                TaskActionsDroid.ToastError("Error retrieving traffic counts");
            }

            // The result is true whether the fetch succeeded, returned null or threw, because the
            // catch handles every exception, cancellation included.
            return true;
        }

        /// <summary>
        /// Clears Traffic Counts.
        /// </summary>
        public void RemoveTrafficCounts()
        {
            // The stored points are cleared as well as the markers.
            data.TrafficPoints = null;
            markerManager.RemoveAllTrafficCountMarkers();
        }

        /// <summary>
        /// Creates the marker manager.
        /// </summary>
        /// <param name="adapterBundle">The adapter bundle.</param>
        /// <returns></returns>
        public MapMarkerManagerBase CreateMarkerManager(MapAdapterBundle adapterBundle)
        {
            // Created on the first call only; a later call returns the same instance and ignores
            // its adapterBundle argument.
            return markerManager ?? (markerManager = new PropertyMapMarkerManager(adapterBundle));
        }

        /// <summary>
        /// Gets the marker manager.
        /// </summary>
        public MapMarkerManagerBase MarkerManager => markerManager;

        /// <summary>
        /// Updates the map according to current data criteria.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="clearExisting">Determines whether markers in current layers should be cleared.</param>
        public void Update(PropertySearchContext context, bool clearExisting)
        {
            // Running a search that is not off-market drops the off-market results and their
            // markers, so they do not mix with the new results.
            if (!context.ShowingOffMarket && data.SurroundingProperties != null)
            {
                markerManager.RemoveAllOffMarketMarkers();
                data.SurroundingProperties = null;
            }

            // The search-area polygon is replotted on every update according to the context flag.
            markerManager.ShowSearchAreaPolygon = context.ShowSearchAreaPolygon;
            markerManager.PlotSearchAreaMapPolygon();
            // In off-market mode the regular markers are left as they are.
            if (!context.ShowingOffMarket)
            {
                // Markers come from SearchResponse, that is data.SearchResponse, which the search
                // that just finished has filled.
                markerManager.UpdateMarkers(SearchResponse.Properties, clearExisting, context.MoveMap);
            }

            ShowOverlayResults();
        }

        /// <summary>
        /// Updates the map using Off Market search results.
        /// </summary>
        /// <param name="clearExisting">Determines whether markers in current layers should be cleared.</param>
        public void UpdateOffMarket(bool clearExisting = true, bool animateCameraToBounds = false)
        {
            // Plots data.SurroundingProperties, as filled by QueryByLowLevelGeometry, and then
            // refreshes the overlay text and counts.
            markerManager.UpdateMarkers(data.SurroundingProperties, clearExisting, animateCameraToBounds, true);
            ShowOverlayResults();
        }

        /// <summary>
        /// Creates the actions manager.
        /// </summary>
        /// <param name="adapter">The adapter.</param>
        /// <returns></returns>
        public MapActionsManagerBase CreateActionsManager(MapAdapter adapter)
        {
            // Created on the first call only; later calls return the cached manager.
            return actionsManager ?? (actionsManager = new PropertyMapActionsManager(adapter));
        }

        /// <summary>
        /// Gets the actions manager.
        /// </summary>
        public MapActionsManagerBase ActionsManager => actionsManager;

        /// <summary>
        /// Creates the draw manager.
        /// </summary>
        /// <returns></returns>
        public MapDrawManagerBase CreateDrawManager(MapAdapter adapter)
        {
            // The fragment check runs on every call, but only the first call's result matters
            // because the manager is cached afterwards.
            var isTabletAmbient = NavigationHelper.CurrentFragment is TabletAmbientCompositeFragment;
            return drawManager ?? (drawManager = isTabletAmbient ? new TabletAmbientMapDrawManager(adapter) : new PropertyMapDrawManager(adapter));
        }

        /// <summary>
        /// Gets the draw manager.
        /// </summary>
        public MapDrawManagerBase DrawManager => drawManager;

        /// <summary>
        /// Shows the loading progress overlay/
        /// </summary>
        public void ShowOverlayProgress()
        {
            ApplicationContext.Activity.RunOnUi(() =>
            {
                // The header overlay appears only when the results view is not the list.
                if (data.SearchResultsView != CompositeFragmentType.List)
                {
                    eventManager.Header.ShowOverlay(layoutView, false);
                }
                eventManager.Footer.HideOverlay(layoutView, false);
                // actionsManager must already exist, as this runs on every search.
                actionsManager.HideOpenButton();

                // Clean up custom overlay.
                layoutView.FindViewById<TextView>(Resource.Id.results_overlay_text).Text = string.Empty;
                // Clears the description, hides the pagination controls and shows the progress
                // container, which ShowOverlayResults reverses.
                layoutView.FindViewById<TextView>(Resource.Id.results_overlay_text_desc).Text = string.Empty;
                layoutView.FindViewById<ViewGroup>(Resource.Id.results_overlay_pagination_controls_container).Visibility = Android.Views.ViewStates.Invisible;
                layoutView.FindViewById<ViewGroup>(Resource.Id.results_overlay_progress_container).Visibility = Android.Views.ViewStates.Visible;
            });
        }

        /// <summary>
        /// Sets the overlay to display search results.
        /// </summary>
        public void ShowOverlayResults()
        {
            ApplicationContext.Activity.RunOnUi(() =>
            {
                // Without a response or paging info nothing changes, so a spinner shown earlier
                // stays visible.
                if (SearchResponse != null && SearchResponse.Paging != null)
                {
                    // The description is the criteria's AsUnambiguousString; when it is empty the
                    // title reads as a failure.
                    var hasSearchDescription = !string.IsNullOrEmpty(SearchDescription);

                    var filterData = data.FilterSortingBundle;
                    // A buyer tour forces the user title, just as a saved search does.
                    var hasForcedDescription = data.ReportConfig != null && data.ReportConfig.State.IsBuyerTour;
                    // Example: a saved search named "Downtown" whose description is something else
                    // gives the title "Downtown" and puts the criteria string in the description
                    // line. When the name equals the description, the user title is not used.
                    var useUserTitle = (filterData.IsSaved || hasForcedDescription) && !string.IsNullOrEmpty(filterData.UserDisplayName) &&
                                       SearchDescription != filterData.UserDisplayName;
                    // Off-market results count toward the pagination text only while they are
                    // loaded.
                    var offMarketCount = data.SurroundingProperties != null ? data.SurroundingProperties.Count : 0;

                    // Title order: the user's name when useUserTitle is true, else the criteria
                    // string when a description exists, else the failure text.
                    layoutView.FindViewById<TextView>(Resource.Id.results_overlay_text).Text = useUserTitle
                        ? filterData.UserDisplayName
                        : hasSearchDescription
                            ? filterData.SearchCriteriaAsString
                            : "Failed to load results";
                    layoutView.FindViewById<TextView>(Resource.Id.results_overlay_text_desc).Text = useUserTitle ? filterData.SearchCriteriaAsString : "";
                    // The description line is hidden for forced descriptions even when the user
                    // title is shown.
                    layoutView.FindViewById<TextView>(Resource.Id.results_overlay_text_desc).Visibility = useUserTitle && !hasForcedDescription ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
                    // The remove button appears for saved searches and forced descriptions.
                    layoutView.FindViewById<ImageButton>(Resource.Id.results_overlay_remove).Visibility = filterData.IsSaved || hasForcedDescription ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
                    // The pagination text combines the paging state, the loaded item count, the
                    // total count and the off-market count.
                    layoutView.FindViewById<TextView>(Resource.Id.results_overlay_pagination_text).Text = PropertySearchCriteriaUtilities.Format(SearchResponse.Paging,
                        SearchResponse.ItemCount, SearchResponse.Paging.ItemsCount, offMarketCount);
                    // Load-more is disabled once every page has been loaded.
                    layoutView.FindViewById<Button>(Resource.Id.map_overlay_load_more).Enabled = !SearchResponse.FullyLoaded;
                    // Pagination controls are hidden, but still take up space, when the search has
                    // no description.
                    layoutView.FindViewById<ViewGroup>(Resource.Id.results_overlay_pagination_controls_container).Visibility = hasSearchDescription
                        ? Android.Views.ViewStates.Visible
                        : Android.Views.ViewStates.Invisible;
                    // The spinner shown by ShowOverlayProgress is removed here.
                    layoutView.FindViewById<ViewGroup>(Resource.Id.results_overlay_progress_container).Visibility = Android.Views.ViewStates.Gone;

                    // Show.
                    if (data.SearchResultsView != CompositeFragmentType.List)
                    {
                        // Outside the list view both overlays are shown with animation.
                        ShowOverlays(true);
                    }
                    else
                    {
                        // In the list view the header is hidden instead.
                        eventManager.Header.HideOverlay(layoutView, false);
                    }
                    actionsManager.ShowOpenButton();
                }
            });
        }

        /// <summary>
        /// Sets the overlay to display no location error.
        /// </summary>
        public void ShowOverlayNoLocation()
        {
            ApplicationContext.Activity.RunOnUi(() =>
            {
                // Replaces the results text with a no-location state and hides the description,
                // pagination and spinner.
                layoutView.FindViewById<TextView>(Resource.Id.results_overlay_text).Text = "No location";
                layoutView.FindViewById<TextView>(Resource.Id.results_overlay_text_desc).Visibility = Android.Views.ViewStates.Gone;
                layoutView.FindViewById<ViewGroup>(Resource.Id.results_overlay_pagination_controls_container).Visibility = Android.Views.ViewStates.Invisible;
                layoutView.FindViewById<ViewGroup>(Resource.Id.results_overlay_progress_container).Visibility = Android.Views.ViewStates.Gone;

                // Show.
                if (data.SearchResultsView != CompositeFragmentType.List)
                {
                    ShowOverlays(true);
                }
                else
                {
                    eventManager.Header.HideOverlay(layoutView, false);
                }
                // The open button is shown in the no-location state as well.
                actionsManager.ShowOpenButton();
            });
        }

        /// <summary>
        /// Shows the overlays.
        /// </summary>
        private void ShowOverlays(bool animate)
        {
            eventManager.Header.ShowOverlay(layoutView, animate);
            // The footer stays hidden while a group is selected.
            if (!eventManager.GroupIsSelected)
            {
                eventManager.Footer.ShowOverlay(layoutView, animate);
            }
        }

        /// <summary>
        /// Gets the highlight.
        /// </summary>
        /// <returns></returns>
        public SearchResultView GetHighlight()
        {
            return highlightedSearchResult;
        }

        /// <summary>
        /// Updates the highlight.
        /// </summary>
        /// <param name="highlightedSearchResult">The highlighted search result.</param>
        public void SetHighlight(SearchResultView highlightedSearchResult)
        {
            this.highlightedSearchResult = highlightedSearchResult;
        }

        /// <summary>
        /// Removes the highlight.
        /// </summary>
        public void RemoveHighlight()
        {
            // Remove from map.
            markerManager.PlotHighlight(null);
            // The map highlight is cleared first, on the calling thread; the stored highlight is
            // cleared after it.
            highlightedSearchResult = null;

            ApplicationContext.Activity.RunOnUi(() =>
            {
                // Remove from active overlay.
                var overlay1 = layoutView.FindViewById(Resource.Id.map_overlay_details_v1);
                // All three detail views must be found before any is hidden; if one is missing,
                // none of them change.
                var overlay21 = layoutView.FindViewById(Resource.Id.map_overlay_details_bar_v21);
                var overlay22 = layoutView.FindViewById(Resource.Id.map_overlay_details_bulk_view_flipper);
                if (overlay1 != null && overlay21 != null && overlay22 != null)
                {
                    overlay1.Visibility = overlay21.Visibility = overlay22.Visibility = Android.Views.ViewStates.Gone;
                }

                // Remove from group list overlay.
                eventManager.DismissGroupListOverlay(layoutView);
            });
        }

        /// <summary>
        /// Looks up the property in the current response first and then among the sticky results;
        /// when neither has it, nothing is shown.
        /// </summary>
        public void ShowPropertyDetails(int propertyId)
        {
            var propertyResult = data.SearchResponse.Properties.FirstOrDefault(p => p.PropertyId == propertyId);
            // StickyResults is null-checked here, while data.SearchResponse above is assumed to be
            // present.
            if (propertyResult == null && data.StickyResults != null)
            {
                var sticky = data.StickyResults.FirstOrDefault(r => r.IsProperty && r.Property.PropertyId == propertyId);
                if (sticky != null)
                {
                    propertyResult = sticky.Property;
                }
            }

            if (propertyResult != null)
            {
                eventManager.ShowPropertyDetails(layoutView, propertyResult);
            }
        }

        /// <summary>
        /// Gets the event manager.
        /// </summary>
        public MapEventManagerBase EventManager => eventManager;

        /// <summary>
        /// Loads the next page of results.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        public async Task LoadNextPage(CancellationToken cancellationToken)
        {
            // Shows the spinner, waits for the next page to be added to the response, plots the
            // paged markers and then refreshes the overlay counts.
            ShowOverlayProgress();
            await SearchResponse.LoadNextPage(cancellationToken);
            markerManager.PlotMarkersPaged(true);
            ShowOverlayResults();
        }

        /// <summary>
        /// Gets a value indicating whether [is fully loaded].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [is fully loaded]; otherwise, <c>false</c>.
        /// </value>
        public bool IsFullyLoaded => SearchResponse.FullyLoaded;

        /// <summary>
        /// Gets the geo polygons.
        /// </summary>
        /// <value>
        /// The geo polygons.
        /// </value>
        public List<GeoPolygonModel> GeoPolygons => SearchResponse?.Criteria?.SearchArea?.SearchAreaMapPolygons;

        /// <inheritdoc />
        /// <summary>
        /// Gets or sets the search response.
        /// </summary>
        /// <value>
        /// The search response.
        /// </value>
        public PagingPropertySearchResponseView SearchResponse
        {
            // Reads and writes go straight to the shared bundle, so a change here is seen by every
            // method that reads data.SearchResponse.
            get => data.SearchResponse;
            set => data.SearchResponse = value;
        }

        /// <inheritdoc />
        /// <summary>
        /// Gets the search description.
        /// </summary>
        public string SearchDescription => data?.SearchResponse?.Criteria?.AsUnambiguousString;

        /// <summary>
        /// The data.
        /// </summary>
        public PropertyResultsFragmentBundle Data => data;

        /// <inheritdoc />
        /// <summary>
        /// Gets or sets the adapter.
        /// </summary>
        /// <value>
        /// The adapter bundle.
        /// </value>
        public MapAdapterBundle AdapterBundle { get; set; }

        /// <inheritdoc />
        /// <summary>
        /// Gets or sets the instance id.
        /// </summary>
        /// <value>
        /// The instance id.
        /// </value>
        public Guid InstanceId { get; private set; }
    }
}
