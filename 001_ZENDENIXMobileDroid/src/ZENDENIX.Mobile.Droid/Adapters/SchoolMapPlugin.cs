/*
 * Drives the school-search layer of a map: it turns geometry (a point, a rectangle, one or more
 * polygons) into school search requests, runs them, and redraws markers and the header/footer
 * overlays from the result. The geometry overloads and the criteria overload all end in
 * Query(SchoolSearchInputModel, ...). That method either publishes the request as a message when
 * an instance id is set, or runs the search on a background task and feeds the response to Update.
 * Search state lives in the shared SchoolResultsFragmentBundle, which SearchResponse reads and
 * writes. The marker and actions managers are only created through CreateMarkerManager and
 * CreateActionsManager, so those must be called before querying, updating, showing overlays or
 * touching highlights and traffic counts.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Views;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using System.Threading.Tasks;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    /// <summary>
    /// Map plugin for school results; implements IMapPlugin so a map adapter can ask it for its
    /// marker, actions, draw and event managers.
    /// </summary>
    public class SchoolMapPlugin : IMapPlugin
    {
        private View layoutView;
        /// <summary>
        /// Shared results bundle; holds the current and original search, the results view type and
        /// traffic points.
        /// </summary>
        private SchoolResultsFragmentBundle data;
        private SchoolMapMarkerManager markerManager;
        /// <summary>
        /// The one manager built eagerly; the marker, actions and draw managers stay null until
        /// their Create methods run.
        /// </summary>
        private SchoolMapEventManager eventManager;
        private SchoolMapActionsManager actionsManager;
        private MapDrawManagerBase drawManager;

        /// <summary>
        /// Stored by SetHighlight and cleared by RemoveHighlight; nothing else in this class reads
        /// it.
        /// </summary>
        private SearchResultView highlightedSearchResult;

        public SchoolMapPlugin(View layoutView, SchoolResultsFragmentBundle data, Guid instanceId)
        {
            this.layoutView = layoutView;
            this.data = data;
            // Header and footer event managers are created here so the overlay methods can use
            // them before any map setup.
            eventManager = new SchoolMapEventManager(new SchoolMapHeaderEventManager(), new SchoolMapFooterEventManager());
            InstanceId = instanceId;
        }

        /// <summary>
        /// Query schools around a point, within the user's search radius
        /// </summary>
        public void QueryByGeometry(GeoPointModel center, bool animateToMarkerBounds = false, bool isDrawingRequest = false, CancellationToken cancelToken = default)
        {
            // Nearby searches only set MoveMap; the search area polygon is left at the context's
            // default.
            var context = new SchoolSearchContext { MoveMap = animateToMarkerBounds };
            Query(SchoolSearchRequestUtilities.ForNearbySearch(center), context, cancelToken);
        }

        /// <summary>
        /// Query schools based on the area represented on the map
        /// </summary>
        /// <param name="rectangle">The geo rectangle representing the area to be queried for schools</param>
        /// <param name="animateToMarkerBounds">Whether the animate to the plotted markers/results</param>
        /// <param name="showingOffMarket">Whether to query from off search results</param>
        /// <param name="cancelToken">The Cancellation Token in case you want to cancel the querying</param>
        public void QueryByGeometry(GeoRectangleModel rectangle, bool animateToMarkerBounds = false, bool showingOffMarket = false, CancellationToken cancelToken = default)
        {
            var context = new SchoolSearchContext
            {
                MoveMap = animateToMarkerBounds,
                ShowSearchAreaPolygon = false,
            };

            // Requires SearchResponse to be non-null, since its criteria id decides the branch:
            // with no id a fresh rectangle search is built, otherwise the known criteria are rerun
            // limited to this rectangle.
            if (SearchResponse.SearchCriteriaId == null)
            {
                var input = SchoolSearchRequestUtilities.ForSearchByRectangle(rectangle);
                Query(input, context, cancelToken);
            }
            else
            {
                var criteria = SchoolSearchRequestUtilities.ForKnownSearch(rectangle, (int)SearchResponse.SearchCriteriaId);
                Query(criteria, context, cancelToken);
            }
        }

        /// <summary>
        /// Query properties based on a polygon
        /// </summary>
        /// <param name="polygon">A list of points representing the perimeter polygon to be queried</param>
        /// <param name="cancelToken">The Cancellation Token in case you want to cancel the querying</param>
        public void QueryByGeometry(List<GeoPointModel> polygon, bool animateToMarkerBounds = false, CancellationToken cancelToken = default)
        {
            // The polygon is turned into geometry and combined with the current criteria id;
            // MoveMap is fixed to false, so the map stays where the user drew.
            var criteria = SchoolSearchRequestUtilities.ForKnownSearch(GeoUtilities.FromPolygon(polygon), SearchResponse.SearchCriteriaId);
            var context = new SchoolSearchContext
            {
                MoveMap = false,
            };

            Query(criteria, context, cancelToken);
        }
        
        public void QueryByGeometry(List<List<GeoPointModel>> polygons, bool animateToMarkerBounds = false, bool isDrawingRequest = false, CancellationToken cancelToken = default)
        {
            // Several polygons become one geometry for the known search, and ShowSearchAreaPolygon
            // is set so the drawn area stays on the map with the results.
            var criteria = SchoolSearchRequestUtilities.ForKnownSearch(GeoUtilities.FromPolygons(polygons), SearchResponse.SearchCriteriaId);
            var context = new SchoolSearchContext
            {
                MoveMap = false,
                ShowSearchAreaPolygon = true,
            };

            Query(criteria, context, cancelToken);
        }

        /// <summary>
        /// When in clustering mode it will query based on the low level geometry 
        /// </summary>
        /// <param name="rectangle">A rectangle representing the area on the map that should be queried</param>
        /// <param name="cancelToken">The Cancellation Token in case you want to cancel the querying</param>
        public void QueryByLowLevelGeometry(GeoRectangleModel rectangle, CancellationToken cancelToken = default)
        {
            // Used while clustering: reruns the current criteria over the given rectangle without
            // moving the map and with the search area polygon shown.
            var criteria = SchoolSearchRequestUtilities.ForKnownSearch(rectangle, SearchResponse.SearchCriteriaId);
            var context = new SchoolSearchContext
            {
                MoveMap = false,
                ShowSearchAreaPolygon = true
            };

            Query(criteria, context, cancelToken);
        }

        public void Query(SchoolSearchCriteriaModel criteria, SchoolSearchContext context, CancellationToken cancelToken = default)
        {
            // Copies the criteria's id onto the input, so the next overload reruns the search when
            // an id exists and runs a new one when it is null.
            var input = new SchoolSearchInputModel { SearchCriteriaId = (int?)criteria.SearchCriteriaId, UserEnteredCriteria = criteria };
            Query(input, context, cancelToken);
        }

        public void Query(SchoolSearchInputModel request, SchoolSearchContext context, CancellationToken cancelToken = default)
        {
            // The progress overlay is shown before either branch, so a published message also
            // leaves the UI in its loading state.
            ShowOverlayProgress();

            // With a non-empty instance id this plugin does not search; it publishes a
            // SchoolSearchRequestMessage and returns. The caller's context is not used in this
            // path, and MoveMap on the message's own context is forced to false.
            if (InstanceId != Guid.Empty)
            {
                var message = new SchoolSearchRequestMessage(this, InstanceId, request);
                message.SearchContext.MoveMap = false;

                ServiceLocator.Get<ITinyMessengerHub>().PublishAsync(message);
                return;
            }

            // A request with no criteria id is a new search and is sent whole; otherwise only the
            // user-entered criteria are rerun, along with the polygon flag from the context.
            var isNewSearch = !request.SearchCriteriaId.HasValue;
            // The token is handed only to Task.Run, so it can stop the task from starting but is
            // not passed to the search calls.
            TaskActionsDroid.LogExceptions(System.Threading.Tasks.Task.Run(async () =>
            {
                try
                {
                    var response = await (isNewSearch 
                        ? data.ExecuteSearchAsync(request)
                        : data.ReexecuteSearchAsync(request.UserEnteredCriteria, context.ShowSearchAreaPolygon));

                    // clearExisting is true, so the new response replaces the markers instead of
                    // adding to them.
                    Update(response, context, true);
                }
                catch (Exception exception)
                {
                    exception.ProcessError();
                    // On failure the markers and overlay are redrawn from the response already
                    // stored, which takes the overlay out of its progress state before the error
                    // toast.
                    Update(context, true);
                    TaskActionsDroid.ToastError("Error retrieving search results");
                }
            }, cancelToken));
        }

        /// <summary>
        /// Execute the original search used to obtain the current list of properties.
        /// </summary>
        /// <param name="refresh">Call this back when done (null if the search failed)</param>
        public void QueryOriginalSearch(Action<PagingSchoolSearchResponse> refresh)
        {
            ShowOverlayProgress();
            // Local source whose token is given both to the task and to the search call.
            var cts = new CancellationTokenSource();
            TaskActionsDroid.LogExceptions(System.Threading.Tasks.Task.Run(async () =>
            {
                // When no original criteria exist nothing runs and refresh is never called.
                if (data.OriginalSearchCriteria != null)
                {
                    try
                    {
                        // The response is wrapped for paging and handed to the callback; it is not
                        // written back into the bundle here.
                        var searchResponse = new PagingSchoolSearchResponse(await data.ExecuteSearchAsync(data.OriginalSearchCriteria, cts.Token));
                        refresh(searchResponse);
                    }
                    catch (Exception exception)
                    {
                        exception.ProcessError();
                        refresh(null);
                        TaskActionsDroid.ToastError("Error retrieving search results");
                    }
                }
            }, cts.Token));
        }

        public void QueryNearby()
        {
            // Nothing happens when no location is available.
            var location = GpsHelper.GetCurrentLocation(true);
            if (location != null)
            {
                // Centers the map without animation first, then queries a rectangle built around
                // that point.
                AdapterBundle.MovementManager.ToCenter(location, false);
                var rectangle = GeoUtilities.GetBoundingRectangle(location, 4.02M);
                // animateToMarkerBounds is true here, so the map moves to fit the returned
                // markers.
                QueryByGeometry(rectangle, true);
            }
        }

        /// <summary>
        /// Returns true in every case, including failure; a null result leaves the earlier traffic
        /// points and markers as they were.
        /// </summary>
        public async Task<bool> QueryTrafficCounts(GeoRectangleModel rectangle, CancellationToken cancelToken = default)
        {
            var input = new TrafficPointsInputModel { MapBoundingBox = rectangle };
            try
            {
                var points = await DataSdk.Maps.GetTrafficPointsAsync(input, cancelToken);
                if (points != null)
                {
                    data.TrafficPoints = points;
                    this.markerManager.PlotTrafficCountMarkers(data.TrafficPoints);
                }
            }
            catch (Exception exception)
            {
                exception.ProcessError();
                TaskActionsDroid.ToastError("Error retrieving traffic counts");
            }

            return true;
        }

        public void RemoveTrafficCounts()
        {
            // Clears both the stored points and their markers, so a later plot does not bring back
            // stale counts.
            data.TrafficPoints = null;
            markerManager.RemoveAllTrafficCountMarkers();
        }

        /// <summary>
        /// Lazily creates the manager once; later calls return the same instance and ignore the
        /// bundle argument.
        /// </summary>
        public MapMarkerManagerBase CreateMarkerManager(MapAdapterBundle adapterBundle)
            => markerManager ?? (markerManager = new SchoolMapMarkerManager(adapterBundle));

        public MapMarkerManagerBase MarkerManager => markerManager;

        /// <summary>
        /// Updates school marker set and also sets the polygon based from the current search 
        /// </summary>
        /// <param name="context">The context of the search</param>
        /// <param name="clearExisting">Indicates whether to clear the existing highlights and markers first</param>
        public void Update(SchoolSearchContext context, bool clearExisting)
        {
            // Redraws from the response already held in the bundle instead of a new one.
            Update(SearchResponse, context, clearExisting);
        }

        /// <summary>
        /// Updates the property markers set and also sets the polygon based from the current search 
        /// </summary>
        /// <param name="schoolsResponse">The current search response</param>
        /// <param name="context">The search context</param>
        /// <param name="clearExisting">Indicates whether to clear the existing highlights and markers first</param>
        public void Update(PagingSchoolSearchResponse schoolsResponse, SchoolSearchContext context, bool clearExisting)
        {
            // The polygon flag is copied from the context onto the marker manager before the
            // search area and markers are plotted.
            markerManager.ShowSearchAreaPolygon = context.ShowSearchAreaPolygon;
            markerManager.PlotSearchAreaMapPolygon();
            markerManager.UpdateMarkers(schoolsResponse.Results, clearExisting, context.MoveMap);
            // The overlay text is updated only after the markers, so the counts it shows match
            // what was plotted.
            ShowOverlayResults();
        }

        public MapActionsManagerBase CreateActionsManager(MapAdapter adapter)
            => actionsManager ?? (actionsManager = new SchoolMapActionsManager(adapter));

        public MapActionsManagerBase ActionsManager => actionsManager;

        public MapDrawManagerBase CreateDrawManager(MapAdapter adapter)
            => drawManager ?? (drawManager = new SchoolMapDrawManager(adapter));

        public MapDrawManagerBase DrawManager => drawManager;

        /// <summary>
        /// Puts the overlay into its loading state on the UI thread: header shown unless results
        /// are in List view, footer and open button hidden, header text cleared, scope hidden and
        /// refresh indicator shown.
        /// </summary>
        public void ShowOverlayProgress()
            => ApplicationContext.Activity.RunOnUi(() =>
               {
                   if (data.SearchResultsView != CompositeFragmentType.List)
                   {
                       eventManager.Header.ShowOverlay(layoutView, false);
                   }

                   eventManager.Footer.HideOverlay(layoutView, false);
                   actionsManager.HideOpenButton();
                   
                   layoutView.FindViewById<Android.Widget.TextView>(Resource.Id.txt_header).Text = "";
                   layoutView.FindViewById<ViewGroup>(Resource.Id.layout_scope).Visibility = ViewStates.Invisible;
                   layoutView.FindViewById<ViewGroup>(Resource.Id.view_refresh).Visibility = ViewStates.Visible;
               });

        public void ShowOverlayResults()
            => ApplicationContext.Activity.RunOnUi(() =>
               {
                   // "Has results" means the response has a criteria description, not a result
                   // count; a search with zero matches but a description still shows the scope
                   // line.
                   var hasResults = !string.IsNullOrEmpty(SearchResponse.SearchCriteriaAsString);
                   layoutView.FindViewById<Android.Widget.TextView>(Resource.Id.txt_header).Text = hasResults 
                        ? SearchResponse.SearchCriteriaAsString 
                        : "Failed to load results";
                        
                   layoutView.FindViewById<Android.Widget.TextView>(Resource.Id.txt_scope).Text = PropertySearchCriteriaUtilities.Format(SearchResponse.Paging, SearchResponse.ItemCount, SearchResponse.Paging.ItemsCount);
                   // The search-location button stays enabled only while more pages remain to
                   // load.
                   layoutView.FindViewById<Android.Widget.Button>(Resource.Id.btn_search_location).Enabled = !SearchResponse.FullyLoaded;
                   layoutView.FindViewById<Android.Widget.LinearLayout>(Resource.Id.layout_scope).Visibility = hasResults ? ViewStates.Visible : ViewStates.Invisible;
                   layoutView.FindViewById<ViewGroup>(Resource.Id.view_refresh).Visibility = ViewStates.Gone;

                   // In List view the header overlay is hidden; in any other view the header and
                   // footer are shown with animation.
                   if (data.SearchResultsView != CompositeFragmentType.List)
                   {
                       ShowOverlays(true);
                   }
                   else
                   {
                       eventManager.Header.HideOverlay(layoutView, false);
                   }

                   actionsManager.ShowOpenButton();
               });

        private void ShowOverlays(bool animate)
        {
            eventManager.Header.ShowOverlay(layoutView, animate);
            eventManager.Footer.ShowOverlay(layoutView, animate);
        }
        
        public SearchResultView GetHighlight() => highlightedSearchResult;

        /// <summary>
        /// Only stores the value; unlike RemoveHighlight it plots nothing on the map.
        /// </summary>
        public void SetHighlight(SearchResultView highlightedSearchResult)
            => this.highlightedSearchResult = highlightedSearchResult;

        public void RemoveHighlight()
        {
            // The marker highlight is cleared first and the stored highlight second; the card
            // views are hidden later on the UI thread.
            markerManager.PlotHighlight(null);
            highlightedSearchResult = null;

            ApplicationContext.Activity.RunOnUi(() =>
            {
                var stackedCardView = layoutView.FindViewById(Resource.Id.layout_stacked_card);
                var smallCardView = layoutView.FindViewById(Resource.Id.card_small);
                // Both card views must exist in this layout before either is hidden.
                if (stackedCardView != null && smallCardView != null)
                {
                    // The chained assignment sets both views to Gone.
                    stackedCardView.Visibility = smallCardView.Visibility = ViewStates.Gone;
                }
            });
        }

        public MapEventManagerBase EventManager => eventManager;

        /// <summary>
        /// Shows progress, awaits the next page on the stored response, plots the paged markers and
        /// restores the overlay; any exception from loading reaches the caller before
        /// PlotMarkersPaged and ShowOverlayResults run.
        /// </summary>
        public async Task LoadNextPage(CancellationToken cancellationToken = default)
        {
            ShowOverlayProgress();
            await SearchResponse.LoadNextPage(cancellationToken);
            markerManager.PlotMarkersPaged(true);
            ShowOverlayResults();
        }

        public bool IsFullyLoaded => SearchResponse.FullyLoaded;

        /// <summary>
        /// Null when there is no response; otherwise the search area's polygons from the stored
        /// response.
        /// </summary>
        public List<GeoPolygonModel> GeoPolygons => SearchResponse?.SearchArea.SearchAreaMapPolygons;

        /// <summary>
        /// Reads and writes pass through to the bundle, so the plugin and anything else holding the
        /// bundle see the same response.
        /// </summary>
        public PagingSchoolSearchResponse SearchResponse
        {
            get => data.SearchResponse;
            set => data.SearchResponse = value;
        }

        public string SearchDescription => data.SearchResponse?.SearchCriteriaAsString;

        public SchoolResultsFragmentBundle Data => data;

        /// <summary>
        /// Set from outside; QueryNearby reads its MovementManager, so it must be assigned before
        /// that call.
        /// </summary>
        public MapAdapterBundle AdapterBundle { get; set; }
        /// <summary>
        /// Set only in the constructor; a non-empty value sends every Query through the messenger
        /// instead of searching locally.
        /// </summary>
        public Guid InstanceId { get; private set; }
    }
}
