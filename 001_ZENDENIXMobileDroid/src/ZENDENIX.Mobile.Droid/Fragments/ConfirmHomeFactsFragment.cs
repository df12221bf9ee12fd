/*
 * Runs the comp-analysis step where the subject property's home facts are confirmed before
 * comparables are chosen. BuildDataTasks queues three loads: the report types (selecting the
 * residential property report), the report configuration with all sections enabled, and the home
 * facts when none are cached. RefreshRequired asks for a reload while any of these is missing.
 * Display builds the facts table through a HomeFactsBuilder created in Initialize. Next saves the
 * edits through that builder and then goes to the add-comps map, or to a tablet composite screen,
 * with the subject pinned as a sticky result.
 */
using System.Collections.Generic;
using System.Linq;
using AndroidX.Fragment.App;
using Android.OS;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Adapters;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    public class ConfirmHomeFactsFragment : ReportCreateFragmentBase
    {
        /// <summary>
        /// Created in Initialize and used by both Display and Next.
        /// </summary>
        HomeFactsBuilder builder;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            layoutResourceId = Resource.Layout.reportscreate_confirmhomefacts;
            analyticsView = "Report Comp Analysis: Confirm Home Facts";
        }

        protected override void Initialize(Bundle savedInstanceState)
        {
            // This is step 2 of the comp-analysis wizard, and AddPropertiesListFragment continues
            // at step 3.
            SetupHeader(layoutView, new ReportWizardStepArgs
                {
                    TotalSteps = data.State.TotalSteps,
                    ActiveStepIndex = 2,
                    SelectedTypeName = data.State.TypeName,
                    IsCompAnalysis = data.State.IsCompAnalysis,
                    IsBuyerTour = data.State.IsBuyerTour
                });

            builder = new HomeFactsBuilder();
            SetupEvents();
            Analytics.Event(new AnalyticsEvent("Comp Analysis Viewed"), true);
        }

        void SetupEvents()
        {
            // nav buttons for tablets only.
            if (ScreenHelper.IsTablet)
            {
                // Phones get no in-layout navigation buttons, so these lookups only happen on
                // tablets.
                var container = layoutView.FindViewById<LinearLayout>(Resource.Id.reportscreateconfirm_navbuttons);
                SetupNavigationEvents(container);

                var button = container.FindViewById<Button>(Resource.Id.right_nav_button);
                // Landscape or extra-large screens get the wizard background and the label "Next
                // Step"; other tablets keep the default background and read "Next".
                if (ScreenHelper.IsLandscape || ScreenHelper.IsXLarge)
                {
                    button.SetBackgroundResource(Resource.Drawable.tablet_button_next_wizard_bg);
                }
                button.Text = ScreenHelper.IsLandscape || ScreenHelper.IsXLarge
                    ? "Next Step"
                    : "Next";
            }
        }

        protected override List<DataTask> BuildDataTasks()
        {
            var tasks = new List<DataTask>();

            // load report types and select the full report type
            var typesTask = DataSdk.Reports.GetReportTypesAsync(PropertyMode.ToReportMode(), cts.Token);
            // The types request is already running when it is added here. A null result leaves
            // Types null, so RefreshRequired stays true.
            tasks.Add(new DataTask
            {
                TaskFactory = () => typesTask,
                Success = () =>
                {
                    data.State.Types = typesTask.Result?.Select(rt => new ReportTypeView(rt)).ToList();
                    if (data.State.Types != null)
                    {
                        // SelectedType ends up null when the list has no residential property
                        // report type.
                        data.State.SelectedType = data.State.Types.FirstOrDefault(t => t.ReportType == ReportType.ResidentialPropertyReport);
                    }
                }
            });

            // load report config
            var property = data.State.Property;
            var args = new ReportConfigurationViewArgs
            {
                PropertyMode = PropertyMode,

                PropertyId = property.PropertyId,
                OrgId = property.OrgId,
                ListingId = property.ListingId,
                ReportType = ReportType.ResidentialPropertyReport,
                
                // Configuration settings
                InsertMyMobileNotesOption = true,
                InsertAllReportSectionsOption = true,
                InsertAllCoverPageElementsOption = true
            };

            // This guard throws during task building when PropertyId is null or 0, after the types
            // request has already started. The property is included in the message.
            if (args.PropertyId == null || args.PropertyId == 0)
                throw new ForensicsException($"Calling GetReportPartsAndParametersWithValuesAsync with empty PropertyId, property: {property}");

            // The two nulls are passed straight to the SDK call; they are not values taken from
            // args.
            var settingsTask = DataSdk.Reports.GetReportPartsAndParametersWithValuesAsync(
                args.ReportMode, args.ReportType, args.PropertyId, args.OrgId, args.ListingId, null, null, cts.Token);
            // The configuration view is built from the same args only when the call returns a
            // result; a null result leaves ConfigView null.
            tasks.Add(new DataTask
            {
                TaskFactory = () => settingsTask,
                Success = () => data.State.ConfigView = settingsTask.Result?.ToView(args)
            });

            // load home facts
            if (data.State.CompAnalysis.HomeFacts == null)
            {
                // Facts already held in the state are reused and not fetched again.
                var factsTask = DataSdk.Properties.GetPropertyFactsAsync(
                    property.PropertyId, property.OrgId, property.ListingId,
                    PropertyMode, property.IsLotSizeConversionDisabled,
                    cts.Token);

                // The raw facts are turned into a list using the property's state value.
                tasks.Add(new DataTask
                {
                    TaskFactory = () => factsTask,
                    Success = () => data.State.CompAnalysis.HomeFacts = factsTask.Result.HomeFactsToList(property.State())
                });
            }

            return tasks;
        }

        protected override void Display()
        {
            // The facts table is rebuilt on every Display from the current state and the loaded
            // facts.
            base.Display();

            // building home facts table
            builder.Create(data.State.Property, data.State.CompAnalysis.HomeFacts, layoutView);
        }

        protected override void Next()
        {
            // The navigation runs only inside the continuation given to Save.
            builder.Save(false, () =>
            {
                data.State.Request.DeliveryMethod = AuthContext.Settings.ReportDeliveryMethod;
                data.State.Property.ShowingMoreContainer = false; // Tell the next screen not to show the property details
                // The subject property is wrapped as a sticky search result, and IsCompSearch
                // marks the next screen as a comp search.
                var dataBundle = new PropertyResultsFragmentBundle
                {
                    ReportConfig = data,
                    StickyResults = new List<SearchResultView>() { new SearchResultView(data.State.Property) },
                    IsCompSearch = true
                };

                // Phones go to the map fragment. Tablets get a composite screen made of the map,
                // list, details and traffic-count fragments, and the same bundle is passed to
                // both.
                if (!ScreenHelper.IsTablet)
                {
                    var context = NavigationContext.Default();
                    context.Data.PutObject(EXTRA_DATA, dataBundle);
                    NavigationHelper.Redirect<AddPropertiesMapFragment>(context);
                }
                else
                {
                    var composition = new CompositionContext(Resource.Layout.tablet_propertyresults_composite)
                        .AddFragment<TabletPropertyMapFragment>(Resource.Id.tablet_propertyresults_composite_map)
                        .AddFragment<TabletPropertyListFragment>(Resource.Id.tablet_propertyresults_composite_list)
                        .AddFragment<TabletPropertyDetailsFragment>(Resource.Id.tablet_propertyresults_composite_details)
                        .AddFragment<TabletTrafficCountDetailsFragment>(Resource.Id.tablet_propertyresults_composite_trafficcount);

                    var context = NavigationContext.Default();
                    context.Data.PutObject(EXTRA_DATA, dataBundle);
                    NavigationHelper.Redirect<TabletAddPropertiesCompositeFragment, PropertyResultsFragmentBundle>(
                        composition, context);
                }
            });
        }

        /// <summary>
        /// A reload is needed while data, the report types, the configuration view or the home
        /// facts is missing.
        /// </summary>
        protected override bool RefreshRequired => data == null ||
                                      data.State.Types == null ||
                                      data.State.ConfigView == null ||
                                      data.State.CompAnalysis.HomeFacts == null;

        public override string Title => "Comp Analysis";
    }
}
