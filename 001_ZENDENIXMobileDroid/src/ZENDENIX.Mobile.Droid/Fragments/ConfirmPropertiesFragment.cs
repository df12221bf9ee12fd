/*
 * Runs the confirm step of the report wizard. It shows the chosen properties as a horizontal list,
 * lets the user remove them, and then continues the wizard. Its data is the report config passed
 * on by the add-properties step, so all state sits in data.State. BuildDataTasks fetches full
 * records only for entries that are not yet populated, swapping each one in at its place in the
 * list. Display builds the adapter that the remove-message handler later refreshes. Next sends
 * comp analyses to delivery, while a buyer tour is first saved, inserted or updated, and
 * navigation happens only after the save succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using ZENDENIX.Mobile.Droid.Adapters;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    public class ConfirmPropertiesFragment : ReportCreateFragmentBase
    {
        private ReportConfirmPropertyListAdapter adapter;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            layoutResourceId = Resource.Layout.fragment_report_create_confirm_properties;
            // The analytics view name is chosen by the comp analysis flag.
            analyticsView = data.State.IsCompAnalysis ? "Report Comp Analysis: Confirm Comps" : "Report Buyer Tour: Confirm Properties";
        }

        public override void SubscribeToMessages()
        {
            base.SubscribeToMessages();

            Subscriptions.Add<FragmentRefreshMessage>(m =>
            {
                if (m.Content == CommonEnums.RefreshType.ReportPropertyChanged)
                {
                    var property = m.CustomData as PropertySearchResultView;

                    // On this screen a changed property is always removed: every entry with the
                    // same PropertyId is dropped from the list.
                    data.State.Properties.RemoveAll(p => (p as PropertySearchDetailViewModel).PropertyId == (property as PropertySearchDetailViewModel).PropertyId);

                    RunOnUi(() =>
                    {
                        UpdateHeaderText();

                        // Uses the adapter created in Display, so this handler relies on Display
                        // having run first.
                        adapter.UpdateResults(data.State.Properties);
                    });
                }
            });
        }

        protected override void Initialize(Bundle savedInstanceState)
        {
            // Step index 4 for comp analysis and 3 for buyer tour, one step after the
            // add-properties screen.
            SetupHeader(layoutView, new ReportWizardStepArgs
            {
                TotalSteps = data.State.TotalSteps,
                ActiveStepIndex = data.State.IsCompAnalysis ? 4 : 3,
                SelectedTypeName = data.State.TypeName,
                IsCompAnalysis = data.State.IsCompAnalysis,
                IsBuyerTour = data.State.IsBuyerTour,
                PropertyCount = data.State.Properties.Count
            });

            SetupEvents();
        }

        private void SetupEvents()
        {
            // Only tablet layouts have the bottom navigation. On phones this method does nothing.
            if (ScreenHelper.IsTablet)
            {
                var navigation = layoutView.FindViewById<LinearLayout>(Resource.Id.bottom_navigation);

                SetupNavigationEvents(navigation);

                var nextButton = navigation.FindViewById<Button>(Resource.Id.right_nav_button);   // Save buyer tour or process comps - this fragment

                // Landscape or extra-large screens get the wizard button background and the "Next
                // Step" label; others get plain "Next".
                if (ScreenHelper.IsLandscape || ScreenHelper.IsXLarge)
                    nextButton.SetBackgroundResource(Resource.Drawable.report_create_button_selector);

                nextButton.Text = (ScreenHelper.IsLandscape || ScreenHelper.IsXLarge ? "Next Step" : "Next");
            }
        }

        protected override List<DataTask> BuildDataTasks()
        {
            // This is a deferred query. It is evaluated by Any and again by the foreach below,
            // before any Success handler changes the list.
            var propertiesToLoad = data.State.Properties.Where(p => !p.IsPopulated);

            // When every property is already populated, nothing is loaded.
            if (!propertiesToLoad.Any())
                return new List<DataTask>();

            var tasks = new List<DataTask>
            {
            };

            foreach (var p in propertiesToLoad)
            {
                var search = new PropertyKeyInputModel
                {
                    ZipPlaceId = (p as PropertySearchDetailViewModel).ZipPlaceId,
                    PropertyId = (p as PropertySearchDetailViewModel).PropertyId,
                    OrgId = (p as PropertySearchDetailViewModel).OrgId,
                    ListingId = (p as PropertySearchDetailViewModel).ListingId,
                };

                // One lookup per unpopulated property, each started here and keyed by its zip
                // place, property, org and listing ids.
                var task = DataSdk.PropertySearches.GetSearchResultByKeyAsync(search, AuthContext.PropertyMode, cts.Token);

                tasks.Add(new DataTask
                {
                    TaskFactory = () => task,
                    Success = () =>
                    {
                        var property = task.Result;

                        // Finds the entry by PropertyId and replaces it in the same slot, so the
                        // order the user built is kept.
                        var propertyIndex = data.State.Properties.FindIndex(x => (x as PropertySearchDetailViewModel).PropertyId == property.PropertyId);

                        data.State.Properties[propertyIndex] = property.ToPropertySearchResultView();
                    }
                });
            }

            return tasks;
        }

        protected override void Display()
        {
            base.Display();

            var resultsView = layoutView.FindViewById<RecyclerView>(Resource.Id.search_results_recycler);
            var layoutManager = new LinearLayoutManager(ApplicationContext.Activity);
            // Cards scroll sideways.
            layoutManager.Orientation = (int)Orientation.Horizontal;

            resultsView.SetLayoutManager(layoutManager);

            // Comp analysis and buyer tour use different item layouts for the same adapter.
            var layoutId = data.State.IsCompAnalysis ? Resource.Layout.report_create_confirm_comp_item : Resource.Layout.report_create_confirm_property_item;

            adapter = new ReportConfirmPropertyListAdapter(layoutId, data.State.Properties);

            resultsView.SetAdapter(adapter);

            UpdateHeaderText();
        }

        private void UpdateHeaderText()
        {
            var optionCount = data.State.Properties.Count();

            // Tablet and phone layouts use different text views for the count.
            var selectedText = ScreenHelper.IsTablet ? Resource.Id.report_selected_text_tablet : Resource.Id.report_selected_text;

            layoutView.FindViewById<TextView>(selectedText).Text = $"{optionCount} {(data.State.IsCompAnalysis ? "Comps" : "Properties")} Added";
        }

        protected override void Next()
        {
            // At least one property is required. If neither mode flag is set, a non-empty list
            // leads nowhere.
            if (data.State.Properties.Count > 0)
            {
                if (data.State.IsCompAnalysis)
                {
                    Next<ReportCreateDeliveryFragment>();
                }
                else if (data.State.IsBuyerTour)
                {
                    // The config step is opened only from the success callback, after the tour has
                    // been saved.
                    SaveBuyerTour(() => Next<ReportCreateConfigFragment>());
                }
            }
            else
            {
                TaskActionsDroid.ToastError("You must add at least one property");
            }
        }

        private void SaveBuyerTour(Action success)
        {
            // The save runs on a background task while the activity shows "Saving buyer tour..."
            // and logs any exception.
            ApplicationContext.Activity.WaitForTask(TaskActionsDroid.LogExceptions(Task.Run(async () =>
            {
                var model = new BuyerTourModel
                {
                    Name = data.State.BuyerTour.Name,
                    SearchCriteriaId = data.State.BuyerTour.SearchCriteriaId.Value,
                    Properties = data.State.Properties.Select(p => new BuyerTourPropertyModel { PropertyId = (p as PropertySearchDetailViewModel).PropertyId, Note = p.Note }).ToList()
                };

                // A tour without an id is inserted; one with an id is updated under that id.
                var buyerTourResult = await (data.State.BuyerTour.BuyerTourId == null
                    ? DataSdk.Properties.InsertBuyerTourAsync(model, cts.Token)
                    : DataSdk.Properties.UpdateBuyerTourAsync(data.State.BuyerTour.BuyerTourId.Value, model, cts.Token));

                if (buyerTourResult != null)
                {
                    // The returned id is stored, so saving again from this screen updates the tour
                    // instead of inserting a second one.
                    data.State.BuyerTour.BuyerTourId = buyerTourResult.BuyerTourId;
                }
                else
                {
                    // On a null result the user sees an error and the callback is skipped, so no
                    // navigation takes place.
                    TaskActionsDroid.ToastError("Error saving buyer tour");
                    return;
                }

                // The success callback runs on the UI thread because it navigates.
                RunOnUi(() => success.Invoke());
            }, cts.Token)), "Saving buyer tour...", "Error saving buyer tour", null, cts);
        }

        /// <summary>
        /// Tasks are rebuilt every time; BuildDataTasks returns an empty list when nothing needs
        /// loading.
        /// </summary>
        protected override bool RefreshRequired => true;

        public override string Title
        {
            get
            {
                return data.State.IsCompAnalysis ? "Comp Analysis" : "Buyer Tour";
            }
        }
    }
}
