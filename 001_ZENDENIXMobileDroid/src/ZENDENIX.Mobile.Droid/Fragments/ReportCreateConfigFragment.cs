/*
 * Runs the content-configuration step of the report creation wizard. BuildDataTasks starts SDK
 * loads for the report's parts and parameters and, when not already cached on data.State, for
 * report types and property header details. Each task's Success callback writes its result onto
 * the shared data.State. Display then binds data.State.ConfigView to one list on phones and
 * portrait tablets, or to three category lists on landscape tablets. Option-change messages write
 * new values back into that same view, and Next validates it before moving on to
 * ReportCreateDeliveryFragment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Adapters;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    public class ReportCreateConfigFragment : ReportCreateFragmentBase
    {
        private ListView reportElementsListView1;
        private ListView reportElementsListView2;
        private ListView reportElementsListView3;
        private ViewGroup aboutButtonContainer;
        private DrawableButton aboutButton;
        private TextView aboutText;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // These are stored in inherited fields rather than used here; they give this step its
            // own layout and analytics screen name.
            layoutResourceId = Resource.Layout.Fragment_Report_Create_Configure;
            analyticsView = "Report Step 2: Content";
        }

        public override void SubscribeToMessages()
        {
            base.SubscribeToMessages();
            // The handler searches every category for the option matching both Id and OptionType
            // and overwrites its Value; First throws if nothing matches, and a null ConfigView
            // would throw as well.
            this.Subscriptions.Add<ReportConfigurationOptionChangedMessage>(m =>
            {
                data.State.ConfigView.GetDisplayOptions(ReportConfigurationOptionCategory.All)
                    .First(o => o.Id == m.Content.Id && o.OptionType == m.Content.OptionType).Value = m.Content.Value;
            });
        }

        protected override void Initialize(Bundle savedInstanceState)
        {
            reportElementsListView1 = layoutView.FindViewById<ListView>(Resource.Id.reportElementsListView1);
            reportElementsListView2 = layoutView.FindViewById<ListView>(Resource.Id.reportElementsListView2);
            reportElementsListView3 = layoutView.FindViewById<ListView>(Resource.Id.reportElementsListView3);
            aboutButtonContainer = layoutView.FindViewById<ViewGroup>(Resource.Id.aboutButtonContainer);
            aboutText = layoutView.FindViewById<TextView>(Resource.Id.aboutText);

            // ActiveStepIndex is derived from the total, so with TotalSteps of 3 it is 2;
            // PropertyCount falls back to 0 when Properties is null.
            var headerArgs = new ReportWizardStepArgs
            {
                TotalSteps = data.State.TotalSteps,
                ActiveStepIndex = data.State.TotalSteps - 1,
                SelectedTypeName = data.State.TypeName,
                IsCompAnalysis = data.State.IsCompAnalysis,
                IsBuyerTour = data.State.IsBuyerTour,
                PropertyCount = data.State.Properties != null ? data.State.Properties.Count : 0
            };
            SetupHeader(layoutView, headerArgs);
            SetupEvents();
        }

        private void SetupEvents()
        {
            // Phones get a collapsible about section, while tablets get the bottom navigation
            // buttons instead.
            if (!ScreenHelper.IsTablet)
            {
                aboutButtonContainer.Visibility = ViewStates.Visible;
                aboutButton = layoutView.FindViewById<DrawableButton>(Resource.Id.aboutButton);
                aboutButton.Click += (sender, e) =>
                {
                    // The expanded flag is kept on data.State rather than in the fragment, and the
                    // arrow and text visibility follow it: an up arrow with visible text when
                    // expanded, a down arrow with the text gone when collapsed.
                    data.State.ShowingAboutSection = !data.State.ShowingAboutSection;
                    if (data.State.ShowingAboutSection)
                    {
                        aboutButton.DrawableRight = Resource.Drawable.arrow_up_icon;
                        aboutText.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        aboutButton.DrawableRight = Resource.Drawable.arrow_down_icon;
                        aboutText.Visibility = ViewStates.Gone;
                    }
                };
            }
            else
            {
                var bottomButtons = layoutView.FindViewById<LinearLayout>(Resource.Id.reportConfigButtons);
                SetupNavigationEvents(bottomButtons);

                var nextButton = bottomButtons.FindViewById<Button>(Resource.Id.right_nav_button);
                // Landscape or extra-large screens get the pill background and the longer "Next
                // Step" label; other tablets keep the default background and show "Next".
                if (ScreenHelper.IsLandscape || ScreenHelper.IsXLarge)
                {
                    nextButton.SetBackgroundResource(Resource.Drawable.blue_pill_button);
                }
                nextButton.Text = ScreenHelper.IsLandscape || ScreenHelper.IsXLarge ? "Next Step" : "Next";
            }
        }

        protected override List<DataTask> BuildDataTasks()
        {
            var dataTasks = new List<DataTask>();
            // These flags decide which identifiers reach the request: property reports send the
            // selected property's ids, geography reports send the search place id, and every other
            // id stays null.
            var isPropertyReportType = data.State.SelectedType.IsPropertyReportType();
            var isGeographyReportType = data.State.SelectedType.IsGeographyReportType();
            var isAREF = data.State.SelectedType.ReportType == ReportType.AREF;
            var property = data.State.Property;
            // Config
            var loadConfigArgs = new ReportConfigurationViewArgs
            {
                PropertyMode = PropertyMode,
                PropertyId = isPropertyReportType ? property.PropertyId : (int?)null,
                OrgId = isPropertyReportType ? property.OrgId : null,
                ListingId = isPropertyReportType ? property.ListingId : null,
                PlaceId = isGeographyReportType ? data.State.SearchPlaceId : (int?)null,
                ReportType = data.State.SelectedType.ReportType,
                InsertMyMobileNotesOption = true,
                InsertAllReportSectionsOption = data.State.SelectedType.ReportType != ReportType.ConsumerSite,
                InsertAllCoverPageElementsOption = true
            };
            // The SDK call is made here, while the task list is being built, and TaskFactory hands
            // back that same task object. PlaceId and the Insert options are not passed to the
            // call; they reach the result through ToView(loadConfigArgs).
            var loadConfigTask = DataSdk.Reports.GetReportPartsAndParametersWithValuesAsync(
                loadConfigArgs.ReportMode,
                loadConfigArgs.ReportType,
                loadConfigArgs.PropertyId,
                loadConfigArgs.OrgId,
                loadConfigArgs.ListingId,
                cancellationToken: cts.Token);
            dataTasks.Add(new DataTask
            {
                TaskFactory = () => loadConfigTask,
                Success = () =>
                {
                    // A null result leaves ConfigView null, which makes Display skip all lists,
                    // IsValid return false and RefreshRequired stay true.
                    data.State.ConfigView = loadConfigTask.Result != null ? loadConfigTask.Result.ToView(loadConfigArgs) : null;
                }
            });
            // Types
            if (isAREF && data.State.Types == null)
            {
                var loadTypesTask = DataSdk.Reports.GetReportTypesAsync(
                    PropertyMode.ToReportMode(),
                    cts.Token);
                dataTasks.Add(new DataTask
                {
                    TaskFactory = () => loadTypesTask,
                    Success = () =>
                    {
                        data.State.Types = loadTypesTask.Result != null
                            ? loadTypesTask.Result.Select(rt => new ReportTypeView(rt)).ToList()
                            : null;
                    }
                });
            }
            // Header details
            if (isPropertyReportType && data.State.HeaderDetails == null)
            {
                var loadHeaderTask = DataSdk.Properties.GetPropertyHeaderDetailsAsync(
                    property.PropertyId,
                    property.OrgId,
                    property.ListingId,
                    PropertyMode,
                    cts.Token);
                dataTasks.Add(new DataTask
                {
                    TaskFactory = () => loadHeaderTask,
                    Success = () =>
                    {
                        data.State.HeaderDetails = loadHeaderTask.Result;
                    }
                });
            }
            return dataTasks;
        }

        protected override void Display()
        {
            base.Display();
            if (data.State.ConfigView != null)
            {
                // Phone or portrait tablet
                if (!ScreenHelper.IsLandscape || !ScreenHelper.IsTablet)
                {
                    // Adapters are created once, so repeated Display calls keep the existing
                    // adapter instead of rebuilding it.
                    if (reportElementsListView1.Adapter == null)
                    {
                        reportElementsListView1.Adapter = new ReportConfigurationListAdapter(
                            Android.Resource.Layout.SimpleListItem1,
                            data.State.ConfigView,
                            ReportConfigurationOptionCategory.All);
                    }
                    // The about text is the type description, a blank line, then a size
                    // description derived from SamplePageCount.
                    aboutText.Text = data.State.SelectedType.Description + "\n\n" + ReportTypeUtilities.GetSizeDescription(data.State.SelectedType.SamplePageCount);
                }
                else
                {
                    if (reportElementsListView1.Adapter == null)
                    {
                        reportElementsListView1.Adapter = new ReportConfigurationListAdapter(
                            Android.Resource.Layout.SimpleListItem1,
                            data.State.ConfigView,
                            ReportConfigurationOptionCategory.Options);
                        // A category with no items hides its list instead of leaving an empty
                        // column.
                        reportElementsListView1.Visibility = reportElementsListView1.Adapter.Count > 0 ? ViewStates.Visible : ViewStates.Gone;
                    }
                    if (reportElementsListView2.Adapter == null)
                    {
                        reportElementsListView2.Adapter = new ReportConfigurationListAdapter(
                            Android.Resource.Layout.SimpleListItem1,
                            data.State.ConfigView,
                            ReportConfigurationOptionCategory.Pictures);
                        var layoutParams = reportElementsListView2.LayoutParameters;
                        // The pictures column is given one third of the screen width, so a screen
                        // 1920 pixels wide gives it a width of 640.
                        layoutParams.Width = Convert.ToInt32(ScreenHelper.GetDimensions().X / 3);
                        reportElementsListView2.LayoutParameters = layoutParams;
                    }
                    if (reportElementsListView3.Adapter == null)
                    {
                        reportElementsListView3.Adapter = new ReportConfigurationListAdapter(
                            Android.Resource.Layout.SimpleListItem1,
                            data.State.ConfigView,
                            ReportConfigurationOptionCategory.Maps);
                        reportElementsListView3.Visibility = reportElementsListView3.Adapter.Count > 0 ? ViewStates.Visible : ViewStates.Gone;
                    }
                }
            }
        }

        protected override void Next()
        {
            // Focus is cleared first, so any focused input loses focus before the values are
            // validated.
            Activity.ClearCurrentFocus();
            if (IsValid())
            {
                Next<ReportCreateDeliveryFragment>();
            }
        }

        private bool IsValid()
        {
            // Without a loaded configuration there is nothing to validate, so the wizard cannot
            // advance.
            if (data.State.ConfigView == null)
            {
                return false;
            }
            // Validate is enumerated once into a list. When it returns several messages, only the
            // first is shown to the user, and the step is valid only when the list is empty.
            var validationMessages = data.State.ConfigView.Validate().ToList();
            if (validationMessages.Any())
            {
                Activity.NotificationDialogBuilder().ValidationFailure(validationMessages.First(), ToastLength.Short);
            }
            return !validationMessages.Any();
        }

        protected override bool RefreshRequired
        {
            // The null check on data comes first, so ConfigView is read only when data exists; a
            // refresh is needed until the configuration has been loaded.
            get { return data == null || data.State.ConfigView == null; }
        }
    }
}
