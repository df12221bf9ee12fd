/*
 * Shows the user's listings as a list and opens property details when one is picked.
 * BuildDataTasks fetches the listings and stores them on the bundle as Properties, and Display
 * binds them to the list view and restores the list state that OnPause saved. Properties also acts
 * as the cache flag. RefreshRequired stays true while it is null. A Properties refresh message
 * received while this fragment is not on top clears it, so the next display reloads.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Adapters;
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
    public class MyListingsFragmentBundle : ListFragmentBundleBase
    {
        public List<PropertySearchResultView> Properties { get; set; }
    }

    public class MyListingsFragment : DataFragmentBase<MyListingsFragmentBundle>
    {
        #region Fields

        private ListView propertiesListView;

        #endregion Fields

        #region Lifecycle

        public override void OnCreate(Bundle savedInstanceState)
        {
            // Creates an empty bundle only when none is set yet, so data is non-null from here on.
            if (data == null)
            {
                data = new MyListingsFragmentBundle();
            }

            base.OnCreate(savedInstanceState);

            layoutResourceId = Resource.Layout.fragment_my_listings;

            analyticsView = "My Listings List";
        }

        public override void SubscribeToMessages()
        {
            base.SubscribeToMessages();

            Subscriptions.Add<FragmentRefreshMessage>(m =>
            {
                // Only a fragment that is not on top drops its list; the visible one keeps what it
                // shows, and other refresh types are ignored.
                if (!IsTopFragment && m.Content == RefreshType.Properties)
                {
                    data.Properties = null;
                }
            });
        }

        #endregion Lifecycle

        #region Setup

        protected override void Initialize(Bundle savedInstanceState)
        {
            propertiesListView = layoutView.FindViewById<ListView>(Resource.Id.properties_list);
        }

        #endregion Setup

        #region Data

        protected override List<DataTask> BuildDataTasks()
        {
            var tasks = new List<DataTask>();

            // The request starts when the tasks are built, not when TaskFactory is called. The
            // factory hands back this same running task, and Success reads its Result once it
            // finishes. A null result leaves Properties null, so RefreshRequired stays true.
            var listingsTask = DataSdk.Users.GetUserListingsAsync(PropertyMode, cts.Token);
            tasks.Add(new DataTask { TaskFactory = () => listingsTask,
                Success = () => data.Properties = listingsTask.Result?.Select(r => r.ToPropertySearchResultView()).ToList()
            });

            return tasks;
        }

        protected override void Display()
        {
            // While Properties is null nothing is bound and the list view keeps whatever adapter
            // it had.
            if (data.Properties != null)
            {
                var propertiesAdapter = new MyListingsListAdapter(Resource.Layout.row_recent_property, data.Properties);
                propertiesAdapter.PropertySelected = (property) => RedirectToPropertyDetails(property);

                propertiesListView.Adapter = propertiesAdapter;
                // Restored only after the new adapter is attached, so the saved position applies
                // to the fresh rows.
                RestoreListState(propertiesListView);
            }
        }

        /// <summary>
        /// Passes the chosen property to the details screen inside a bundle under EXTRA_DATA, then
        /// logs the view with "My Listings" as its source.
        /// </summary>
        private void RedirectToPropertyDetails(PropertySearchResultView property)
        {
            var context = NavigationContext.Default();
            context.Data.PutObject(EXTRA_DATA, new PropertyDetailsFragmentBundle { Property = property });
            Redirect<PropertyDetailsFragment>(context);

            Analytics.Event(new AnalyticsEvent { Action = "Saved Viewed", Attributes = new Dictionary<string, string>
            {
                { "Type", "Property" },
                { "Source", "My Listings" }
            }});
        }

        #endregion Data

        #region UI Hooks

        protected override void UpdateActionBarView(ActionBar actionBar)
        {
            actionBar.SetCustomView(Resource.Layout.actionbar_main);
            SetTitle("My Listings");
        }

        public override void OnPause()
        {
            // Captures the list's state before the base pause runs, for RestoreListState in the
            // next Display.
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
                // True when either the bundle or its list is null.
                return data?.Properties == null;
            }
        }

        #endregion Properties
    }
}
