/*
 * Runs the phone map step of the report wizard, where the user picks comps for a comp analysis or
 * properties for a buyer tour. OnCreate builds a ReportCreateFragmentBuilder wired to this
 * fragment's Next, Back and BackToStart, and Initialize later uses it to draw the wizard header.
 * BuildDataTasks chooses what to load by report mode, and each success handler writes into the
 * shared data object. ReportPropertyChanged messages then keep the report's property list and the
 * "Added" count in step. Next hands only data.ReportConfig to ConfirmPropertiesFragment, while the
 * action bar "List" button hands the whole data object to the list view.
 */
using System.Linq;
using Android.App;
using Android.OS;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Adapters;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    public class AddPropertiesMapFragment : PropertyMapFragment
    {
        /// <summary>
        /// Built in OnCreate; Initialize and SetupCustomActionBarEvents depend on it being set
        /// before they run.
        /// </summary>
        private ReportCreateFragmentBuilder builder;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            layoutResourceId = Resource.Layout.fragment_report_create_add_properties_map;
            analyticsView = data.ReportConfig.State.IsCompAnalysis ? "Report Comp Analysis: Add Comps" : "Report Buyer Tour: Add Properties";

            // The lambdas route the builder's navigation buttons back into this fragment; the
            // start button calls BackToStart with exitReports set to true.
            builder = new ReportCreateFragmentBuilder(data.ReportConfig, () => Next(), () => Back(), () => BackToStart(true));
        }

        public override void SubscribeToMessages()
        {
            base.SubscribeToMessages();

            Subscriptions.Add<FragmentRefreshMessage>(m =>
            {
                if (m.Content == CommonEnums.RefreshType.ReportPropertyChanged)
                {
                    // The "as" cast yields null when CustomData is not a PropertySearchResultView.
                    var property = m.CustomData as PropertySearchResultView;

                    RunOnUi(() =>
                    {
                        // Applies the changed selection to the report's property list before the
                        // header count is read again.
                        data.UpdateReportPropertyChanged(property);

                        UpdateHeaderText();

                        Analytics.Event(new AnalyticsEvent(data.ReportConfig.State.IsCompAnalysis ? "Comp Analysis Comps Added" : "Buyer Tour Properties Added"), true);

                        // When another fragment is on top, the details for the changed property
                        // are shown there, using the PropertyId from the detail view model.
                        if (!IsTopFragment)
                            plugin.ShowPropertyDetails((property as PropertySearchDetailViewModel).PropertyId);
                    });
                }
            });
        }

        protected override void Initialize(Bundle savedInstanceState)
        {
            // A null property list counts as zero for the header.
            var propertyCount = data.ReportConfig.State.Properties != null ? data.ReportConfig.State.Properties.Count() : 0;

            // The step index depends on the mode: 3 for comp analysis and 2 for buyer tour.
            // ConfirmPropertiesFragment uses the next index in each mode.
            builder.SetupHeader(layoutView, new ReportWizardStepArgs
            {
                TotalSteps = data.ReportConfig.State.TotalSteps,
                ActiveStepIndex = data.ReportConfig.State.IsCompAnalysis ? 3 : 2,
                SelectedTypeName = data.ReportConfig.State.TypeName,
                IsCompAnalysis = data.ReportConfig.State.IsCompAnalysis,
                IsBuyerTour = data.ReportConfig.State.IsBuyerTour,
                PropertyCount = propertyCount
            });

            HideReportsButton();

            // The header is set up before the base initialization runs.
            base.Initialize(savedInstanceState);
        }

        protected override System.Collections.Generic.List<DataTask> BuildDataTasks()
        {
            var tasks = new System.Collections.Generic.List<DataTask>();

            // When neither comp analysis nor buyer tour is set, no tasks are returned.
            if (data.ReportConfig.State.IsCompAnalysis)
            {
                var property = data.ReportConfig.State.Property;

                // The report's property becomes the subject that the comp search below is centred
                // on.
                data.SubjectProperty = property;

                var settings = AuthContext.Settings;

                // Both requests are started here, when the tasks are built. Each TaskFactory hands
                // back the task already running, not a new request.
                var valuationTask = ReportHelper.GetPropertyValuationAsync(property, cts.Token);

                tasks.Add(new DataTask
                {
                    TaskFactory = () => valuationTask,
                    Success = () =>
                    {
                        // Replace mapped property cards; stats will be updated separately
                        data.ReportConfig.State.Properties = valuationTask.Result;
                    },
                });

                var searchTask = DataSdk.PropertySearches.GetCompSearchResultsAsync(property.PropertyId, property.OrgId, property.ListingId, settings.SearchRadiusInMiles, settings.SearchResultsPageSize, AuthContext.PropertyMode, cts.Token);

                tasks.Add(new DataTask
                {
                    TaskFactory = () => searchTask,
                    Success = () =>
                    {
                        // Replace search response subject property and stats 
                        data.Update(searchTask.Result);

                        var response = data.SearchResponse.Properties;
                        var reportResponse = data.ReportConfig.State.Properties;

                        // The warning appears only when the search returned a non-null, empty list
                        // and the report has no properties either. A null search list goes to the
                        // else branch.
                        if (response != null && !response.Any() && !reportResponse.Any())
                        {
                            ApplicationContext.Activity.NotificationDialogBuilder()
                                .Warning("No nearby comps found");
                        }
                        else
                        {
                            ReportHelper.UpdateCompSearchResults(property, response, reportResponse);

                            // The header count is refreshed only when the report holds at least
                            // one property.
                            if (reportResponse.Any())
                            {
                                RunOnUi(() =>
                                {
                                    UpdateHeaderText();
                                });
                            }
                        }
                    },
                });
            }
            else if (data.ReportConfig.State.IsBuyerTour)
            {
                tasks.Add(new DataTask
                {
                    TaskFactory = () => ReportHelper.GetBuyerTourDataAsync(data, PropertyMode, cts.Token),
                    Success = () =>
                    {
                        RunOnUi(() =>
                        {
                            UpdateHeaderText();
                        });
                    },
                });
            }

            return tasks;
        }

        private void UpdateHeaderText()
        {
            // With 3 properties in comp analysis mode this reads "3 Comps Added". In buyer tour
            // mode it reads "3 Properties Added".
            layoutView.FindViewById<TextView>(Resource.Id.report_selected_text).Text = $"{data.ReportConfig.State.Properties.Count()} {(data.ReportConfig.State.IsCompAnalysis ? "Comps" : "Properties")} Added";
        }

        private void Next()
        {
            // Moving on needs at least one selected property. Otherwise a toast is shown and the
            // fragment stays put.
            if (data.ReportConfig.State.Properties.Count() > 0)
            {
                if (data.ReportConfig.State.IsBuyerTour)
                {
                    // For a buyer tour, the current search criteria id and text are stored on the
                    // tour before moving on.
                    data.ReportConfig.State.BuyerTour.Update(data.SearchResponse.Criteria.SearchCriteriaId.Value, data.SearchResponse.Criteria.AsUnambiguousString);
                }

                var context = NavigationContext.Default();
                // Only the report config is passed on. ConfirmPropertiesFragment reads it as its
                // own data.
                context.Data.PutObject(EXTRA_DATA, data.ReportConfig);

                NavigationHelper.Redirect<ConfirmPropertiesFragment>(context);
            }
            else
            {
                TaskActionsDroid.ToastError("You must add at least one property");
            }
        }

        private void Back()
        {
            NavigationHelper.Back();
        }

        /// <summary>
        /// The target depends on the mode. Comp analysis goes back to the home facts step; a report
        /// with a property goes back to the type step; anything else goes back to the config step.
        /// </summary>
        private void BackToStart(bool exitReports = false)
        {
            if (data.ReportConfig.State.IsCompAnalysis)
                NavigationHelper.Back(typeof(ConfirmHomeFactsFragment).FullName, exitReports);
            else if (data.ReportConfig.State.Property != null)
                NavigationHelper.Back(typeof(ReportCreateTypeFragment).FullName, exitReports);
            else
                NavigationHelper.Back(typeof(ReportCreateConfigFragment).FullName, exitReports);
        }

        protected override void UpdateActionBarView(ActionBar actionBar)
        {
            actionBar.SetCustomView(Resource.Layout.actionbar_ftue_next_only);

            var next = actionBar.CustomView.FindViewById<Button>(Resource.Id.buttonActionBarNext);

            // The single action bar button switches to the list view rather than going to the next
            // wizard step.
            next.Text = "List";
        }

        protected override void SetupCustomActionBarEvents(ActionBar actionBar)
        {
            actionBar.CustomView.FindViewById<Button>(Resource.Id.buttonActionBarNext).Click += (sender, e) =>
            {
                var context = NavigationContext.Default();
                // The list view replaces the earlier back stack. It receives the whole data
                // object, so the search results and selections carry over.
                context.RemovePreviousBackStack = true;
                context.Data.PutObject(EXTRA_DATA, data);

                NavigationHelper.Redirect<AddPropertiesListFragment>(context);
            };

            builder.SetupNavigationEvents(actionBar.CustomView);
        }

        /// <summary>
        /// A reload is needed when there is no data yet or the search response has not been loaded.
        /// </summary>
        protected override bool RefreshRequired => (data == null || !data.SearchResponse.IsLoaded);
    }
}
