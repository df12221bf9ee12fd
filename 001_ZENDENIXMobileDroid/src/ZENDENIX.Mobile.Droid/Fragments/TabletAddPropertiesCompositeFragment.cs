/*
 * Runs the tablet version of the add-properties wizard step. It is a composite whose map, list and
 * details child fragments are found by tag and redrawn through PropertySearchResponseMessage
 * publications. It shares the phone map fragment's builder wiring, mode-specific data loading,
 * Next and BackToStart logic. In addition, it publishes a response after each load and after each
 * selection change so the children redraw from the report config. The selection handler caps a
 * report at 100 properties, undoing the selection and updating the details comps button when the
 * cap is hit. Display hides the reports buttons of the child map and list and refreshes the
 * header.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Adapters;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    public class TabletAddPropertiesCompositeFragment : TabletPropertyResultsCompositeFragment
    {
        private ReportCreateFragmentBuilder builder;

        public TabletAddPropertiesCompositeFragment()
        {
        }

        /// <summary>
        /// Passes the composition context through to the base composite.
        /// </summary>
        public TabletAddPropertiesCompositeFragment(CompositionContext context) : base(context)
        {
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The builder routes the wizard navigation buttons to this fragment's Next, Back and
            // BackToStart, with exitReports set to true for the start button.
            builder = new ReportCreateFragmentBuilder(data.ReportConfig, () => Next(), () => Back(), () => BackToStart(true));
        }

        public override void SubscribeToMessages()
        {
            base.SubscribeToMessages();

            Subscriptions.Add<FragmentRefreshMessage>(m =>
            {
                if (m.Content == CommonEnums.RefreshType.ReportPropertyChanged)
                {
                    var property = m.CustomData as PropertySearchResultView;
                    // The count is read when the message arrives, before the UI work runs.
                    var selectedProperties = data.ReportConfig.State.Properties.Count();

                    RunOnUi(() =>
                    {
                        // Deselecting always goes through; selecting goes through only while fewer
                        // than 100 are chosen. With 99 chosen a new selection makes 100; with 100
                        // chosen the next one is undone.
                        if (!property.IsSelectedForReport || selectedProperties < 100)
                        {
                            data.UpdateReportPropertyChanged(property);

                            UpdateHeaderText();

                            Analytics.Event(new AnalyticsEvent(data.ReportConfig.State.IsCompAnalysis ? "Comp Analysis Comps Added" : "Buyer Tour Properties Added"), true);
                        }
                        else
                        {
                            // Clears the flag on the rejected property so its state matches the
                            // unchanged report list. The details fragment then redraws its comps
                            // button from that flag.
                            property.IsSelectedForReport = false;
                            TaskActionsDroid.ToastError("You can add a maximum of one hundred properties");
                            FindFragmentByTag<TabletPropertyDetailsFragment>().UpdateCompsButton();
                        }

                        // Treat this message as a search response so the map gets repopulated with ReportConfig properties
                        var response = new PropertySearchResponseMessage(this, InstanceId, data.SearchResponse)
                        {
                            SearchContext = new PropertySearchContext
                            {
                                ClearSelection = false,
                                Property = data.SelectedProperty,
                                ScrollToProperty = false,
                                Source = (CompositeFragmentType?)m.Sender,
                                ShowingOffMarket = data.SurroundingProperties != null && data.SurroundingProperties.Any()
                            }
                        };

                        // Published in both branches, so the map shows the accepted or reverted
                        // selection without clearing the current one or scrolling.
                        MessageHub.PublishAsync(response);
                    });
                }
            });
        }

        protected override void Initialize(Bundle savedInstanceState)
        {
            // Unlike the phone map fragment, the base initialization runs before the header is set
            // up here.
            base.Initialize(savedInstanceState);

            // A null property list counts as zero; the step index is 3 for comp analysis and 2 for
            // buyer tour.
            var propertyCount = data.ReportConfig.State.Properties != null ? data.ReportConfig.State.Properties.Count() : 0;

            builder.SetupHeader(layoutView, new ReportWizardStepArgs
            {
                TotalSteps = data.ReportConfig.State.TotalSteps,
                ActiveStepIndex = data.ReportConfig.State.IsCompAnalysis ? 3 : 2,
                SelectedTypeName = data.ReportConfig.State.TypeName,
                IsCompAnalysis = data.ReportConfig.State.IsCompAnalysis,
                IsBuyerTour = data.ReportConfig.State.IsBuyerTour,
                PropertyCount = propertyCount
            });

            // Makes the edit tools visible for this step.
            layoutView.FindViewById(Resource.Id.edit_tools).Visibility = ViewStates.Visible;

            SetupEvents();
        }

        private void SetupEvents()
        {
            var navigation = layoutView.FindViewById<LinearLayout>(Resource.Id.bottom_navigation);

            builder.SetupNavigationEvents(navigation);

            var nextButton = navigation.FindViewById<Button>(Resource.Id.right_nav_button);

            // Landscape or extra-large screens get the wizard button background and "Next Step";
            // other tablets get "Next".
            if (ScreenHelper.IsLandscape || ScreenHelper.IsXLarge)
                nextButton.SetBackgroundResource(Resource.Drawable.report_create_button_selector);

            nextButton.Text = (ScreenHelper.IsLandscape || ScreenHelper.IsXLarge ? "Next Step" : "Next");
        }

        private void UpdateHeaderText()
        {
            // Buyer tour layouts use their own count text view; comp analysis uses the shared
            // tablet one.
            var selectedText = data.ReportConfig.State.IsBuyerTour ? Resource.Id.report_selected_text_buyer_tour : Resource.Id.report_selected_text_tablet;

            layoutView.FindViewById<TextView>(selectedText).Text = $"{data.ReportConfig.State.Properties.Count()} {(data.ReportConfig.State.IsCompAnalysis ? "Comps" : "Properties")} Added";
        }

        protected override List<DataTask> BuildDataTasks()
        {
            var tasks = new List<DataTask>();

            if (data.ReportConfig.State.IsCompAnalysis)
            {
                var property = data.ReportConfig.State.Property;

                data.SubjectProperty = property;

                var settings = AuthContext.Settings;

                // The valuation and comp search are both started here. Each TaskFactory hands back
                // the task already running.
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

                        // The warning needs a non-null, empty search list and an empty report
                        // list. A null search list goes to the merge branch.
                        if (response != null && !response.Any() && !reportResponse.Any())
                        {
                            ApplicationContext.Activity.NotificationDialogBuilder()
                                .Warning("No nearby comps found");
                        }
                        else
                        {
                            ReportHelper.UpdateCompSearchResults(property, response, reportResponse);

                            if (reportResponse.Any())
                            {
                                RunOnUi(() =>
                                {
                                    UpdateHeaderText();
                                });
                            }
                        }

                        // Published whether or not comps were found, so the child fragments redraw
                        // from the updated search response.
                        PublishResponse();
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

                        // Publishes after buyer tour data loads, so the children show it.
                        PublishResponse();
                    },
                });
            }

            return tasks;
        }

        private void PublishResponse()
        {
            // Only the selected property is set in the search context; the other context fields
            // keep their defaults.
            var response = new PropertySearchResponseMessage(this, InstanceId, data.SearchResponse)
            {
                SearchContext = new PropertySearchContext
                {
                    Property = data.SelectedProperty
                }
            };

            MessageHub.PublishAsync(response);
        }

        protected override void Display()
        {
            base.Display();

            // The child map and list show no reports button during this step.
            FindFragmentByTag<TabletPropertyMapFragment>().HideReportsButton();
            FindFragmentByTag<TabletPropertyListFragment>().HideReportsButton();

            // The header update is posted from a background task back onto the UI thread after the
            // base display has run, and exceptions from that task are logged.
            TaskActionsDroid.LogExceptions(Task.Run(() =>
            {
                RunOnUi(() =>
                {
                    builder.UpdateHeader();
                });
            }, cts.Token));
        }

        private void Next()
        {
            // At least one property is required; a buyer tour records the current search criteria
            // before the report config moves on to the confirm step.
            if (data.ReportConfig.State.Properties.Count() > 0)
            {
                if (data.ReportConfig.State.IsBuyerTour)
                {
                    data.ReportConfig.State.BuyerTour.Update(data.SearchResponse.Criteria.SearchCriteriaId.Value, data.SearchResponse.Criteria.AsUnambiguousString);
                }

                var context = NavigationContext.Default();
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

        private void BackToStart(bool exitReports = false)
        {
            // Comp analysis returns to home facts, a report with a property returns to the type
            // step, and anything else returns to the config step.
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

            // The action bar's only button is labelled "List".
            next.Text = "List";
        }

        /// <summary>
        /// A reload is needed when there is no data or the search response has not been loaded.
        /// </summary>
        protected override bool RefreshRequired => (data == null || !data.SearchResponse.IsLoaded);

        public override string Title
        {
            get
            {
                return data.ReportConfig.State.IsCompAnalysis ? "Comp Analysis" : "Buyer Tour";
            }
        }
    }
}
