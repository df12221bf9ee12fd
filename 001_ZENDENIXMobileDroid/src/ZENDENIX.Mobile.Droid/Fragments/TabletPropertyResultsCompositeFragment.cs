/*
 * Hosts the tablet property search screen: a map, a results list, property details and
 * traffic-count details, placed in navigator columns whose layout depends on screen size and
 * orientation. The first search runs from BuildDataTasks. Later searches run when a
 * PropertySearchCriteriaModelMessage tagged with this InstanceId arrives, and each search
 * publishes a PropertySearchResponseMessage that the child fragments consume. Child fragment
 * events and navigator events all come back here. The shared PropertyResultsFragmentBundle in data
 * holds the selected property and whether the list or the map is shown. OnActivityCreated must
 * build the navigator, add columns, run pending transactions and attach events before any child
 * fragment is looked up by tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Widget;
using static ZENDENIX.Mobile.Shared.CommonEnums;
using ZENDENIX.Mobile.Shared.Sdk;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    public class TabletPropertyResultsCompositeFragment : CompositeFragment<PropertyResultsFragmentBundle>
    {
        /// <summary>
        /// Null until the first OnActivityCreated and set back to null in OnDestroy, so a non-null
        /// value means the one-time setup has already run.
        /// </summary>
        protected TabletResultsCompositeFragmentNavigator navigator;
        /// <summary>
        /// Read in MapResized: when true, the next resize skips the bounds animation, and the flag
        /// is then reset to false.
        /// </summary>
        protected bool disableMapMovement;

        public TabletPropertyResultsCompositeFragment()
        {
        }

        public TabletPropertyResultsCompositeFragment(CompositionContext context) 
            : base(context)
        {
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            // A bundle is created before base.OnCreate when none was supplied, so data is not null
            // for the ContainerId assignment below.
            if (data == null)
                data = new PropertyResultsFragmentBundle();
            base.OnCreate(savedInstanceState);
            data.ContainerId = ContainerId;
            SetHasOptionsMenu(true);
            // Cancel is turned off and no loading dialog appears; search progress shows as
            // overlays on the map and list instead (see GetSearchTask).
            cancelBehavior = CancelBehavior.Disabled;
            disableDataLoad = true;
            showLoadingDialog = false;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // Dirty way of knowing whether the fragment is being re-navigated or created for the first time
            if (navigator != null)
                return;

            // The third argument tells the navigator whether this is the ambient variant.
            navigator = new TabletResultsCompositeFragmentNavigator(ScrollView, InstanceId, this is TabletAmbientCompositeFragment);
            AddNavigationColumns();
            // Pending child transactions run now, so the fragments added with the columns can be
            // found by tag in AttachFragmentEvents and Initialized.
            ChildFragmentManager.ExecutePendingTransactions();
            // Events are attached before GetOrDisplay, so selections that children raise during
            // the first load reach this fragment.
            AttachFragmentEvents();
			Initialized();
            GetOrDisplay();
        }

        private void Initialized()
        {
            // Restores the navigator to the saved results view (list or map) and the ambient
            // column mode.
            navigator.Init(data.SearchResultsView, data.AmbientColumnDisplay);

            if (this is TabletAmbientCompositeFragment)
            {
                // Ambient variant only: the reload arrow shows when the column is a sliver, the
                // plain arrow in any other mode.
                this.layoutView.FindViewById<CachedImageView>(Resource.Id.PropertyList_AmbientIndicatorImageView).SetImageResource(
                    data.AmbientColumnDisplay != AmbientColumnDisplayMode.Sliver
                    ? Theme.AmbientSearchIndicatorArrowDrawableId
                    : Theme.AmbientSearchIndicatorArrowReloadDrawableId);
            }

            // Display details if we have a selected property
            if (data.SelectedProperty != null)
            {
                // The details column is shown first, then filled with the stored property.
                var detailsFragment = FindFragmentByTag<TabletPropertyDetailsFragment>();
                navigator.DisplayDetails(CompositeFragmentType.Details);
                detailsFragment.Display(data.SelectedProperty);
            }
        }

        public override void SubscribeToMessages()
        {
            base.SubscribeToMessages();

            // Handle changes in filters/sorting from other fragments (Google map filters)
            Subscriptions.Add<PropertySearchCriteriaModelMessage>(m =>
            {
                // Only criteria tagged with this InstanceId are handled. Wait blocks until the
                // search ends, and because GetSearchTask rethrows after publishing, a failed
                // search throws an AggregateException out of Wait.
                if (m.CorrelationId == InstanceId && m.PropertySearchCriteriaModel != null)
                    GetSearchTask(m.PropertySearchCriteriaModel, m.SearchContext, false).Wait();
            });

            // Refresh the search results list item when changes occur in other parts of the app
            Subscriptions.Add<FragmentRefreshMessage>(m =>
            {
                if (m.Content == RefreshType.SavedPropertyChanged)
                {
                    // Sets IsSaved in place on the matching cached result; when no response is
                    // loaded, the null-conditional makes this do nothing.
                    var property = data.SearchResponse?.Properties.FirstOrDefault(p => p.PropertyId == m.PropertyId);
                    if (property != null)
                        property.IsSaved = m.IsSaved;
                }
            });

            // Used to refresh the search results when the App Mode changes in the settings menu
            Subscriptions.Add<PropertyModeRefreshMessage>(m =>
            {
                // Marking the cached response as not loaded makes RefreshRequired true; Refresh
                // runs only if the message asks for it.
                if (data != null && data.SearchResponse != null)
                    data.SearchResponse.IsLoaded = false;
                
                if (m.RefreshSearchResults)
                    Refresh();
            });

            // Used to update the search results action bar when the map action bar changes its map type
            Subscriptions.Add<MapActionBarChangedMessage>(m =>
            {
                // The ambient variant keeps its own action bar and ignores map type changes.
                if (this is TabletAmbientCompositeFragment)
                    return;

				RunOnUi(() =>
                {
                    var actionBar = Activity.ActionBar;
                    // The custom view is reinstalled only on a return to Default; because the new
                    // view has new buttons, both event setups and the color are applied again.
                    if (actionBar != null && m.Content == UIEnums.PropertyMapActionBar.Default)
                    {
                        actionBar.SetCustomView(Resource.Layout.Layout_Custom_ActionBar);
                        SetupDefaultActionBarEvents(actionBar);
                        SetupCustomActionBarEvents(actionBar);
                        UpdateActionBarColor();
                    }
                });
            });
        }

        protected virtual void AddNavigationColumns()
        {
            // Each embedded fragment pairs a type with its holder FrameLayout; the same list and
            // details instances are reused by whichever column the branches below put them in.
            var mapFragment = new EmbeddedCompositeFragment { Type = CompositeFragmentType.Map, Layout = layoutView.FindViewById<FrameLayout>(Resource.Id.CompositeFragment_MapFragmentHolder) };
            var listFragment = new EmbeddedCompositeFragment { Type = CompositeFragmentType.List, Layout = layoutView.FindViewById<FrameLayout>(Resource.Id.CompositeFragment_ListFragmentHolder) };
            var listDetailsFragment = new EmbeddedCompositeFragment { Type = CompositeFragmentType.Details, Layout = layoutView.FindViewById<FrameLayout>(Resource.Id.CompositeFragment_ListDetailsFragmentHolder) };
            var trafficCountDetailsFragment = new EmbeddedCompositeFragment { Type = CompositeFragmentType.TrafficCountDetails, Layout = layoutView.FindViewById<FrameLayout>(Resource.Id.CompositeFragment_TrafficCountDetailsFragmentHolder) };

            var mapColumn = new CompositeFragmentNavigatorColumn(layoutView.FindViewById<RelativeLayout>(Resource.Id.CompositeFragment_MapColumn));
            mapColumn.AddFragment(mapFragment);
            // Not XLarge and portrait: column 1 holds map and list toggled in place, column 2
            // holds details and traffic details. Otherwise column 2 holds only the list.
            if (!ScreenHelper.IsXLarge && ScreenHelper.IsPortrait)
                mapColumn.AddFragment(listFragment);
            navigator.AddColumn(mapColumn);

            var listColumn = new CompositeFragmentNavigatorColumn(layoutView.FindViewById<RelativeLayout>(Resource.Id.CompositeFragment_ListColumn));
            if (!ScreenHelper.IsXLarge && ScreenHelper.IsPortrait)
            {
                listColumn.AddFragment(listDetailsFragment);
                listColumn.AddFragment(trafficCountDetailsFragment);
            }
            else
            {
                listColumn.AddFragment(listFragment);
            }
            navigator.AddColumn(listColumn);

            // XLarge or landscape adds a third column for details, which gives map | list |
            // details.
            if (ScreenHelper.IsXLarge || ScreenHelper.IsLandscape)
            {
                var listDetailsColumn = new CompositeFragmentNavigatorColumn(layoutView.FindViewById<RelativeLayout>(Resource.Id.CompositeFragment_DetailsColumn));
                listDetailsColumn.AddFragment(listDetailsFragment);
                listDetailsColumn.AddFragment(trafficCountDetailsFragment);
                navigator.AddColumn(listDetailsColumn);
            }
        }

        protected override List<DataTask> BuildDataTasks()
        {
            var dataTasks = new List<DataTask>();
            // With no starting criteria (nothing stored and no GPS fix), no data task is built and
            // no first search runs.
            var searchCriteria = GetInitialSearchCriteria();

            if (searchCriteria != null)
            {
                // newSearch is true, so the saved-search branch is never taken here and a failure
                // shows no toast.
                var searchResultsTask = GetSearchTask(searchCriteria, new PropertySearchContext { ClearSelection = false, IncludeSearchArea = true }, true);

                dataTasks.Add(new DataTask
                {
                    TaskFactory = () => searchResultsTask,

                    Success = () =>
                    {
                        data.Update(searchResultsTask.Result);
                    },

                    Error = () =>
                    {
                        // On error the response is marked loaded, so RefreshRequired stops asking
                        // for a reload.
                        data.SearchResponse.IsLoaded = true;
                    }
                });
            }

            return dataTasks;
        }

        protected PropertySearchCriteriaModel GetInitialSearchCriteria()
        {
            // Order of precedence: explicit criteria, then criteria from the original request
            // args, then a radius search around the current GPS location.
            var criteria = data.OriginalSearchCriteria ?? data.OriginalSearchRequestArgs?.Criteria;

            if (criteria == null)
            {
                var location = GpsHelper.GetCurrentLocation(false);
                if (location != null && data != null)
                    criteria = data.OriginalSearchCriteria = PropertySearchCriteriaBuilder.BuildForSearchByRadius(location, null, null, true);
                else
                    return null;
            }

            // PropertyMode is overwritten with the current auth mode on stored criteria too, so a
            // mode change applies on the next search.
            criteria.PropertyMode = AuthContext.PropertyMode;
            return criteria;
        }

        protected async Task<PropertySearchResponseView> GetSearchTask(PropertySearchCriteriaModel criteria, PropertySearchContext context, bool newSearch)
        {
            var mapFragment = FindFragmentByTag<TabletPropertyMapFragment>();
            var listFragment = FindFragmentByTag<TabletPropertyListFragment>();

            // Progress overlays go on any children already present; they are cleared by the
            // response handlers.
            if (mapFragment != null) mapFragment.ShowOverlayProgress();
            if (listFragment != null) listFragment.ShowOverlayProgress();

            // The first criteria seen are kept as the original; later searches do not replace
            // them.
            if (data.OriginalSearchCriteria == null)
                data.OriginalSearchCriteria = criteria;

            // A follow-up search on saved criteria (with a SearchCriteriaId) passes ResetFilters.
            // Any other search forwards the original PlaceId instead. Both use cts.Token and yield
            // a null result if data is gone.
            var retrieval = !newSearch && criteria.SearchCriteriaId.HasValue
                ? () => data != null
                    ? data.ExecuteSearchAsync(new PropertySearchRequestArgs
                    {
                        Criteria = criteria,
                        ResetFilters = context.ResetFilters,
                        IncludeSearchArea = context.IncludeSearchArea
                    }, cts.Token)
                    : Task.FromResult<PropertySearchResponseView>(null)
                : (Func<Task<PropertySearchResponseView>>)
                    (() => data != null
                        ? data.ExecuteSearchAsync(new PropertySearchRequestArgs
                        {
                            Criteria = criteria,
                            PlaceId = data.OriginalSearchRequestArgs?.PlaceId,
                            IncludeSearchArea = context.IncludeSearchArea
                        }, cts.Token)
                        : Task.FromResult<PropertySearchResponseView>(null));
            try
            {
                var result = await retrieval();

                var searchResponseMessage = new PropertySearchResponseMessage(this, InstanceId, result);
                // The current selection rides along in the context, so the list's refresh callback
                // can highlight it again.
                context.Property = data != null ? data.SelectedProperty : null;
                searchResponseMessage.SearchContext = context;
                MessageHub.PublishAsync(searchResponseMessage);

                return result;
            }
            catch (Exception ex)
            {
                TaskActionsDroid.ProcessError(ex);

                // A null-response message is still published on failure, so subscribers learn the
                // search has ended.
                var searchResponseMessage = new PropertySearchResponseMessage(this, InstanceId, null);
                context.Property = data != null ? data.SelectedProperty : null;
                searchResponseMessage.SearchContext = context;
                MessageHub.PublishAsync(searchResponseMessage);

                // Only follow-up searches toast; errors in the first load go to the data task's
                // Error handler through the rethrow.
                if (!newSearch)
                    TaskActionsDroid.ToastError("Error retrieving search results");

                throw;
            }
        }

        private void AttachFragmentEvents()
        {
            var mapFragment = FindFragmentByTag<TabletPropertyMapFragment>();
            var listFragment = FindFragmentByTag<TabletPropertyListFragment>();
            var listDetailsFragment = FindFragmentByTag<TabletPropertyDetailsFragment>();
            var trafficCountDetailsFragment = FindFragmentByTag<TabletTrafficCountDetailsFragment>();

            // Map/list events
            mapFragment.PropertySelected += OnPropertySelected;
            mapFragment.PropertyGroupSelected += OnPropertyGroupSelected;
            mapFragment.TrafficCountSelected += OnTrafficCountSelected;
            listFragment.PropertySelected += OnPropertySelected;
            listDetailsFragment.PropertySelected += OnPropertySelected;
            trafficCountDetailsFragment.TrafficCountSelected += OnTrafficCountSelected;

            // Map actions for list
            listFragment.ShowMapSettings += ShowMapSettings;

            // Navigator
            navigator.MapResized += MapResized;
            navigator.MapAndListShownTogether += MapAndListShownTogether;
        }

        private void OnPropertySelected(object sender, PropertySelectedEventArgs e)
        {
            if (e.Item != null)
            {
                // Only selections from the map scroll the list; a row tap happens where the row is
                // already visible.
                SelectProperty(e.Item, sender is TabletPropertyMapFragment);
            }
            else
            {
                ClearProperty();
            }

            // Marks the event as consumed once this fragment has applied it.
            e.Handled = true;
        }

        private void SelectProperty(PropertySearchResultView property, bool scrollToProperty)
        {
            var detailsFragment = FindFragmentByTag<TabletPropertyDetailsFragment>();
            var listFragment = FindFragmentByTag<TabletPropertyListFragment>();
            var mapFragment = FindFragmentByTag<TabletPropertyMapFragment>();

            // Order: store the selection, reveal the details column, fill it, then sync the list
            // and the map highlight.
            data.SelectedProperty = property;
            navigator.DisplayDetails(CompositeFragmentType.Details);
            detailsFragment.Display(property);
            listFragment.UpdateSelection(property, scrollToProperty);
            mapFragment.UpdateSelection(property);
        }

        protected void ClearProperty(Action callback = null)
        {
            // With nothing selected, the callback still runs right away, so callers always get it
            // exactly once.
            if (data.SelectedProperty != null)
            {
                var listFragment = FindFragmentByTag<TabletPropertyListFragment>();
                var mapFragment = FindFragmentByTag<TabletPropertyMapFragment>();

                data.SelectedProperty = null;
                navigator.HideDetails(CompositeFragmentType.Details, callback);
                listFragment.ClearSelection();
                mapFragment.ClearSelection();
            }
            else
            {
                callback?.Invoke();
            }
        }

        private void OnPropertyGroupSelected(object sender, PropertyGroupSelectedEventArgs e)
        {
            // In portrait while the list is shown, a group tap switches to the map. It is posted
            // to a Handler, so the toggle runs after the current event dispatch ends.
            if (ScreenHelper.IsPortrait && navigator.SearchResultsView == CompositeFragmentType.List)
            {
                new Handler().Post(() =>
                {
                    UpdateMapListToggle(false);
                    navigator.ToggleMapOrList();
                });
                e.Handled = true;
            }
        }

        private void OnTrafficCountSelected(object sender, TrafficCountSelectedEventArgs e)
        {
            var mapFragment = FindFragmentByTag<TabletPropertyMapFragment>();

            if (e.DeselectTrafficCount)
                mapFragment.DeselectTrafficCountOrDetailsView(true);

            // Details appear for a point or when empty details are asked for; otherwise the
            // traffic-count details are hidden.
            if (e.Item != null || e.ShowEmptyTrafficCountDetails)
                SelectTrafficCount(e.Item);
            else
                ClearTrafficCount();

            e.Handled = true;

            if(e.DisableTrafficCounts)
                mapFragment.ToggleTrafficCounts(false);
        }

        private void SelectTrafficCount(TrafficPointViewModel trafficPoint)
        {
            var trafficCountDetailsFragment = FindFragmentByTag<TabletTrafficCountDetailsFragment>();

            // Traffic counts come from the map, so a list view is first switched to the map.
            if (navigator.SearchResultsView == CompositeFragmentType.List)
                navigator.ToggleMapOrList();

            navigator.DisplayDetails(CompositeFragmentType.TrafficCountDetails);

            if (trafficPoint != null)
                trafficCountDetailsFragment.Display(trafficPoint);
            else
                trafficCountDetailsFragment.HideDetails();
        }

        private void ClearTrafficCount()
        {
            navigator.HideDetails(CompositeFragmentType.TrafficCountDetails);
        }

        private void ShowMapSettings(object sender, EventArgs e)
        {
            // Toggles the view and marks the toggle as not showing the list. Map settings then
            // open on the right, added on top of the current screen instead of replacing it.
            navigator.ToggleMapOrList();
            UpdateMapListToggle(false);
            var context = NavigationContext.Default();
            context.Data.PutObject(EXTRA_DATA, new MapSettingsFragmentBundle { HideLegend = false, ShowOnRight = true });
            context.AddInsteadOfReplace = true;
            NavigationHelper.Redirect<MapSettingsFragment>(context);
        }

        private void MapResized(object sender, EventArgs e)
        {
            // Runs 300 ms later and is cancelled by cts. The map animates to its bounds unless
            // disableMapMovement is set, and the flag is cleared either way.
            Activity.RunOnUiAfterDelay(() =>
            {
                var mapFragment = FindFragmentByTag<TabletPropertyMapFragment>();
                if(!disableMapMovement && mapFragment != null && mapFragment.Adapter != null && mapFragment.Plugin != null)
                    mapFragment.Adapter.Bundle.MovementManager.AnimateToBounds(false);
                disableMapMovement = false;
            }, 300, cts.Token);
        }

        private void MapAndListShownTogether(object sender, bool e)
        {
            var mapFragment = FindFragmentByTag<TabletPropertyMapFragment>();
            // Shares this bundle with the map if it has none; the map overlay is hidden while the
            // map and list are shown together.
            if (mapFragment.Data == null)
                mapFragment.Data = data;
            mapFragment.UpdateOverlayVisibility(!e);
        }

        protected override void UpdateActionBarView(ActionBar actionBar)
        {
            actionBar.SetCustomView(Resource.Layout.Layout_Custom_ActionBar);
        }

        protected override void SetupCustomActionBarEvents(ActionBar actionBar)
        {
            if (actionBar == null)
                return;

            var view = actionBar.CustomView;
            var searchButton = view.FindViewById<Button>(Resource.Id.CustomActionBar_NavigationButton);
            var searchHereButton = view.FindViewById<ImageButton>(Resource.Id.CustomActionBar_PrimaryButton);

            // The button first reflects the current view.
            UpdateMapListToggle(navigator.SearchResultsView == CompositeFragmentType.List, actionBar);
            searchButton.Click += (sender, e) =>
            {
                // The label is computed for the state after the toggle. For example, while showing
                // the list this passes false, so the button offers "show list", and the navigator
                // then switches to the map.
                UpdateMapListToggle(navigator.SearchResultsView != CompositeFragmentType.List, actionBar);
                navigator.ToggleMapOrList();
            };

            if (searchHereButton != null)
                searchHereButton.Click += (sender, e) =>
                {
                    // Perform the async task in this method
                    ApplicationContext.Activity.WaitForTask(Task.Run(async () => { await PropertySearchHelper.ExecuteSearchByRadiusAsync(); }).LogExceptions(), "Searching for properties...", errorMessage: "Error searching for properties");
                };
        }

        protected void UpdateMapListToggle(bool showingList, ActionBar actionBar = null)
        {
            if (actionBar == null)
                actionBar = ApplicationContext.Activity.ActionBar;

            var searchButton = actionBar.CustomView.FindViewById<Button>(Resource.Id.CustomActionBar_NavigationButton);

            if(searchButton != null)
            {
                // Portrait shows a text label naming the other view; landscape swaps the icon
                // instead.
                if (ScreenHelper.IsPortrait)
                    searchButton.Text = showingList
                        ? Resources.GetString(Resource.String.PropertySearch_ShowMap)
                        : Resources.GetString(Resource.String.PropertySearch_ShowList);
                else
                    searchButton.SetBackgroundResource(!showingList
                        ? Resource.Drawable.Icon_SearchResults_Rounded
                        : Resource.Drawable.Icon_Map_Rounded);
            }

            var mapFragment = FindFragmentByTag<TabletPropertyMapFragment>();
            // The choice is written to both this bundle and the map's bundle, so mapFragment.Data
            // must already be set.
            data.SearchResultsView = mapFragment.Data.SearchResultsView = showingList ? CompositeFragmentType.List : CompositeFragmentType.Map;
        }

        public override void OnDestroy()
        {
            // Clearing the navigator lets the next OnActivityCreated run the full setup again.
            navigator = null;

            base.OnDestroy();

            Task.Run(async () => 
            {
                // Give the activity an extra few seconds to clear out and then clear out the view cache
                await Task.Delay(5.Seconds());
                GC.Collect();
            }).LogExceptions();
        }

        /// <summary>
        /// A refresh is needed when there is no bundle or response, or when the response is not
        /// loaded; the mode-change handler and the data task's error path both set IsLoaded.
        /// </summary>
        protected override bool RefreshRequired => data == null || data.SearchResponse == null || !data.SearchResponse.IsLoaded;
        /// <summary>
        /// The scroll view is looked up in layoutView on each access.
        /// </summary>
        protected SwipeableHorizontalScrollView ScrollView => this.layoutView.FindViewById<SwipeableHorizontalScrollView>(Resource.Id.CompositeFragment_CompositeFragmentWindow);
    }
}
