/*
 * Confirmation screen shown after a report request succeeds. Its buttons view the reports, create
 * another one, or exit to recent activity. It hides the action bar, has an empty Next, and routes
 * the back key through BackToStart.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Adapters;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    public class ReportCreateSubmittedFragment : ReportCreateFragmentBase
    {
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            layoutResourceId = Resource.Layout.fragment_report_create_submitted;
            analyticsView = "Report Step 4: Complete";
        }

        protected override void Initialize(Bundle savedInstanceState)
        {
            SetupEvents();

            // Email delivery swaps the title for the report-created string; display-now keeps the
            // layout's default title.
            if (data.State.Request.DeliveryMethod == Shared.Sdk.ReportDeliveryMethod.Email)
            {
                layoutView.FindViewById<TextView>(Resource.Id.title).Text = Resources.GetString(Resource.String.report_created_message);
            }
        }

        private void SetupEvents()
        {
            layoutView.FindViewById<Button>(Resource.Id.btn_view).Click += (sender, e) =>
            {
                // Checked before BackToStart changes the stack, so it reflects whether a report
                // list was open beforehand.
                bool isFromReportList = NavigationHelper.Contains(typeof(ReportListFragment).FullName);

                BackToStart(true);

                var property = data.State.Property;
                if (!isFromReportList && property != null)
                {
                    // When no report list was open and a property is set, the list for that
                    // property is pushed 700 ms after the wizard is left.
                    Activity.RunOnUiAfterDelay(() =>
                    {
                        NavigationContext parameters = NavigationContext.Default();
                        parameters.Data.PutObject(EXTRA_DATA, new NoteReportListFragmentBundle
                        {
                            Property = property
                        });
                        NavigationHelper.Redirect<ReportListFragment>(parameters);
                    }, 700, cts.Token);
                }
            };

            layoutView.FindViewById<Button>(Resource.Id.btn_another).Click += (sender, e) =>
            {
                // Source is set before going back so the next report's analytics event is tagged
                // as a repeat creation; BackToStart is called without exitReports, unlike the view
                // button.
                data.Source = "Create more reports";
                BackToStart();
            };

            layoutView.FindViewById<Button>(Resource.Id.btn_exit).Click += (sender, e) =>
            {
                // Returns home first, then opens recent activity on its reports tab.
                NavigationHelper.BackHome();
                NavigationContext parameters = NavigationContext.Default();
                parameters.Data.PutObject(EXTRA_DATA, new RecentActivityFragmentBundle
                {
                    VisibleTab = Shared.CommonEnums.TabType.RecentReports
                });

                NavigationHelper.Redirect<RecentActivityFragment>(parameters);
            };
        }

        /// <summary>
        /// Last step, so there is nothing to advance to.
        /// </summary>
        protected override void Next()
        {
        }

        public override bool OnBackPressed()
        {
            // The back key goes to the wizard start instead of the delivery step, and true is
            // returned once that is done.
            BackToStart();
            return true;
        }

        protected override void ConfigureActionBar()
        {
            // The null check covers the fragment not being attached to an activity.
            if (Activity != null)
            {
                Activity.ActionBar.Hide();
            }
        }
    }
}
