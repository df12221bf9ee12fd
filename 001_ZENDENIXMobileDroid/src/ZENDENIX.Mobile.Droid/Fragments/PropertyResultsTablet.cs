/*
 * Two tablet fragments for search results. TabletPropertyMapFragment listens for property search
 * responses meant for its container and redraws the map with them. It relays marker, group and
 * traffic count taps from the map event manager to its own events, and it keeps the selected
 * property highlighted. TabletSchoolResultsCompositeFragment lays out map, list, details and
 * traffic count fragments in navigator columns and runs school searches on request. It sends each
 * response back through the message hub with its own InstanceId and keeps the selected school the
 * same across details, list and map. Both fragments talk to the rest of the app mainly through
 * MessageHub messages, matched by correlation or search criteria ids.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content.Res;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Shared.Sdk;
using Android.Runtime;
using ZENDENIX.Mobile.Shared;
using Android.OS;
using Color = Android.Graphics.Color;

namespace ZENDENIX.Mobile.Droid.Fragments
{
	/// <summary>
	/// Map fragment for the tablet property results screen; its selection events report back
	/// whether a subscriber handled the tap, and that result is returned to the map event manager.
	/// </summary>
	public class TabletPropertyMapFragment : PropertyMapFragment {
        public event EventHandler<PropertySelectedEventArgs> PropertySelected;
        public event EventHandler<PropertyGroupSelectedEventArgs> PropertyGroupSelected;
        public event EventHandler<TrafficCountSelectedEventArgs> TrafficCountSelected;

        public bool TouchCameraMoveEventsEnabled { get; set; }

        public override void OnCreate (Bundle savedInstanceState)
		{
            base.OnCreate (savedInstanceState);
			
            // Passing false keeps this fragment from adding items to the activity's options menu.
            SetHasOptionsMenu(false);
        }

        public override void SubscribeToMessages()
        {
            base.SubscribeToMessages();
            
            // A response is taken when its correlation id is this ContainerId, or when it is a
            // paged result and the current navigation fragment is the property results composite
            // whose InstanceId equals this ContainerId.
            Subscriptions.Add<PropertySearchResponseMessage>((m) =>
            {
                bool isFromSearchResults =
                    m.SearchContext.PagedResults &&
                    NavigationHelper.CurrentFragment is TabletPropertyResultsCompositeFragment &&
                    (NavigationHelper.CurrentFragment as TabletPropertyResultsCompositeFragment).InstanceId == ContainerId;

                if (m.CorrelationId == ContainerId || isFromSearchResults)
                {
                    // Responses whose search context came from the map are dropped here, so a
                    // search started from the map does not refresh this fragment through this
                    // handler.
                    bool isFromMap = m.SearchContext.Source == CompositeFragmentType.Map;
                    
                    if (isFromMap)
                    {
                        return;
                    }

                    Refresh(m.PropertySearchResponse, m.SearchContext, () =>
                    {
                        // The callback runs after Refresh; if data is still null, UpdateSelection
                        // would fail when it writes data.SelectedProperty, so it stops here.
                        if (data == null) return;
                        UpdateSelection(m.SearchContext.Property);
                    });
                }
            });

            Subscriptions.Add<FragmentRefreshMessage>((m) =>
            {
                // Only a refresh for the same saved search criteria id as this fragment's
                // filter/sorting bundle applies; the overlay and saved button are view work, so
                // they are run on the UI thread.
                if (data.FilterSortingBundle != null && m.SearchCriteriaId == data.FilterSortingBundle.SearchCriteriaId) {
                    RunOnUi(() =>
                    {
                        ShowOverlayResults();
                        UpdateSavedButton(m.IsSaved);
                    });                                       
                }
            });
        }
		
        protected override void SetupEvents()
        {
            base.SetupEvents();

            var plugin = base.plugin.EventManager as Adapters.PropertyMapEventManager;
            // Each handler stores the fragment's result in e.Handled, so a map tap counts as
            // consumed only when a subscriber of this fragment's event marked it handled.
            plugin.PropertySelected += (sender, e) => { e.Handled = OnPropertySelected(this, e); };
            plugin.PropertyGroupSelected += (sender, e) => { e.Handled = OnPropertyGroupSelected(this, e); };
            plugin.TrafficCountSelected += (sender, e) => { e.Handled = OnTrafficCountSelected(this, e); };
        }

        protected override void Initialized()
        {
            // Puts back the highlight for a selection already stored in the bundle when the map
            // finishes initializing.
            if (data.SelectedProperty != null)
            {
                UpdateSelection(data.SelectedProperty);
            }
        }

        public void UpdateSelection(PropertySearchResultView property)
        {
            // The selection is stored before the plugin check, so it is kept even when the map
            // plugin is not ready yet; a null property goes to ClearSelection instead.
            data.SelectedProperty = property;
            
            if (data.SelectedProperty == null)
            {
                ClearSelection();
                return;
            }

            if (plugin != null)
            {
                // The result view is wrapped in a SearchResultView for the highlight, and the
                // marker manager then plots the highlight marker.
                plugin.SetHighlight(new SearchResultView(property));
                plugin.MarkerManager.PlotHighlight();
            }
        }

        public void ClearSelection()
        {
            // Clears the stored selection even without a plugin; the map highlight is removed only
            // when a plugin exists.
            data.SelectedProperty = null;

            if (plugin != null)
            {
                plugin.RemoveHighlight();
            }
        }

        protected bool OnPropertySelected(object sender, PropertySelectedEventArgs e)
        {
            // With no subscribers the method returns false, so the event manager treats the tap as
            // not handled.
            if (PropertySelected != null)
            {
                PropertySelected(sender, e);
                return e.Handled;
            }

            return false;
        }

        protected bool OnPropertyGroupSelected(object sender, PropertyGroupSelectedEventArgs e)
        {
            if (PropertyGroupSelected != null)
            {
                PropertyGroupSelected(sender, e);
                return e.Handled;
            }

            return false;
        }

        protected bool OnTrafficCountSelected(object sender, TrafficCountSelectedEventArgs e)
        {
            if (TrafficCountSelected != null)
            {
                TrafficCountSelected(sender, e);

                // Subscribers can set DisableTrafficCounts to turn the traffic count layer off
                // after a selection.
                if (e.DisableTrafficCounts)
                {
                    ToggleTrafficCounts(false);
                }

                return e.Handled;
            }

            return false;
        }

        public void DeselectTrafficCountOrDetailsView(bool disableEventBubble = false)
        {
            // Passes the fragment's layout view to the event manager, along with the flag that
            // controls whether the deselection is reported back as an event.
            plugin.EventManager.DeselectTrafficCountOrDetailsView(layoutView, disableEventBubble);
        }

        public void UpdateOverlayVisibility(bool visible)
        {
            if (plugin != null)
            {
                // Does nothing until the map plugin exists.
                plugin.EventManager.UpdateOverlayVisibility(layoutView, visible);
            }
        }

        public void HideRedoSearchButton()
        {
            Adapter.Bundle.ChangeStateManager.ToggleRedoSearchButtonVisibility(show: false);
        }

        protected override void OnSortChanged(SortColumnViewModel sortOption)
        {
            // The sort is written into the criteria object of the current response, and that same
            // object is published again.
            var searchCriteria = data.SearchResponse.Criteria;
            searchCriteria.Sorting = PropertySearchCriteriaUtilities.ToSortingModel(sortOption);

            // Using ContainerId as the correlation id means the resulting
            // PropertySearchResponseMessage passes this fragment's own subscription filter.
            var message = new PropertySearchCriteriaModelMessage(this, ContainerId, searchCriteria);
            message.SearchContext.ShowSearchAreaPolygon = true;
            MessageHub.PublishAsync(message);
        }

        protected override void OnFiltersChanged(SearchCriteriaSettings filterCriteria)
        {
            var searchCriteria = GetFilterCriteria(filterCriteria);

            var message = new PropertySearchCriteriaModelMessage(this, ContainerId, searchCriteria);
            // The search area polygon is shown only when the criteria already have a saved
            // SearchCriteriaId; ResetFilters marks this as a filter change.
            message.SearchContext.ShowSearchAreaPolygon = searchCriteria.SearchCriteriaId.HasValue;
            message.SearchContext.ResetFilters = true;

            MessageHub.PublishAsync(message);
        }

        protected override void OnSavedChanged()
        {
            // Saving needs an initialized filter/sorting bundle, which exists only after a search
            // has run; otherwise the user gets an error dialog.
            if (data.FilterSortingBundle.Initialized)
            {
                ToggleSavedSearch((bundle) =>
                {
                    // The broadcast carries the criteria id and saved state, which the
                    // FragmentRefreshMessage subscription above matches to update the overlay and
                    // saved button.
                    MessageHub.PublishAsync(new FragmentRefreshMessage(this, CommonEnums.RefreshType.SavedSearchChanged)
                    {
                        SearchCriteriaId = bundle.SearchCriteriaId,
                        IsSaved = bundle.IsSaved
                    });
                });
            }
            else
            {
                Activity.NotificationDialogBuilder().Error("You must execute a search before you can save");
            }
        }

        protected override void SetFragmentTag()
        {
            //no tag needed. this fragment is not dynamically retrieved from fragment manager
        }

        protected override void OnPauseSetLocationUpdates()
        {
            //noop. Property results table does not need to do this.
        }

        protected override void OnResumeSetLocationUpdates()
        {
            //noop. Property results table does not need to do this.
        }
    }

    /// <summary>
    /// Composite fragment that holds the school map, list, details and traffic count fragments in
    /// three navigator columns of a swipeable horizontal scroll view.
    /// </summary>
    public class TabletSchoolResultsCompositeFragment : CompositeFragment<SchoolResultsFragmentBundle>
    {
        protected TabletResultsCompositeFragmentNavigator navigator;

        protected SwipeableHorizontalScrollView ScrollView
        {
            // Uses an "as" cast, so this is null when the root layout is not a
            // SwipeableHorizontalScrollView.
            get { return layoutView as SwipeableHorizontalScrollView; }
        }

        public TabletSchoolResultsCompositeFragment() : base() { }
        public TabletSchoolResultsCompositeFragment(CompositionContext context) : base(context) { }

        public override void OnCreate(Bundle savedInstanceState)
        {
            // Creates an empty bundle before base.OnCreate runs, so the base class always sees
            // data that is not null.
            if (data == null)
                data = new SchoolResultsFragmentBundle();

            base.OnCreate(savedInstanceState);
            SetHasOptionsMenu(true);
            showLoadingDialog = false;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // Fragment event handlers are attached only when there was no navigator, that is on
            // first creation or after OnDestroy cleared it. Navigator handlers are attached to
            // each new navigator.
            var setupFragmentEvents = navigator == null;

            navigator = new TabletResultsCompositeFragmentNavigator(ScrollView, InstanceId, false, true);

            AddNavigationColumns();
            // Flushes pending child fragment transactions so the FindFragmentByTag lookups in the
            // setup calls below can find the child fragments.
            ChildFragmentManager.ExecutePendingTransactions();

            if (setupFragmentEvents) SetupFragmentEvents();
            SetupNavigatorEvents();

            Initialized();
        }

        public override void SubscribeToMessages()
        {
            base.SubscribeToMessages();

            Subscriptions.Add<SchoolSearchRequestMessage>((message) =>
            {
                // Only requests addressed to this instance start a search.
                if (message.CorrelationId == InstanceId)
                {
                    Requery(message.SchoolSearchRequest, message.SearchContext);
                }
            });

            Subscriptions.Add<MapActionBarChangedMessage>((message) =>
            {
                RunOnUi(() =>
                {
                    var actionBar = Activity.ActionBar;

                    // When the map action bar goes back to Default, the tablet custom view is
                    // loaded again and its handlers and color are set up, because setting a new
                    // custom view replaces the buttons.
                    if (actionBar != null && message.Content == UIEnums.PropertyMapActionBar.Default)
                    {
                        actionBar.SetCustomView(Resource.Layout.FragmentTabletActionBarLayout);
                        SetupDefaultActionBarEvents(actionBar);
                        SetupCustomActionBarEvents(actionBar);
                        UpdateActionBarColor();
                    }
                });
            });
        }

        private void Initialized()
        {
            // The navigator starts with the results view (map or list) stored in the bundle.
            navigator.Init(data.SearchResultsView, AmbientColumnDisplayMode.Visible);

            // A school already selected in the bundle reopens the details column and shows that
            // school.
            if (data.SelectedSchool != null)
            {
                var details = FindFragmentByTag<TabletSchoolDetailsFragment>();
                navigator.DisplayDetails(CompositeFragmentType.Details);
                details.Display(data.SelectedSchool);
            }

            if (data.SearchResponse != null)
            {
                var message = new SchoolSearchResponseMessage(this, InstanceId, data.SearchResponse);

                message.SearchContext = new SchoolSearchContext()
                {
                    ClearSelection = false,
                    School = data.SelectedSchool
                };

                // A stored response is published again after a 500 ms delay with ClearSelection
                // false, so listeners get the previous results without losing the selected school;
                // cts cancels both the delay and the task.
                Task.Run(async () =>
                {
                    await Task.Delay(500, cts.Token);
                    MessageHub.PublishAsync(message);
                }, cts.Token).LogExceptions();
            }
        }

        //add the fragments here and set the column bounds for the glide
        protected virtual void AddNavigationColumns()
        {
            // Map goes in the thirds frame, list and details in the left and right half frames,
            // and traffic counts in their own frame.
            var map = new EmbeddedCompositeFragment()
            {
                Type = CompositeFragmentType.Map,
                Layout = layoutView.FindViewById<FrameLayout>(Resource.Id.ColumnThirds)
            };
                
            var list = new EmbeddedCompositeFragment() {
                Type = CompositeFragmentType.List,
                Layout = layoutView.FindViewById<FrameLayout>(Resource.Id.ColumnHalfLeft)
            };

            var details = new EmbeddedCompositeFragment()
            {
                Type = CompositeFragmentType.Details,
                Layout = layoutView.FindViewById<FrameLayout>(Resource.Id.ColumnHalfRight)
            };

            var trafficCounts = new EmbeddedCompositeFragment()
            {
                Type = CompositeFragmentType.TrafficCountDetails,
                Layout = layoutView.FindViewById<FrameLayout>(Resource.Id.ColumnTrafficCounts)
            };

            var mapColumn = new CompositeFragmentNavigatorColumn(layoutView.FindViewById<RelativeLayout>(Resource.Id.ScrollableColumnMap));
            mapColumn.AddFragment(map);
            navigator.AddColumn(mapColumn);

            var searchResultsColumn = new CompositeFragmentNavigatorColumn(layoutView.FindViewById<RelativeLayout>(Resource.Id.ScrollableColumnSearchResults));
            searchResultsColumn.AddFragment(list);
            navigator.AddColumn(searchResultsColumn);

            // Details and traffic count details share the third column, and the navigator picks
            // which one it shows through DisplayDetails and HideDetails.
            var detailsColumn = new CompositeFragmentNavigatorColumn(layoutView.FindViewById<RelativeLayout>(Resource.Id.ScrollableColumnDetails));
            detailsColumn.AddFragment(details);
            detailsColumn.AddFragment(trafficCounts);
            navigator.AddColumn(detailsColumn);
        }

        private void Requery(SchoolSearchInputModel request, SchoolSearchContext context)
        {
            var map = FindFragmentByTag<TabletSchoolMapFragment>();
            var list = FindFragmentByTag<TabletSchoolListFragment>();

            // Progress overlays are shown on whichever of map and list exist before the search
            // starts.
            if (map != null) map.ShowOverlayProgress();
            if (list != null) list.ShowOverlayProgress();

            // A new token source is created for each requery, and this search and its delayed work
            // use that token.
            cts = new CancellationTokenSource();

            Task.Run(async() =>
            {
                // A request without a SearchCriteriaId runs a full search. Otherwise only its
                // user-entered criteria are run again, with false as the second argument.
                var firstSearch = !request.SearchCriteriaId.HasValue;

                try
                {
                    var response = await (firstSearch ? data.ExecuteSearchAsync(request, cts.Token) : data.ReexecuteSearchAsync(request.UserEnteredCriteria, false, cts.Token));
                    var message = new SchoolSearchResponseMessage(this, InstanceId, response);
                    context.School = data.SelectedSchool;

                    message.SearchContext = context;
                    // The response always clears the current selection, but the context still
                    // carries the selected school.
                    message.SearchContext.ClearSelection = true;

                    MessageHub.PublishAsync(message);
                }
                catch (Exception e)
                {
                    e.ProcessError();
                    // On failure an empty PagingSchoolSearchResponse is still published with the
                    // same context, so subscribers get a response in either case; the user also
                    // sees an error toast.
                    var message = new SchoolSearchResponseMessage(this, InstanceId, new PagingSchoolSearchResponse());
                    context.School = data.SelectedSchool;

                    message.SearchContext = context;
                    message.SearchContext.ClearSelection = true;

                    MessageHub.PublishAsync(message);
                    TaskActionsDroid.ToastError("Error retrieving search results");
                }
            }, cts.Token).LogExceptions(); ;
        }

        private void SetupFragmentEvents()
        {
            // The four child fragments must already be attached under their tags, because their
            // events are subscribed directly.
            var mapFragment = FindFragmentByTag<TabletSchoolMapFragment>();
            var schoolListFragment = FindFragmentByTag<TabletSchoolListFragment>();
            var schoolDetailsFragment = FindFragmentByTag<TabletSchoolDetailsFragment>();
            var trafficCountDetailsFragment = FindFragmentByTag<TabletTrafficCountDetailsFragment>();

            //Map
            mapFragment.SchoolSelected += OnSchoolSelected;
            mapFragment.TrafficCountSelected += OnTrafficCountSelected;

            //List
            schoolListFragment.SchoolSelected += OnSchoolSelected;

            //Details
            schoolDetailsFragment.SchoolSelected += OnSchoolSelected;

            //Traffic Count Details
            trafficCountDetailsFragment.TrafficCountSelected += OnTrafficCountSelected;

            // Map settings open on top of the current screen (added, not replaced), with the
            // legend hidden and the panel on the right.
            schoolListFragment.ShowMapSettings += (sender, e) =>
            {
                var navContext = NavigationContext.Default();

                navContext.Data.PutObject(EXTRA_DATA, new MapSettingsFragmentBundle
                {
                    HideLegend = true,
                    ShowOnRight = true
                });

                navContext.AddInsteadOfReplace = true;

                NavigationHelper.Redirect<MapSettingsFragment>(navContext);
            };

        }

        private void SetupNavigatorEvents()
        {
            // The map fragment is looked up once here, and the handlers below keep that instance.
            var mapFragment = FindFragmentByTag<TabletSchoolMapFragment>();

            //Changed when he dragged the slider so that we can tell the map to resize.
            navigator.MapResized += (sender, e) =>
            {
                // Waits 300 ms on the UI thread, then re-fits the map to its bounds after the
                // column resize, if the map adapter exists.
                Activity.RunOnUiAfterDelay(() =>
                {
                    if (mapFragment != null && mapFragment.Adapter != null)
                        mapFragment.Adapter.Bundle.MovementManager.AnimateToBounds(false);
                }, 300, cts.Token);
            };

            navigator.MapAndListShownTogether += (sender, e) =>
            {
                // The bundle is given to the map fragment if it has none yet; the overlay is shown
                // only when map and list are not on screen together.
                if (mapFragment.Data == null) mapFragment.Data = data;

                mapFragment.UpdateOverlayVisibility(!e);
            };
        }

        private void OnSchoolSelected(object sender, SchoolSelectedEventArgs e)
        {
            if (e.Item != null)
            {
                // The list scrolls to the school only when the selection came from the map; a null
                // item clears the selection. Every selection event is marked handled.
                SelectSchool(e.Item, sender is TabletSchoolMapFragment);
            }
            else
            {
                ClearSchool();
            }

            e.Handled = true;
        }

        private void SelectSchool(SchoolViewModel school, bool scrollToSchool)
        {
            var details = FindFragmentByTag<TabletSchoolDetailsFragment>();
            var list = FindFragmentByTag<TabletSchoolListFragment>();
            var map = FindFragmentByTag<TabletSchoolMapFragment>();

            // Order matters: the selection is stored and the details column opened before the
            // details, list and map fragments are updated with it.
            data.SelectedSchool = school;
            navigator.DisplayDetails(CompositeFragmentType.Details);

            details.Display(data.SelectedSchool);
            list.UpdateSelection(data.SelectedSchool, scrollToSchool);
            map.UpdateSelection(data.SelectedSchool);
        }

        protected void ClearSchool(Action callback = null)
        {
            // The callback runs only when no school was selected. When a school is cleared, the
            // details column is hidden and the callback is not called.
            if (data.SelectedSchool != null)
            {
                var list = FindFragmentByTag<TabletSchoolListFragment>();
                var map = FindFragmentByTag<TabletSchoolMapFragment>();

                data.SelectedSchool = null;
                navigator.HideDetails(CompositeFragmentType.Details);

                list.ClearSelection();
                map.ClearSelection();
            }
            else if (callback != null)
            {
                callback();
            }
        }

        private void OnTrafficCountSelected(object sender, TrafficCountSelectedEventArgs e)
        {
            if (e.DeselectTrafficCount)
            {
                var mapFragment = FindFragmentByTag<TabletSchoolMapFragment>();
                // Passes true so the map deselects without reporting the deselection back as
                // another event.
                mapFragment.DeselectTrafficCountOrDetailsView(true);
            }

            // Details are shown for a traffic point, or shown empty when
            // ShowEmptyTrafficCountDetails is set and there is no item; otherwise the traffic
            // count column is hidden.
            if (e.Item != null || e.ShowEmptyTrafficCountDetails)
            {
                SelectTrafficCount(e.Item);
            }
            else
            {
                ClearTrafficCount();
            }

            e.Handled = true;
        }

        private void SelectTrafficCount(TrafficPointViewModel trafficPoint)
        {
            var trafficCountDetails = FindFragmentByTag<TabletTrafficCountDetailsFragment>();

            // If the results column shows the list, it is switched back to the map before traffic
            // count details open.
            if (navigator.SearchResultsView == CompositeFragmentType.List)
            {
                navigator.ToggleMapOrList();
            }

            navigator.DisplayDetails(CompositeFragmentType.TrafficCountDetails);

            if (trafficPoint != null)
                trafficCountDetails.Display(trafficPoint);
            else
                trafficCountDetails.HideDetails();
        }

        private void ClearTrafficCount()
        {
            navigator.HideDetails(CompositeFragmentType.TrafficCountDetails);
        }

        protected override void UpdateActionBarView(ActionBar actionBar)
        {
            actionBar.SetCustomView(Resource.Layout.FragmentTabletActionBarLayout);
        }

        protected override void SetupCustomActionBarEvents(ActionBar actionBar)
        {
            if (actionBar == null) return;

            var actionbarView = actionBar.CustomView;
            var toggleButton = actionbarView.FindViewById<Button>(Resource.Id.ActionBarBtnLeft);
            var searchBtn = actionbarView.FindViewById<ImageButton>(Resource.Id.ActionBarBtnSync);

            // The toggle's first look matches the navigator's current results view.
            UpdateMapListToggle(navigator.SearchResultsView == CompositeFragmentType.List, actionBar);

            toggleButton.Click += (sender, e) =>
            {
                // The new state is written before the navigator switches. For example, while the
                // map is showing, SearchResultsView != List is true, so the button is set for the
                // list and the bundle gets List; then ToggleMapOrList switches the view.
                UpdateMapListToggle(navigator.SearchResultsView != CompositeFragmentType.List, actionBar);
                navigator.ToggleMapOrList();
            };

            searchBtn.Click += (sender, e) =>
            {
                // The radius search runs in the background while the activity shows a wait
                // message, and an error message appears if it fails.
                ApplicationContext.Activity.WaitForTask(Task.Run(async () =>
                {
                    await PropertySearchHelper.ExecuteSearchByRadiusAsync();
                }).LogExceptions(), waitMessage: "Searching for properties...", errorMessage: "Error searching for properties");
            };
        }

        protected void UpdateMapListToggle(bool showingList, ActionBar actionBar = null)
        {
            // With no action bar passed in, the current activity's action bar is used.
            if (actionBar == null) actionBar = ApplicationContext.Activity.ActionBar;

            var toggleButton = actionBar.CustomView.FindViewById<Button>(Resource.Id.ActionBarBtnLeft);

            // Portrait shows a text label for the other panel, and landscape shows an icon. For
            // example, in landscape with showingList false, the list icon is shown.
            if (ScreenHelper.IsPortrait)
                toggleButton.Text = showingList ? Resources.GetString(Resource.String.btn_mappanel_show) : Resources.GetString(Resource.String.btn_listpanel_show);
            else
                toggleButton.SetBackgroundResource(!showingList ? Resource.Drawable.ic_list_circle_blue : Resource.Drawable.ic_map_circle_blue);

            var fragment = this.FindFragmentByTag<TabletSchoolMapFragment>();
            // The same results view is written to this bundle and to the map fragment's bundle so
            // the two stay in sync.
            data.SearchResultsView = fragment.Data.SearchResultsView = showingList ? CompositeFragmentType.List : CompositeFragmentType.Map;
        }

        public override void OnDestroy()
        {
            // Clearing the navigator means a later OnActivityCreated on this instance attaches the
            // fragment event handlers again.
            navigator = null;
            base.OnDestroy();

            // A background task waits five seconds after destruction and then forces a garbage
            // collection.
            Task.Run(async () =>
            {
                await Task.Delay(5.Seconds());
                System.GC.Collect();
            }).LogExceptions();;
        }
	}
}
