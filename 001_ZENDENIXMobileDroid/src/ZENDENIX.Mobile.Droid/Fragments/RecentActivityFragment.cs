/*
 * Shows four recent-activity lists, for properties, searches, reports and notes, each in its own
 * tab. All four lists are loaded through data tasks, and adapters are bound only for the lists
 * that arrived. The bundle holds the loaded lists and the visible tab, and a static field
 * remembers the chosen tab across fragment re-creations. Refresh messages set single lists to
 * null, which makes RefreshRequired true so that data is reloaded. A tap re-runs a search, opens a
 * property's details or opens a note list.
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
using System.Threading;
using System.Threading.Tasks;
using static ZENDENIX.Mobile.Droid.NavigationHelper;
using static ZENDENIX.Mobile.Shared.CommonEnums;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    /// <summary>
    /// Data kept by the fragment between displays; a null list means it was never loaded, or was
    /// cleared by a refresh message and must be fetched again.
    /// </summary>
    public class RecentActivityFragmentBundle : FragmentBundle
    {
        public List<RecentPropertyDetailViewModel> Properties { get; set; }
        public List<RecentSearchViewModel> Searches { get; set; }
        public List<RecentReportViewModel> Reports { get; set; }
        public List<PropertyWithNotesViewModel> Notes { get; set; }
        public TabType VisibleTab { get; set; }
    }

    public class RecentActivityFragment : DataFragmentBase<RecentActivityFragmentBundle>
    {
        #region Fields

        /// <summary>
        /// A list's adapter is rebuilt only in Display and only when that list is non-null, so a
        /// cleared list keeps showing its previous adapter's rows.
        /// </summary>
        private RecentPropertyListAdapter propertiesAdapter;
        private RecentSearchListAdapter searchesAdapter;
        private RecentReportListAdapter reportsAdapter;
        private RecentNoteListAdapter notesAdapter;

        private ListView propertiesListView;
        private ListView searchesListView;
        private ListView reportsListView;
        private ListView notesListView;

        // Static instance preserved between fragment re-creations strictly to save the state.
        private static TabType visibleTab = TabType.RecentProperties;

        #endregion Fields

        #region Lifecycle

        /// <summary>
        /// A new bundle is made only when no data is already set, so an existing bundle and its
        /// lists are reused as they are.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            if (data == null)
            {
                if (ScreenHelper.IsTablet)
                {
                    // On tablets a new bundle always opens on the reports tab. This also
                    // overwrites the remembered static tab.
                    visibleTab = TabType.RecentReports;
                }
                data = new RecentActivityFragmentBundle
                {
                    VisibleTab = visibleTab
                };
            }

            base.OnCreate(savedInstanceState);

            layoutResourceId = Resource.Layout.fragment_recent_activity;

            analyticsView = "Recent List";
        }

        public override void SubscribeToMessages()
        {
            base.SubscribeToMessages();

            // Each case clears only the affected list. RefreshRequired then turns true, and the
            // whole set is reloaded when the fragment is next shown.
            Subscriptions.Add<FragmentRefreshMessage>(m =>
            {
                switch (m.Content)
                {
                    case RefreshType.Properties:
                    case RefreshType.SavedPropertyChanged:
                        // Properties are cleared only while another fragment is on top; if this
                        // fragment is on top, the current list stays.
                        if (!IsTopFragment) data.Properties = null;
                        break;
                    case RefreshType.RecentSearchChanged:
                        data.Searches = null;
                        break;
                    case RefreshType.ReportsChanged:
                        data.Reports = null;
                        // Only a reports change triggers an immediate Refresh, and only when this
                        // fragment is on top.
                        if (IsTopFragment) Refresh();
                        break;
                    case RefreshType.NotesChanged:
                        data.Notes = null;
                        break;
                }
            });
        }

        #endregion Lifecycle

        #region Setup

        /// <summary>
        /// The list views must be looked up before SetupEvents, which attaches click handlers to
        /// them.
        /// </summary>
        protected override void Initialize(Bundle savedInstanceState)
        {
            propertiesListView = layoutView.FindViewById<ListView>(Resource.Id.properties_list);
            searchesListView = layoutView.FindViewById<ListView>(Resource.Id.searches_list);
            reportsListView = layoutView.FindViewById<ListView>(Resource.Id.reports_list);
            notesListView = layoutView.FindViewById<ListView>(Resource.Id.notes_list);

            SetupTabs();
            SetupEvents();
        }

        private void SetupTabs()
        {
            // Writes the selected tab to both the bundle and the static field, so a re-created
            // fragment opens on the same tab.
            var tabManager = new TabManager((index, tabType) => data.VisibleTab = visibleTab = tabType);

            // Some of these may be null, depending on the size of the device, so the null ones will be ignored.
            if (layoutView.FindViewById<Button>(Resource.Id.tab_button_properties) != null)
            {
                tabManager.AddTab(new Tab
                {
                    Type = TabType.RecentProperties,
                    ButtonView = layoutView.FindViewById<Button>(Resource.Id.tab_button_properties),
                    ContainerView = layoutView.FindViewById<View>(Resource.Id.tab_container_properties)
                });
            }
            if (layoutView.FindViewById<Button>(Resource.Id.tab_button_searches) != null)
            {
                tabManager.AddTab(new Tab
                {
                    Type = TabType.RecentSearches,
                    ButtonView = layoutView.FindViewById<Button>(Resource.Id.tab_button_searches),
                    ContainerView = layoutView.FindViewById<View>(Resource.Id.tab_container_searches)
                });
            }
            if (layoutView.FindViewById<Button>(Resource.Id.tab_button_reports) != null)
            {
                tabManager.AddTab(new Tab
                {
                    Type = TabType.RecentReports,
                    ButtonView = layoutView.FindViewById<Button>(Resource.Id.tab_button_reports),
                    ContainerView = layoutView.FindViewById<View>(Resource.Id.tab_container_reports)
                });
            }
            if (layoutView.FindViewById<Button>(Resource.Id.tab_button_notes) != null)
            {
                tabManager.AddTab(new Tab
                {
                    Type = TabType.RecentNotes,
                    ButtonView = layoutView.FindViewById<Button>(Resource.Id.tab_button_notes),
                    ContainerView = layoutView.FindViewById<View>(Resource.Id.tab_container_notes)
                });
            }

            // Shows the tab stored in the bundle, which on a tablet's first creation is the
            // reports tab.
            tabManager.UpdateVisibleTab(data.VisibleTab);
        }

        private void SetupEvents()
        {
            // The click position indexes straight into data.Searches. After a RecentSearchChanged
            // message clears that list, old rows stay visible but taps are ignored until the
            // reload.
            searchesListView.ItemClick += (sender, e) =>
            {
                if (data.Searches != null)
                {
                    var search = data.Searches[e.Position];

                    // The source is handed to WaitForTask, which can use it to cancel the wait.
                    // Its token in Task.Run only stops the work if cancelled before it starts.
                    var cts = new CancellationTokenSource();
                    ApplicationContext.Activity.WaitForTask(Task.Run(async () => await ReexecuteSearchAsync(search), cts.Token).LogExceptions(),
                        waitMessage: "Searching...",
                        errorMessage: "Error retrieving search results",
                        cancellationTokenSource: cts);
                }
            };

            // Same null guard as searches: taps on rows left over from a cleared notes list do
            // nothing.
            notesListView.ItemClick += (sender, e) =>
            {
                if (data.Notes != null)
                {
                    var recentNote = data.Notes[e.Position];

                    RedirectToNoteList(recentNote);
                }
            };
        }

        #endregion Setup

        #region Data

        /// <summary>
        /// All four SDK calls start at once while the list is built; each factory only returns its
        /// running task. Each call asks for 50 items and uses the cts inherited from the base
        /// class, not the local one in SetupEvents.
        /// </summary>
        protected override List<DataTask> BuildDataTasks()
        {
            var tasks = new List<DataTask>();

            var propertiesTask = DataSdk.Recent.GetPropertiesAsync(50, 0, PropertyMode, cts.Token);
            tasks.Add(new DataTask
            {
                TaskFactory = () => propertiesTask,
                Success = () => data.Properties = propertiesTask.Result?.Properties
            });
            var searchesTask = DataSdk.Recent.GetSearchesAsync(50, PropertyMode, SearchType.Search, cts.Token);
            tasks.Add(new DataTask { TaskFactory = () => searchesTask, Success = () => data.Searches = searchesTask.Result });
            var reportsTask = DataSdk.Reports.GetRecentReportsAsync(50, 0, PropertyMode.ToReportMode(), cts.Token);
            tasks.Add(new DataTask{ TaskFactory = () => reportsTask, Success = () => data.Reports = reportsTask.Result?.Reports});
            var recentNotesTask = DataSdk.PropertyNotes.GetRecentPropertyNotesAsync(0, 50, PropertyMode, cts.Token);
            tasks.Add(new DataTask{ TaskFactory = () => recentNotesTask, Success = () => data.Notes = recentNotesTask.Result?.Properties});

            return tasks;
        }

        /// <summary>
        /// Binds an adapter only for the lists that are loaded, so partial results still appear in
        /// their tabs.
        /// </summary>
        protected override void Display()
        {
            if (data.Properties != null)
            {
                propertiesAdapter = new RecentPropertyListAdapter(Resource.Layout.row_recent_property, data.Properties);
                // Property taps come through the adapter's callback, not through an ItemClick
                // handler like the other lists.
                propertiesAdapter.PropertySelected = (property) => RedirectToPropertyDetails(property);

                propertiesListView.Adapter = propertiesAdapter;
            }
            if (data.Searches != null)
            {
                searchesAdapter = new RecentSearchListAdapter(Resource.Layout.row_saved_search, data.Searches);
                searchesListView.Adapter = searchesAdapter;
            }
            if (data.Reports != null)
            {
                reportsAdapter = new RecentReportListAdapter(Resource.Layout.row_recent_report, data.Reports);
                reportsListView.Adapter = reportsAdapter;
            }
            if (data.Notes != null)
            {
                notesAdapter = new RecentNoteListAdapter(Resource.Layout.row_recent_note, data.Notes);
                notesListView.Adapter = notesAdapter;
            }
        }

        private void RedirectToPropertyDetails(PropertySearchResultView property)
        {
            var context = NavigationContext.Default();
            // The target fragment gets its data as a bundle stored under EXTRA_DATA in the
            // navigation context.
            context.Data.PutObject(EXTRA_DATA, new PropertyDetailsFragmentBundle { Property = property });
            Redirect<PropertyDetailsFragment>(context);

            Analytics.Event(new AnalyticsEvent { Action = "Recent Activity Viewed", Attributes = new Dictionary<string, string>
            {
                { "Type", "Property" },
                { "Source", "Recent Activity" }
            }});
        }

        private void RedirectToNoteList(PropertyWithNotesViewModel recentNote)
        {
            // NoteListFragment takes a property view, so the note model is converted first.
            var property = recentNote.ToPropertySearchResultView();

            var context = NavigationContext.Default();
            context.Data.PutObject(EXTRA_DATA, new NoteReportListFragmentBundle { Property = property, Source = "Recent Activity" });
            Redirect<NoteListFragment>(context);

            Analytics.Event(new AnalyticsEvent { Action = "Recent Activity Viewed", Attributes = new Dictionary<string, string>
            {
                { "Type", "Note" },
                { "Source", "Recent Activity" }
            }});
        }

        /// <summary>
        /// Runs on a background thread started by the search click handler.
        /// </summary>
        private async Task ReexecuteSearchAsync(RecentSearchViewModel search)
        {
            // A null PropertyId compares as not greater than zero, so it falls through to
            // re-running the search.
            if (search.PropertyId > 0)
            {
                var rawSearchResult = new PropertySearchResultView { PropertyId = search.PropertyId.Value };
                var searchResult = await PropertySearchHelper.FillPropertyDetailsAsync(rawSearchResult);
                // Navigation must happen on the UI thread. This branch returns early, so only the
                // Property analytics event from RedirectToPropertyDetails is logged, not a Search
                // event.
                RunOnUi(() => RedirectToPropertyDetails(searchResult));
                return;
            }

            // SearchCriteriaId must have a value on this path, because .Value on null throws. The
            // criteria are run again without being saved.
            await PropertySearchHelper.ReexecuteSearchAsync(search.SearchCriteriaId.Value, saveCriteria: false);

            Analytics.Event(new AnalyticsEvent { Action = "Recent Activity Viewed", Attributes = new Dictionary<string, string>
            {
                { "Type", "Search" },
                { "Source", "Recent Activity" }
            }});
        }

        #endregion Data

        #region UI Hooks

        protected override void UpdateActionBarView(ActionBar actionBar)
        {
            // Uses the main custom action bar layout with a fixed title.
            actionBar.SetCustomView(Resource.Layout.actionbar_main);
            SetTitle("Recent Activity");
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
                // A single missing list forces a full reload. For example, after NotesChanged
                // clears only Notes, this returns true and BuildDataTasks fetches all four lists
                // again.
                return data == null ||
                    data.Properties == null ||
                    data.Searches == null ||
                    data.Reports == null ||
                    data.Notes == null;
            }
        }

        #endregion Properties
    }
}
