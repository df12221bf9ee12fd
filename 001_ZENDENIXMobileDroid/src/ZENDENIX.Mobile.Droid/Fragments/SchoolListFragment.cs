/*
 * Shows school search results as a list under a header row. A learn-more button opens a text
 * screen about the data, and an action bar button switches to the map fragment with the same data.
 * Initialize wires events and attaches the adapter with its header in a progress state. Display
 * later fills it from data.SearchResponse, restores the scroll position and calls the Initialized
 * hook. Refresh pushes newer responses on the UI thread and can clear the selection and scroll to
 * the top. Subclasses react through OnSchoolSelected and Initialized, which do nothing here.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Droid.Adapters;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using Object = Java.Lang.Object;

namespace ZENDENIX.Mobile.Droid.Fragments {
    public class SchoolListFragment : SchoolResultsFragmentBase {
        private ListView listView;
        private SchoolListAdapter adapter;

        public override void OnCreate(Bundle savedInstanceState) {
            base.OnCreate( savedInstanceState );
            // Both layouts must contain RESULTS_LIST and BUTTON_LEARN_MORE, because Initialize and
            // SetupEvents look them up without null checks.
            layoutResourceId = ScreenHelper.IsTablet ? Resource.Layout.fragment_schooldetails : Resource.Layout.fragment_searchresults;
            analyticsView = "School Results List";
        }

        protected override void Initialize(Bundle savedInstanceState) {
            listView = layoutView.FindViewById<ListView>( Resource.Id.RESULTS_LIST );
            SetupEvents();

            listView.Adapter = adapter = new SchoolListAdapter( layoutView, Resource.Layout.list_school, null );
            // Adding the header makes list position 0 the header row, so every result row is
            // shifted down by one.
            listView.AddHeaderView( adapter.CreateHeaderView() );
            adapter.ShowHeaderProgress();
        }

        private void SetupEvents() {
            var learnMore = layoutView.FindViewById<Button>( Resource.Id.BUTTON_LEARN_MORE );
            learnMore.Click += ( sender, e ) => {
                // Each tap replaces cts with a new token source, which is handed to WaitForTask
                // along with the loading and failure messages.
                cts = new System.Threading.CancellationTokenSource();
                Activity.WaitForTask( Task.Run( () => {
                    var intent = new Android.Content.Intent( Activity, typeof( SettingsTextActivity ) );
                    intent.PutExtra( SettingsTextActivity.EXTRA_TITLE, "About Schools Data" );
                    intent.PutExtra( SettingsTextActivity.EXTRA_TEXT, @"<b>About this data:</b> Facts and proficiency scores are provided by Niche, which compiles scores, community reviews and other data about schools across the United States. Ratings for this school are based on the most recent available facts for each school and district. Data compiled from the U.S. Department of Education, Private School Universe Survey, Common Core Data and others.
                                        <br/><br/><b>Source:</b> <a href='https://www.niche.com'>Niche.com</a>
                                        <br/><b>Update Frequency:</b> Quarterly");
                    Activity.StartActivity( intent );
                } ).LogExceptions(), "Loading...", "Loading about schools data failed", null, cts );
            };

            listView.ItemClick += (object sender, AdapterView.ItemClickEventArgs e) => {
                // Taps on the header row are ignored. For example, position 3 maps to Results[2].
                if( e.Position < 1 ) {
                    return;
                }

                var school = data.SearchResponse.Results[e.Position - 1]; // There is a Header layout that is position 0
                OnSchoolSelected( school );
            };

            SetupBottomButtonEvents();
        }

        /// <summary>
        /// Runs after Initialize has created the adapter. The scroll position saved in OnPause is
        /// restored only after the rows are filled.
        /// </summary>
        protected override void Display() {
            adapter.Update( data.SearchResponse );
            RestoreListState( listView );
            UpdateBottomButtons();
            Initialized();
        }

        protected virtual void Initialized() {
        }

        /// <summary>
        /// The adapter is only created in Initialize, so responses that arrive before then are
        /// dropped. Later ones are applied on the UI thread.
        /// </summary>
        protected override void Refresh(PagingSchoolSearchResponse response, SchoolSearchContext context, Action callback = null) {
            if( adapter == null ) {
                return;
            }

            RunOnUi( () => {
                // Selection is cleared before the new rows go in. The scroll back to the top
                // happens only after the caller's callback has run.
                if (context.ClearSelection) {
                    adapter.ClearSelection();
                }

                adapter.Update( response );
                UpdateBottomButtons();

                callback?.Invoke();

                if( context.ClearSelection ) {
                    listView.SetSelection( 0 );
                }
            } );
        }

        public void ShowOverlayProgress() {
            adapter.ShowHeaderProgress();
        }

        protected virtual void OnSchoolSelected(SchoolViewModel school) {
        }

        protected override void UpdateActionBarView(ActionBar actionBar) {
            actionBar.SetCustomView( Resource.Layout.actionbar_schoolresults_list );
        }

        protected override void SetupCustomActionBarEvents(ActionBar actionBar) {
            var toMap = actionBar.CustomView.FindViewById<Button>( Resource.Id.BUTTON_GOTO_MAPVIEW );
            toMap.Click += ( sender, e ) => {
                var context = NavigationContext.Default();
                context.RemovePreviousBackStack = true;
                context.Data.PutObject( EXTRA_DATA, data );
                NavigationHelper.Redirect<SchoolMapFragment>( context );
            };
        }

        /// <summary>
        /// Saves the scroll position so that the RestoreListState call in Display can bring it
        /// back.
        /// </summary>
        public override void OnPause() {
            SaveListState( listView );
            base.OnPause();
        }

        public override void OnDestroy() {
            if( adapter != null ) {
                adapter.Dispose();
            }

            base.OnDestroy();
        }

        protected SchoolListAdapter Adapter {
            get { return adapter; }
        }

        protected ListView ListView {
            get { return listView; }
        }
    }
}
