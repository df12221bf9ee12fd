/*
 * Shows property search results as a list whose header carries the search title and a save or
 * rename button, built on the hooks of PropertyResultsFragmentBase. OnCreate sets the layout and
 * flags. Initialize then creates the adapter, which SetupAdapter and SetupEvents both use, so it
 * must exist before either runs. BuildDataTasks queues a search on phones, and Display and Refresh
 * push the shared data object's response into the adapter. Both the header button and the overlay
 * text read and write that object's filter bundle and report config. Tapping a row opens the
 * details screen, and the action bar button opens the map with the same data.
 */
using System.Threading.Tasks;
using Android.App;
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
    public class PropertyListFragment : PropertyResultsFragmentBase
    {

        #region ---- Members ----

        protected ListView listView;
        protected PropertyListAdapter adapter;

        #endregion

        #region ---- Initialization ----

        /// <summary>
        /// Sets the base class's layout id, analytics name and loading-dialog flag after base
        /// setup; with the dialog off, loading is shown by the header progress started in
        /// SetupAdapter.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            layoutResourceId = Resource.Layout.FragmentPropertyList;
            analyticsView = "Property Results List";
            showLoadingDialog = false;
        }

        #endregion

        #region ---- Abstract: PropertyResultsFragmentBase ----

        protected override void Initialize(Bundle savedInstanceState)
        {
            // References
            listView = layoutView.FindViewById<ListView>(Resource.Id.ListView);
            // The adapter shares the same data object whose response Display and Refresh later
            // hand to it.
            adapter = new PropertyListAdapter(layoutView, listView, Resource.Layout.ListItemProperty, data);

            // Setups
            SetupAdapter();
            SetupEvents();
        }

        #endregion

        #region ---- Setup ----

        protected void SetupAdapter()
        {
            // The header is added before the adapter is assigned, an order older Android list
            // views require.
            listView.AddHeaderView(adapter.CreateHeaderView());
            listView.Adapter = adapter;

            // The header stays in its progress state until ShowOverlayResults replaces it with
            // texts.
            adapter.ShowHeaderProgress();
        }

        protected void SetupEvents()
        {
            // Header
            adapter.HeaderView.FindViewById<ImageButton>(Resource.Id.BtnHeaderLeft).Click += (sender, e) =>
            {
                // In buyer tour mode the button renames the tour; otherwise it saves the current
                // search and broadcasts the change.
                var bundle = data.FilterSortingBundle;

                // Save buyer tour
                if (data.ReportConfig != null && data.ReportConfig.State.IsBuyerTour)
                {
                    var title = layoutView.FindViewById<TextView>(Resource.Id.HeaderCaption);

                    ReportHelper.ShowNameDialog(title.Text, (name) =>
                    {
                        // The chained assignment writes one name into both the tour state and the
                        // filter bundle.
                        data.ReportConfig.State.BuyerTour.Name = data.FilterSortingBundle.UserDisplayName = name; // to apply to session
                        title.Text = name; // update text
                    });

                    // Returning here keeps a buyer tour out of the saved-search path below.
                    return;
                }

                // Save standard search
                SavedHelper.AddSearch(data.SearchResponse.Criteria, true, bundle.UserDisplayName, (result) =>
                {
                    // Update bundle
                    bundle.IsSaved = result.IsSaved;
                    // The bundle is updated before the header is redrawn, so ShowOverlayResults
                    // reads the saved name and flag.
                    bundle.UserDisplayName = result.UserDisplayName;

                    // Update UI
                    RunOnUi(() =>
                    {
                        // Header views are touched only through RunOnUi, on the UI thread.
                        ShowOverlayResults();
                    });

                    // Send data changed message to other listeners (e.g. search history fragment)
                    var message = new FragmentRefreshMessage(this, RefreshType.SavedSearchChanged)
                    {
                        SearchCriteriaId = bundle.SearchCriteriaId,
                        IsSaved = bundle.IsSaved,
                        CustomData = bundle.UserDisplayName
                    };

                    // Published without awaiting, so the click handler does not wait for other
                    // listeners.
                    MessageHub.PublishAsync(message);
                });
            };

            // List item selected
            adapter.PropertySelected = OnPropertySelected;
            
            // Bottom buttons
            SetupBottomButtonEvents();
        }

        #endregion

        #region ---- Data Load ----

        /// <summary>
        /// Tablets queue nothing here. Phones queue a search only when initial criteria exist,
        /// preferring the stored original request args over new args built from those criteria.
        /// </summary>
        protected override System.Collections.Generic.List<DataTask> BuildDataTasks()
        {
            var tasks = new System.Collections.Generic.List<DataTask>();

            // Load data, if needed
            if (!ScreenHelper.IsTablet)
            {
                var request = GetInitialSearchCriteria();

                if (request != null)
                {
                    var args = data.OriginalSearchRequestArgs ?? new PropertySearchRequestArgs
                    {
                        Criteria = request
                    };

                    // The search starts right away; the factory only returns the task that is
                    // already running.
                    var task = data.ExecuteSearchAsync(args, cts.Token);

                    // Add task
                    tasks.Add(new DataTask()
                    {
                        TaskFactory = () => task
                    });
                }
            }

            // Empty when on a tablet or when there are no initial criteria.
            return tasks;
        }

        protected override void Display()
        {
            // Both a response and an adapter are needed; Initialized below still runs when either
            // is missing.
            if (data.SearchResponse != null && adapter != null)
            {
                adapter.Update(data.SearchResponse);
                ShowOverlayResults();

                // Do this last or it won't work
                RestoreListState(listView);

                // Update buttons
                UpdateBottomButtons();
            }

            Initialized();
        }

        protected virtual void Initialized() { }

        /// <summary>
        /// The outer guard skips a destroyed fragment before the data update. The inner guard
        /// repeats the check because the fragment may be destroyed before the posted UI action
        /// runs.
        /// </summary>
        protected override void Refresh(PropertySearchResponseView response, PropertySearchContext context, Action callback = null)
        {
            if (IsDestroyed || adapter == null)
            {
                return;
            }

            data?.Update(response, null);

            RunOnUi(() =>
            {
                if (IsDestroyed || adapter == null)
                {
                    return;
                }
                
                // Selection is cleared before the update and the list scrolled to the top after
                // the callback, so a reset context starts from the first row.
                if (context.ClearSelection)
                {
                    adapter.ClearSelection();
                }
                
                adapter.Update(response);
                UpdateBottomButtons();

                // Callback
                callback?.Invoke();

                // Clear selected position
                if (context.ClearSelection)
                {
                    listView.SetSelection(0);
                }
            });
        }

        #endregion

        #region ---- Header Overlay ----

        public void ShowOverlayProgress()
        {
            if (adapter != null)
            {
                adapter.ShowHeaderProgress();
            }
        }

        /// <summary>
        /// Example: a saved search named "Downtown" with criteria "3 beds" shows "Downtown" over "3
        /// beds". A buyer tour with that name shows only "Downtown". If the name equals the
        /// criteria text, isSaved is false and only the criteria appear. With no criteria text and
        /// no valid saved name, the failure text is shown.
        /// </summary>
        protected override void ShowOverlayResults()
        {
            var bundle = data.FilterSortingBundle;

            // Default texts
            var isBuyerTour = data.ReportConfig != null && data.ReportConfig.State.IsBuyerTour;
            var hasSearchCriteria = !string.IsNullOrEmpty(bundle.SearchCriteriaAsString);
            var isSaved = (bundle.IsSaved || isBuyerTour) && !string.IsNullOrEmpty(bundle.UserDisplayName) && bundle.SearchCriteriaAsString != bundle.UserDisplayName;
            var mainText = isSaved ? bundle.UserDisplayName : hasSearchCriteria ? bundle.SearchCriteriaAsString : "Failed to load results";
            var subText = isSaved && !isBuyerTour ? bundle.SearchCriteriaAsString : string.Empty;

            // Update views
            adapter.ShowOverlayResults(mainText, subText);

            // Save/Edit button
            layoutView.FindViewById<ImageButton>(Resource.Id.BtnHeaderLeft).Visibility = (bundle.IsSaved || isBuyerTour) ? ViewStates.Visible : ViewStates.Gone;
        }

        #endregion
        
        #region ---- Events ----

        protected virtual void OnPropertySelected(PropertySearchResultView property)
        {
            var context = NavigationContext.Default();

            // Data
            context.Data.PutObject(EXTRA_DATA, new PropertyDetailsFragmentBundle
            {
                Property = property
            });

            // Forward
            NavigationHelper.Redirect<PropertyDetailsFragment>(context);
        }

        #endregion

        #region ---- Lifecycle ----

        /// <summary>
        /// The scroll state is saved here so Display can restore it with RestoreListState.
        /// </summary>
        public override void OnPause()
        {
            // Save before fragment is resumed
            SaveListState(listView);
            
            base.OnPause();
        }

        public override void OnDestroy()
        {
            // Null-conditional calls cover a fragment destroyed before Initialize created the
            // adapter.
            adapter?.Destroy();
            adapter?.Dispose();

            base.OnDestroy();
        }

        #endregion

        #region ---- Actionbar ----

        protected override void UpdateActionBarView(ActionBar actionBar)
        {
            actionBar.SetCustomView(Resource.Layout.ActionBarListView);
        }

        protected override void SetupCustomActionBarEvents(ActionBar actionBar)
        {
            // The whole data object is passed on, so the map screen gets the same response and
            // bundle.
            actionBar.CustomView.FindViewById<Button>(Resource.Id.BtnActionBarRight).Click += (sender, e) =>
            {
                var context = NavigationContext.Default();
                
                // Clear previous view from stack
                context.RemovePreviousBackStack = true;
                
                // Data
                context.Data.PutObject(EXTRA_DATA, data);
                
                // Forward
                NavigationHelper.Redirect<PropertyMapFragment>(context);
            };
        }

        #endregion

        #region ---- Properties ----

        /// <summary>
        /// Exposes the adapter and list view to subclasses, which can also override Initialized and
        /// OnPropertySelected.
        /// </summary>
        protected PropertyListAdapter Adapter => adapter;

        protected ListView ListView => listView;

        #endregion
    }
}
