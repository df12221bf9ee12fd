/*
 * First step of the report creation wizard: it loads the schools for the selected property, lists
 * them, and moves to the config step once one is picked. BuildDataTasks fetches listing and
 * location schools and stores a merged list in the shared wizard state. Display binds that list or
 * shows an empty message, and tapping a row records the choice and calls Next. Data is only
 * reloaded while the state has no school list, so revisiting this step reuses the schools already
 * loaded.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Adapters;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using System.Collections.Generic;
using System.Linq;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    public class ReportCreateSchoolListFragment : ReportCreateFragmentBase
    {
        ListView listView;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            layoutResourceId = Resource.Layout.ReportWizardSchoolListLayout;
            analyticsView = "Report Step 1: School List";
        }

        protected override void Initialize(Bundle savedInstanceState)
        {
            listView = layoutView.FindViewById<ListView>(Resource.Id.ReportWizardSchoolListView);

            // Step index 0 marks this as the first step in the header's progress.
            SetupHeader(layoutView, new ReportWizardStepArgs
            {
                TotalSteps = data.State.TotalSteps,
                ActiveStepIndex = 0,
                SelectedTypeName = data.State.TypeName,
                IsCompAnalysis = data.State.IsCompAnalysis,
                IsBuyerTour = data.State.IsBuyerTour,
            });

            var streetViewPhoto = layoutView.FindViewById<CachedImageView>(Resource.Id.ReportWizardBuilderPhotoImageView);
            streetViewPhoto.Visibility = ViewStates.Visible;

            // On phones the list container gets a top padding of the default size; tablets keep
            // the layout's own padding.
            if (!ScreenHelper.IsTablet)
            {
                var initialPadding = ScreenHelper.DefaultPadding;
                var listViewContainer = layoutView.FindViewById<ViewGroup>(Resource.Id.LayoutReportWizardSchoolListContainer);
                listViewContainer.SetPadding(0, initialPadding, 0, 0);
            }

            SetupEvents();
        }

        void SetupEvents()
        {
            listView.ItemClick += (sender, e) =>
            {
                // The adapter is built from data.State.Schools, so the tapped position indexes
                // that same list.
                data.State.SelectedSchool = data.State.Schools[e.Position];
                Next();
            };
        }

        protected override List<DataTask> BuildDataTasks()
        {
            var tasks = new List<DataTask>();

            var property = data.State.Property;
            // Calling the async method starts the request here; TaskFactory hands back this same
            // task rather than starting a new one.
            var getPropertySchoolsTask = DataSdk.Schools.GetPropertySchoolsAsync(property.PropertyId, property.OrgId, property.ListingId, cts.Token);
            tasks.Add(new DataTask
            {
                TaskFactory = () => getPropertySchoolsTask,
                Success = () =>
                {
                    var schools = getPropertySchoolsTask.Result.ListingSchools.Concat(getPropertySchoolsTask.Result.LocationSchools);

                    // Schools from both sources are merged and repeated SchoolIds are collapsed,
                    // so listing schools 1 and 2 plus location schools 2 and 3 give three entries.
                    data.State.Schools = schools.DistinctBy(s => s.SchoolId).ToList();
                }
            });

            return tasks;
        }

        protected override void Display()
        {
            base.Display();

            // A null or empty list leaves the adapter unset and shows the empty-list text instead.
            if (data.State.Schools != null && data.State.Schools.Any())
            {
                listView.Adapter = new ReportCreateSchoolListAdapter(Resource.Layout.ReportWizardSchoolListAdapterLayout, data.State.Schools);
            }
            else
            {
                layoutView.FindViewById<TextView>(Resource.Id.textViewReportCreateSchoolListEmptyList).Text = "No schools found near this property";
            }
        }

        protected override void Next()
        {
            // Advancing requires a selected school; otherwise a validation message is shown and
            // the wizard stays on this step.
            if (data.State.SelectedSchool != null)
            {
                Next<ReportCreateConfigFragment>();
            }
            else
            {
                Activity.NotificationDialogBuilder().ValidationFailure("Please select a school");
            }
        }

        protected override void SetupCustomActionBarEvents(ActionBar actionBar)
        {
            base.SetupCustomActionBarEvents(actionBar);

            // On phones the next button is hidden, because tapping a row already advances.
            if (!ScreenHelper.IsTablet)
            {
                var nextButton = actionBar.CustomView.FindViewById<Button>(Resource.Id.right_nav_button);
                nextButton.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// True when there is no data or the schools have not been loaded yet.
        /// </summary>
        protected override bool RefreshRequired => data == null || data.State.Schools == null;
    }
}
