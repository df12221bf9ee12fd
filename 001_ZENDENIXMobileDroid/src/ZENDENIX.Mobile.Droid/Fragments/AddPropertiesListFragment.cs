/*
 * Builds the report wizard step where the user gathers properties for a buyer tour, or comparables
 * for a comp analysis, in a list. OnCreate picks the layout and analytics label and creates a
 * ReportCreateFragmentBuilder wired to Next, Back and BackToStart. Initialize then draws the
 * wizard header and binds the list adapter. BuildDataTasks queues loads that depend on the report
 * kind: valuation comps plus a nearby comp search for comp analysis, or buyer tour data for a
 * buyer tour. A refresh-message subscription keeps the header count and list in step, and Next
 * goes on only once at least one property is selected.
 */
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Adapters;
using ZENDENIX.Mobile.Shared;
using Android.App;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    public class AddPropertiesListFragment : PropertyListFragment
    {
        /// <summary>
        /// Holds the header and navigation wiring. It is created in OnCreate, so Initialize and
        /// SetupCustomActionBarEvents depend on OnCreate having run first.
        /// </summary>
        ReportCreateFragmentBuilder builder;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            layoutResourceId = Resource.Layout.reportscreate_addproperties;
            // The analytics label depends only on whether the report is a comp analysis; every
            // other kind is logged as a buyer tour.
            analyticsView = data.ReportConfig.State.IsCompAnalysis ? "Report Comp Analysis: Add Comps" : "Report Buyer Tour: Add Properties";

            // The builder's third callback passes true to BackToStart, so its exitReports flag is
            // set only for that action.
            builder = new ReportCreateFragmentBuilder(data.ReportConfig, 
                Next, 
                Back, 
                () => BackToStart(true));
        }

        public override void SubscribeToMessages()
        {
            base.SubscribeToMessages();

            // Only ReportPropertyChanged messages are handled. The payload is read with "as", so a
            // payload of another type reaches UpdateReportPropertyChanged as null.
            Subscriptions.Add<FragmentRefreshMessage>((m) =>
            {
                if (m.Content == CommonEnums.RefreshType.ReportPropertyChanged)
                {
                    var property = m.CustomData as PropertySearchResultView;

                    // The model update, header text and analytics all run together through
                    // RunOnUi, so the header is rewritten after the model changes.
                    RunOnUi(() =>
                    {
                        data.UpdateReportPropertyChanged(property);
                        UpdateHeaderText();

                        Analytics.Event(new AnalyticsEvent(data.ReportConfig.State.IsCompAnalysis ?
                                        "Comp Analysis Comps Added" : "Buyer Tour Properties Added"), true);

                        // Update the adapter only while this fragment is in the back stack
                        if (!IsTopFragment)
                        {
                            adapter.Update(data.SearchResponse);
                        }
                    });
                }
            });
        }

        protected override void Initialize(Bundle savedInstanceState)
        {
            // A null property set counts as zero for the header.
            var propertyCount = data.ReportConfig.State.Properties?.Count() ?? 0;

            // The active step is 3 for comp analysis because ConfirmHomeFactsFragment is step 2 of
            // that flow; otherwise this is step 2.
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

            listView = layoutView.FindViewById<ListView>(Resource.Id.list_properties);
            adapter = new PropertyListAdapter(layoutView, listView, Resource.Layout.listitem_property, this.data, null);
            SetupAdapter();
            SetupEvents();
        }

        protected override List<DataTask> BuildDataTasks()
        {
            var tasks = new List<DataTask>();

            if (data.ReportConfig.State.IsCompAnalysis)
            {
                // Get subject property. When creating report from comps screen, SubjectProperty isn't copied
                // between screens
                var subject = data.ReportConfig.State.Property;
                data.SubjectProperty = subject;

                var settings = AuthContext.Settings;

                // Get valuation comps
                var valuationTask = ReportHelper.GetPropertyValuationAsync(subject, cts.Token);
                // Both the valuation call and the comps call are started here, when the tasks are
                // built, and TaskFactory just hands back the running task. This Success replaces
                // State.Properties, which the comps Success below reads as compsList.
                tasks.Add(new DataTask
                {
                    TaskFactory = () => valuationTask,
                    Success = () => data.ReportConfig.State.Properties = valuationTask.Result
                });

                // Get nearby comps
                var propertySearches = DataSdk.PropertySearches;
                // The search radius and page size come from the user's settings.
                var compsTask = propertySearches.GetCompSearchResultsAsync(
                    subject.PropertyId, subject.OrgId, subject.ListingId,
                    settings.SearchRadiusInMiles, settings.SearchResultsPageSize, AuthContext.PropertyMode, cts.Token);
                tasks.Add(new DataTask
                {
                    TaskFactory = () => compsTask,
                    Success = () =>
                    {
                        // Update the comps output
                        data.Update(compsTask.Result);

                        // Make sure these sets don't contain each other's records
                        var resultList = data.SearchResponse.Properties;
                        var compsList = data.ReportConfig.State.Properties;

                        // The warning is shown only when a non-null result list and the comps list
                        // are both empty. A null result list skips the warning and still goes on
                        // to UpdateCompSearchResults.
                        if (resultList != null && !resultList.Any() && !compsList.Any())
                        {
                            // Nothing found, let the user know
                            ApplicationContext.Activity.NotificationDialogBuilder().Warning("No nearby comps found");
                            // Returning here also skips the header update.
                            return;
                        }
                        
                        // Update the model
                        ReportHelper.UpdateCompSearchResults(subject, resultList, compsList);

                        // Update header text if comps found
                        if (compsList.Any())
                            RunOnUi(() => UpdateHeaderText());
                    }
                });
            }
            else if (data.ReportConfig.State.IsBuyerTour)
            {
                // Add buyer tour data
                tasks.Add(new DataTask
                {
                    TaskFactory = () => ReportHelper.GetBuyerTourDataAsync(data, PropertyMode, cts.Token),
                    Success = () => RunOnUi(() => UpdateHeaderText())
                });
            }

            return tasks;
        }

        void UpdateHeaderText()
        {
            // For example, three selected properties in a comp analysis show "3 Comps Added"; for
            // any other report kind the text is "3 Properties Added".
            layoutView.FindViewById<TextView>(Resource.Id.reportscreate_addproperties_count).Text = $"{data.ReportConfig.State.Properties.Count()} {(data.ReportConfig.State.IsCompAnalysis ? "Comps" : "Properties")} Added";
        }

        void Next()
        {
            // An empty selection blocks navigation and only shows a toast.
            if (data.ReportConfig.State.Properties.Any())
            {
                if (data.ReportConfig.State.IsBuyerTour)
                {
                    // For buyer tours, the current search criteria id and its text form are stored
                    // on the tour before the next step.
                    data.ReportConfig.State.BuyerTour.Update(
                        data.SearchResponse.Criteria.SearchCriteriaId.Value, 
                        data.SearchResponse.Criteria.AsUnambiguousString);
                }

                var context = NavigationContext.Default();
                // Only the report config is passed on to the confirm step. The Map button below
                // passes the whole data object instead.
                context.Data.PutObject(EXTRA_DATA, data.ReportConfig);
                NavigationHelper.Redirect<ConfirmPropertiesFragment>(context);
            }
            else
                TaskActionsDroid.ToastError("You must add at least one property");
        }

        void Back() => NavigationHelper.Back();

        /// <summary>
        /// The start target depends on the report kind. Comp analysis goes back to
        /// ConfirmHomeFactsFragment. Otherwise the target is ReportCreateTypeFragment when a
        /// property is already chosen, or ReportCreateConfigFragment when none is.
        /// </summary>
        void BackToStart(bool exitReports = false) => NavigationHelper.Back(
            data.ReportConfig.State.IsCompAnalysis
                ? typeof(ConfirmHomeFactsFragment).FullName
                : data.ReportConfig.State.Property != null
                    ? typeof(ReportCreateTypeFragment).FullName
                    : typeof(ReportCreateConfigFragment).FullName,
            exitReports);       

        protected override void UpdateActionBarView(ActionBar actionBar)
        {
            actionBar.SetCustomView(Resource.Layout.actionbar_view_cancel);
            // The cancel-style action bar button is relabelled "Map", and its click switches to
            // the map view of the same data.
            actionBar.CustomView.FindViewById<Button>(Resource.Id.actionbar_cancel_button).Text = "Map";
        }

        protected override void SetupCustomActionBarEvents(ActionBar actionBar)
        {
            actionBar.CustomView.FindViewById<Button>(Resource.Id.actionbar_cancel_button).Click += (sender, e) =>
            {
                var context = NavigationContext.Default();
                // The map fragment receives the full data object, with RemovePreviousBackStack set
                // on the navigation context.
                context.RemovePreviousBackStack = true;
                context.Data.PutObject(EXTRA_DATA, data);
                NavigationHelper.Redirect<AddPropertiesMapFragment>(context);
            };

            builder.SetupNavigationEvents(actionBar.CustomView);
        }

        /// <summary>
        /// Data is reloaded when none is present or when the search response has not loaded yet.
        /// </summary>
        protected override bool RefreshRequired => data == null || !data.SearchResponse.IsLoaded;
    }
}
