/*
 * Shows two cached lists, saved properties and saved searches. On phones and on some tablets they
 * are swapped with tabs. BuildDataTasks fetches both lists into the bundle, and RefreshRequired is
 * true while either one is null. A refresh message received while this fragment is off top clears
 * only the list it concerns. Tapping a search reruns it behind a wait dialog. A swipe behaviour
 * wrapped around the search adapter removes rows from data.Searches. The chosen tab is kept in the
 * bundle as VisibleTab, so it survives rebuilding the view.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Adapters;
using ZENDENIX.Mobile.Droid.Controls;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static ZENDENIX.Mobile.Droid.NavigationHelper;
using static ZENDENIX.Mobile.Shared.CommonEnums;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    public class SavedFragmentBundle : ListFragmentBundleBase
    {
        public List<PropertySearchResultView> Properties { get; set; }
        public List<SavedPropertySearchDetailViewModel> Searches { get; set; }
        public TabType VisibleTab { get; set; }
    }

    public class SavedFragment : DataFragmentBase<SavedFragmentBundle>
    {
        #region Fields

        private ListView propertiesListView;
        private ListView searchesListView;

        #endregion Fields

        #region Lifecycle

        public override void OnCreate(Bundle savedInstanceState)
        {
            if (data == null)
            {
                data = new SavedFragmentBundle();
            }

            base.OnCreate(savedInstanceState);

            layoutResourceId = Resource.Layout.fragment_saved;

            analyticsView = "Saved List";
        }

        public override void SubscribeToMessages()
        {
            base.SubscribeToMessages();

            Subscriptions.Add<FragmentRefreshMessage>(m =>
            {
                // Both Properties and SavedPropertyChanged clear the property list;
                // SavedSearchChanged clears only the searches, so just that list is reloaded as
                // missing.
                if (!IsTopFragment)
                {
                    switch (m.Content)
                    {
                        case RefreshType.Properties:
                        case RefreshType.SavedPropertyChanged:
                            data.Properties = null;
                            break;
                        case RefreshType.SavedSearchChanged:
                            data.Searches = null;
                            break;
                    }
                }
            });
        }

        #endregion Lifecycle

        #region Setup

        protected override void Initialize(Bundle savedInstanceState)
        {
            propertiesListView = layoutView.FindViewById<ListView>(Resource.Id.properties_list);
            searchesListView = layoutView.FindViewById<ListView>(Resource.Id.searches_list);

            // Runs after both list views are looked up, because the tabs and the click handler
            // refer to them.
            SetupTabs();
            SetupEvents();
        }

        private void SetupTabs()
        {
            // Tablets will display both lists at the same time and have no need for this tab-swiping functionality.
            if (!ScreenHelper.IsTablet || ScreenHelper.IsLarge && !ScreenHelper.IsXLarge && ScreenHelper.IsPortrait)
            {
                // Reached on every non-tablet and on large, not extra-large, tablets in portrait,
                // since && binds before ||. For example, an extra-large tablet in portrait skips
                // the tabs. The callback records each tab switch in the bundle.
                var tabManager = new TabManager((index, tabType) => data.VisibleTab = tabType);

                tabManager.AddTab(new Tab
                {
                    Type = TabType.SavedProperties,
                    ButtonView = layoutView.FindViewById<Button>(Resource.Id.tab_button_properties),
                    ContainerView = layoutView.FindViewById<View>(Resource.Id.tab_container_properties),
                    ListView = propertiesListView
                });
                tabManager.AddTab(new Tab
                {
                    Type = TabType.SavedSearches,
                    ButtonView = layoutView.FindViewById<Button>(Resource.Id.tab_button_searches),
                    ContainerView = layoutView.FindViewById<View>(Resource.Id.tab_container_searches),
                    ListView = searchesListView
                });

                // Shows the tab stored in the bundle; a fresh bundle holds the enum's default
                // value.
                tabManager.UpdateVisibleTab(data.VisibleTab);
            }
        }

        private void SetupEvents()
        {
            searchesListView.ItemClick += (sender, e) =>
            {
                // Guards against a list cleared by a refresh message or shorter than the tapped
                // position; in those cases the default is null and the tap does nothing.
                var searchCriteria = data.Searches != null && data.Searches.Count > e.Position ? data.Searches[e.Position] : default;
                if (searchCriteria != null)
                {
                    // The search runs off the UI thread under the fragment's token, with
                    // exceptions logged. WaitForTask shows "Searching..." meanwhile and the error
                    // text if it fails.
                    ApplicationContext.Activity.WaitForTask(Task.Run(async () => await ReexecuteSearchAsync(searchCriteria.SearchCriteriaId), cts.Token).LogExceptions(),
                        waitMessage: "Searching...",
                        errorMessage: "Error retrieving search results",
                        cancellationTokenSource: cts);
                }
            };
        }

        #endregion Setup

        #region Data

        protected override List<DataTask> BuildDataTasks()
        {
            var tasks = new List<DataTask>();

            // Both requests start here and run at the same time. Each Success fills only its own
            // list, so one list can be set while the other stays null.
            var favoritesTask = DataSdk.Saved.GetPropertiesAsync(PropertyMode, cts.Token);
            tasks.Add(new DataTask
            {
                TaskFactory = () => favoritesTask,
                Success = () => data.Properties = favoritesTask.Result?.Select(r => r.ToPropertySearchResultView()).ToList()
            });
            var savedSearchesTask = DataSdk.Saved.GetSearchesAsync(PropertyMode, cts.Token);
            tasks.Add(new DataTask { TaskFactory = () => savedSearchesTask, Success = () => data.Searches = savedSearchesTask.Result });

            return tasks;
        }

        protected override void Display()
        {
            // The two lists are bound independently; a missing one leaves its list view as it was.
            if (data.Properties != null)
            {
                var favoritesAdapter = new SavedPropertyListAdapter(Resource.Layout.row_recent_property, data.Properties);
                favoritesAdapter.PropertySelected = (property) => RedirectToPropertyDetails(property);

                propertiesListView.Adapter = favoritesAdapter;
                RestoreListState(propertiesListView);
            }
            if (data.Searches != null)
            {
                var searchAdapter = new SavedSearchListAdapter(Resource.Layout.row_saved_search, data.Searches);

                // The swipe behaviour wraps the search adapter and becomes the list's adapter. It
                // maps a row position back to data.Searches, and its callback receives the search
                // to drop.
                var swipeBehavior = searchAdapter.AddSavedSearchRowSwipeBehavior(searchesListView,
                    position => data.Searches[position],
                    search =>
                    {
                        // Removes the search from the bundle's list, the same list the adapter was
                        // built on, then tells the adapter its rows changed.
                        data.Searches.Remove(search);
                        searchAdapter.NotifyDataSetChanged();

                        // Ensure all search options are removed.
                        Activity.InvalidateOptionsMenu();
                    });

                searchesListView.Adapter = swipeBehavior;
            }
        }

        private void RedirectToPropertyDetails(PropertySearchResultView property)
        {
            var context = NavigationContext.Default();
            context.Data.PutObject(EXTRA_DATA, new PropertyDetailsFragmentBundle { Property = property });
            Redirect<PropertyDetailsFragment>(context);

            Analytics.Event(new AnalyticsEvent { Action = "Saved Viewed", Attributes = new Dictionary<string, string>
            {
                { "Type", "Property" },
                { "Source", "Saved" }
            }});
        }

        /// <summary>
        /// Reruns the stored criteria with saveCriteria set. The analytics event is logged only
        /// after the rerun completes, so an exception skips it.
        /// </summary>
        private async Task ReexecuteSearchAsync(long searchCriteriaId)
        {
            await PropertySearchHelper.ReexecuteSearchAsync(searchCriteriaId, saveCriteria: true);

            Analytics.Event(new AnalyticsEvent { Action = "Saved Viewed", Attributes = new Dictionary<string, string>
            {
                { "Type", "Search" },
                { "Source", "Saved" }
            }});
        }

        #endregion Data

        #region UI Hooks

        protected override void UpdateActionBarView(ActionBar actionBar)
        {
            actionBar.SetCustomView(Resource.Layout.actionbar_main);
            SetTitle("Saved");
        }

        public override void OnPause()
        {
            // Only the property list's state is saved here, matching the single RestoreListState
            // call in Display.
            SaveListState(propertiesListView);
            base.OnPause();
        }

        #endregion UI Hooks

        #region Properties

        /// <summary>
        /// Determines whether a data refresh should be triggered any time the fragment is displayed.
        /// </summary>
        protected override bool RefreshRequired
        {
            get
            {
                // A refresh is wanted when either list is missing. For example, after
                // SavedSearchChanged clears only Searches, this is true even though Properties is
                // still loaded.
                return data == null ||
                    data.Properties == null ||
                    data.Searches == null;
            }
        }

        #endregion Properties
    }
}
