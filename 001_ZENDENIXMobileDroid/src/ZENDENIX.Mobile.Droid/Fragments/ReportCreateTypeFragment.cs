/*
 * Runs the report-type step of report creation. It loads report types into the shared `data.State`
 * and shows them in a list; when no property was passed in, it first runs a location search and
 * hides the list until that search finishes. Search results go to one of the FilterReportTypesBy
 * methods. Each of these records a property, place or search area in `data.State` and calls
 * Display. Display works out the selection and rebuilds the list from FilteredTypes, which flags
 * types that do not fit the current location. Next then routes the chosen type to the school list,
 * comp analysis, buyer tour or config step.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Speech;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using ZENDENIX.Mobile.Droid.Adapters;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using ZENDENIX.Mobile.Droid.Fragments;

namespace ZENDENIX.Mobile.Droid.Fragments
{

    /// <summary>
    /// Every handler here reads and writes the wizard state held in `data`, so these members share
    /// state through it rather than through parameters.
    /// </summary>
    public class ReportCreateTypeFragment : ReportCreateFragmentBase
    {
        private ListView? listView;
        private ReportTypeListAdapter? adapter;
        /// <summary>
        /// Created only when `data.State.Property` is null at Initialize, so it stays null when a
        /// property was supplied.
        /// </summary>
        private SearchBuilder? searchBuilder;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // These base-class fields name the layout and the analytics label for this step.
            layoutResourceId = Resource.Layout.report_create_type_list;
            analyticsView = "Report Step 1: Type";
        }

        protected override void Initialize(Bundle savedInstanceState)
        {
            // Expects `layoutView` to be inflated already, since it is dereferenced with `!`.
            listView = layoutView!.FindViewById<ListView>(Resource.Id.report_types_list);

            SetupHeader(layoutView, new ReportWizardStepArgs { TotalSteps = 1, ActiveStepIndex = 1 });
            // Registers the item click handler and, on tablets, the step buttons.
            SetupEvents();

            // Only show the search if a property or place was not provided (i.e. we are not creating
            // a report from the property details screen)
            if (data!.State.Property == null)
            {
                // Search and SearchBySuggestion are passed as callbacks, so typed queries and
                // picked suggestions go back into this fragment's filter methods.
                searchBuilder = new SearchBuilder(
                    layoutView,
                    Resource.Id.search_panel,
                    Resource.Id.search,
                    Resource.Id.search_layout,
                    Resource.Id.search_box,
                    Resource.Id.search_microphone,
                    1111,
                    "Speak address to search",
                    LocationSearchType.Report,
                    Search,
                    SearchBySuggestion,
                    true,
                    true,
                    false
                );

                searchBuilder.Focus(data!.State.SearchText);
                searchBuilder.Initialize();

                // The search bar becomes visible only on this no-property path.
                layoutView.FindViewById<ViewGroup>(Resource.Id.search_bar_layout)!.Visibility = ViewStates.Visible;

                // Hide the report types until after the search
                listView!.Visibility = ViewStates.Gone;

                // If we already have a search, resubmit it 
                if (!data!.State.SearchPlaceId.HasValue)
                    if (!data!.State.SearchAreaId.HasValue)
                        if (!string.IsNullOrEmpty(data.State.SearchText))
                            Search(data.State.SearchText, true);
            }
        }

        private void SetupEvents()
        {
            // The click position indexes a freshly built FilteredTypes. This matches the adapter's
            // rows as long as `data.State` has not changed since the last Display.
            listView!.ItemClick += (sender,e) =>
            {
                var position = e.Position;
                adapter!.SelectedIndex = position;
                data!.State.SelectedType = FilteredTypes[position];
                // Tablets keep the user on this step and refresh the side panel and arrow; phones
                // advance straight away.
                if (ScreenHelper.IsTablet)
                {
                    UpdateReportTypeDescription();
                    UpdateArrow();
                }
                else
                    Next();
            };

            // We don't need to show the back or cancel buttons on the first step since we always show the step buttons on tablets
            if (ScreenHelper.IsTablet)
            {
                var button = layoutView!.FindViewById<LinearLayout>(Resource.Id.report_button_layout)!;
                SetupNavigationEvents(button);

                var backButton = button.FindViewById<Button>(Resource.Id.left_nav_button)!;
                backButton.SetBackgroundResource(Resource.Drawable.back_button_background_inactive);
                // The back button is shown greyed out and disabled.
                backButton.Enabled = false;

                var nextButton = (Button)button.FindViewById<Button>(Resource.Id.right_nav_button)!;
                // The next button gets its own background and the longer "Next Step" label only in
                // landscape or on extra-large screens.
                if (ScreenHelper.IsLandscape || ScreenHelper.IsXLarge)
                    nextButton.SetBackgroundResource(Resource.Drawable.next_button_background);
                nextButton.Text = ScreenHelper.IsLandscape || ScreenHelper.IsXLarge ? "Next Step" : "Next";
            }
        }

        /// <summary>
        /// Builds the single data task for this step: loading report types for the current property
        /// mode.
        /// </summary>
        protected override List<DataTask> BuildDataTasks()
        {
            var taskList = new List<DataTask>();

            // The request starts here, when the list is built. TaskFactory then hands back this
            // same task instead of starting a new one.
            var reportTypesTask = DataSdk.Reports.GetReportTypesAsync(
                PropertyMode.ToReportMode(), cts.Token);

            taskList.Add(new DataTask
            {
                TaskFactory = () => reportTypesTask,
                Success = () =>
                {
                    // A null result leaves Types null. That keeps RefreshRequired true and makes
                    // Display return before touching the adapter.
                    data!.State.Types = reportTypesTask.Result?.Select(rt => new ReportTypeView(rt)).ToList();
                }
            });

            return taskList;
        }

        protected override void Display()
        {
            base.Display();

            // A default type is applied only when nothing is selected yet, so it never overrides
            // an existing choice.
            if (data!.State.DefaultType.HasValue && data!.State.SelectedType == null)
            {
                data!.State.SelectedType = FilteredTypes.FirstOrDefault(t => t.ReportType == data!.State.DefaultType.Value);
            }

            // Types are compared by ReportType rather than by reference, because FilteredTypes
            // adds a new comp analysis item on each call.
            var containsSelectedValue = data!.State.SelectedType != null &&
                                         FilteredTypes.Select(t => t.ReportType).Contains(data!.State.SelectedType.ReportType);

            // If the current query doesn't produce results of the selected type, select the first applicable type.
            var firstApplicable = FilteredTypes.FirstOrDefault(t => !t.NotApplicable);
            // If no type is applicable, the previous selection is kept even when the list does not
            // contain it. For example, with a place search, a selected non-geography type stays
            // selected only if no geography type exists.
            if (!containsSelectedValue && firstApplicable != null)
                data!.State.SelectedType = firstApplicable;


            // This check comes after the selection logic, so the selection can still change while
            // no list is shown.
            if (data!.State.Types == null || !data!.State.Types.Any())
                return;

            // The adapter is built once and later refreshed in place.
            if (adapter == null)
                listView!.Adapter = adapter = new ReportTypeListAdapter(Resource.Layout.report_create_type_list_item, FilteredTypes);
            else
                adapter.UpdateResults(FilteredTypes);

            listView!.Visibility = FilteredTypes.Any() ? ViewStates.Visible : ViewStates.Gone;
            adapter.SelectedIndex = FilteredTypes.IndexOf(t =>  data!.State.SelectedType != null && t.ReportType == data!.State.SelectedType.ReportType);

            // On tablets the arrow is positioned after a 200 ms delay tied to the fragment's
            // cancellation token, since it reads the geometry of laid-out rows.
            if (ScreenHelper.IsTablet)
            {
                UpdateReportTypeDescription();
                Activity.RunOnUiAfterDelay(() =>
                {
                    UpdateArrow();
                }, 200, cts.Token);
            }
            else
            {
                // On phones a default type advances only once, because it is cleared before Next
                // runs; returning to this step does not auto-advance again.
                if (data!.State.DefaultType.HasValue)
                {
                    data!.State.DefaultType = null;
                    Next();
                }
            }
        }

        /// <summary>
        /// Fills the tablet intro panel from the selected type; with no selection the panel keeps
        /// its previous content.
        /// </summary>
        private void UpdateReportTypeDescription()
        {
            ReportTypeView? selectedType = null;

            var selectedItem = data!.State.SelectedType;
            if (selectedItem != null)
            {
                selectedType = selectedItem;
            }

            if (selectedType != null)
            {
                layoutView!.FindViewById<TextView>(Resource.Id.intro_title)!.Text = selectedType.Name;
                // The subtitle is derived from the type's sample page count, not stored text.
                layoutView!.FindViewById<TextView>(Resource.Id.intro_subtitle)!.Text = ReportTypeUtilities.GetSizeDescription(selectedType.SamplePageCount);
                layoutView!.FindViewById<CachedImageView>(Resource.Id.intro_image)!.SetImageResource(ReportHelper.GetReportTypePromoImage(selectedType.ReportType));
                layoutView!.FindViewById<TextView>(Resource.Id.intro_body)!.Text = selectedType.Description;
            }
        }

        /// <summary>
        /// Moves the tablet arrow beside the selected row. ListView.GetChildAt counts only the rows
        /// currently attached, so SelectedIndex is used as a child index. If it is out of range,
        /// the call returns null and the arrow is left as it was.
        /// </summary>
        private void UpdateArrow()
        {
            var listViewChild = listView!.GetChildAt(adapter!.SelectedIndex);
            if (listViewChild != null)
            {
                var arrow = (View)layoutView!.FindViewById<CachedImageView>(Resource.Id.arrow)!;
                var arrowHeight = listViewChild.Height;
                var arrowTop = listViewChild.Top;
                var arrowParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                // The top margin equals the row's top offset, which lines the arrow up with that
                // row.
                arrowParams.SetMargins(0, arrowTop, 0, 0);
                arrowParams.Height = arrowHeight;
                // The width is 70% of the row height; a 100-pixel row gives a 70-pixel-wide arrow.
                arrowParams.Width = Convert.ToInt32(arrowHeight * 0.7);
                arrow.LayoutParameters = arrowParams;
                arrow.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// A new query from the search box does not keep the previous search criteria id.
        /// </summary>
        private void Search(string searchQuery)
        {
            Search(searchQuery, false);
        }

        /// <summary>
        /// Resolves a free-text query into a property, place, search area or match list, off the UI
        /// thread, with a progress message. `persistSearchCriteria` is passed on to the place and
        /// area filters.
        /// </summary>
        private void Search(string searchQuery, bool persistSearchCriteria)
        {
            // Invisible, not Gone, so the list keeps its space while the search runs.
            listView!.Visibility = ViewStates.Invisible;
            ApplicationContext.Activity.WaitForTask(TaskActionsDroid.LogExceptions(Task.Run(async () =>
            {
                // Falls back to the sign-in centroid when no current GPS location is available.
                var userLocation = GpsHelper.GetCurrentLocation() ?? AuthContext.SigninData!.UserCentroid;

                // Interpret the query
                var analyzedSearch = await DataSdk.Reports.StandardizeUserQueryForReportsAsync(
                    searchQuery, userLocation.Latitude, userLocation.Longitude, cts.Token);

                // Also stops if the fragment lost its activity or state while the request ran.
                if (analyzedSearch == null || Activity == null || data == null)
                {
                    TaskActionsDroid.ToastError("Error retrieving search results");
                    return;
                }

                // Actions not listed here leave the list invisible.
                switch (analyzedSearch.Action)
                {
                    case LocationStandardizationAction.ViewProperty:
                        FilterReportTypesByProperty(analyzedSearch);
                        break;
                    case LocationStandardizationAction.ViewSearchResults:
                        // Comparing a nullable id with `> 0` is false when it is null, so a
                        // missing place id falls through to the area check.
                        if (analyzedSearch.SingleMatch.PlaceId > 0)
                            FilterReportTypesByPlace(analyzedSearch.SingleMatch.PlaceId.Value, persistSearchCriteria);
                        else if (analyzedSearch.SingleMatch.SearchAreaId > 0)
                            FilterReportTypesBySearchArea(analyzedSearch.SingleMatch.SearchAreaId.Value, persistSearchCriteria);
                        else
                            Activity.NotificationDialogBuilder().Warning("A report can only be run on a property, place, or search area. Please try another search.", ToastLength.Short);
                        break;
                    case LocationStandardizationAction.ViewSeveralMatches:
                        // The match the user picks is routed through SearchByMatch.
                        SearchMatchesHelper.Show(layoutView!, searchQuery, analyzedSearch, null, (match) => SearchByMatch(match));
                        break;
                    case LocationStandardizationAction.NoResults:
                        Activity.NotificationDialogBuilder().Warning("We were not able to find any matches. Please try another search.", ToastLength.Short);
                        break;
                }
            }, cts.Token)), "Searching...", "Error retrieving search results", null, cts);
        }

        /// <summary>
        /// Loads the full property for the standardized result, then makes it the report target.
        /// </summary>
        private void FilterReportTypesByProperty(PropertyAddressStandardizationResultModel result)
        {
            ApplicationContext.Activity.WaitForTask(TaskActionsDroid.LogExceptions(Task.Run(async () =>
            {
                var key = new PropertyKeyInputModel
                {
                    ZipPlaceId = result.ZipPlaceId,
                    PropertyId = result.PropertyId!.Value,
                    OrgId = result.OrgId,
                    ListingId = result.ListingId
                };

                var property = await DataSdk.PropertySearches.GetSearchResultByKeyAsync(key, AuthContext.PropertyMode, cts.Token);

                // State changes run on the UI thread because this code continues on a background
                // task.
                RunOnUi(() =>
                {
                    // Ignore search criteria or place if we have a property
                    data!.State.SearchCriteriaId = null;
                    data!.State.SearchPlaceId = null;
                    data!.State.SearchAreaId = null;

                    // With a property set and no place or area id, FilteredTypes marks every type
                    // applicable.
                    data!.State.Property = property.ToPropertySearchResultView();

                    Display();
                });
            }, cts.Token)), "Retrieving property...", "Error retrieving property details.", null, cts);
        }

        /// <summary>
        /// Makes a place the report target. It is reached from background searches as well, which
        /// is why Display is posted to the UI thread.
        /// </summary>
        private void FilterReportTypesByPlace(int placeId, bool persistSearchCriteria)
        {
            // Ignore result if we already have a property
            data!.State.Property = null;
            // Only the resubmit path in Initialize passes true, keeping the saved criteria id.
            if (!persistSearchCriteria)
                // Ignore previous search criteria if we have a place
                data!.State.SearchCriteriaId = null;
            data!.State.SearchAreaId = null;

            data!.State.SearchPlaceId = placeId;
            RunOnUi(Display);
        }

        /// <summary>
        /// Same as the place filter, but for a search area; FilteredTypes then allows only the
        /// Search report type.
        /// </summary>
        private void FilterReportTypesBySearchArea(long searchAreaId, bool persistSearchCriteria)
        {
            // Ignore result if we already have a property
            data!.State.Property = null;
            if (!persistSearchCriteria)
                data!.State.SearchCriteriaId = null;
            data!.State.SearchPlaceId = null;

            data!.State.SearchAreaId = (int)searchAreaId;
            RunOnUi(Display);
        }

        /// <summary>
        /// A suggestion is checked in this order: property, then place, then search area.
        /// </summary>
        private void SearchBySuggestion(CombinedSearchResultView search)
        {
            var result = search.Location;
            if (result.LocationType == LocationType.Property)
                FilterReportTypesByProperty(new PropertyAddressStandardizationResultModel { PropertyId = result.PropertyId });
            else if (result.PlaceId.HasValue)
                FilterReportTypesByPlace(result.PlaceId.Value, false);
            else if (result.SearchAreaId.HasValue)
                FilterReportTypesBySearchArea(result.SearchAreaId.Value, false);
            else
                Activity.NotificationDialogBuilder().Warning("A report can only be run on a property, place, or search area. Please try another search.", ToastLength.Short);
        }

        /// <summary>
        /// A match is checked in the same order, but each id must be positive to be used.
        /// </summary>
        private void SearchByMatch(LocationModel match)
        {
            if (match.PropertyId > 0)
                FilterReportTypesByProperty(new PropertyAddressStandardizationResultModel { PropertyId = match.PropertyId });
            else if (match.PlaceId > 0)
                FilterReportTypesByPlace(match.PlaceId!.Value, false);
            else if (match.SearchAreaId > 0)
                FilterReportTypesBySearchArea(match.SearchAreaId!.Value, false);
            else
                Activity.NotificationDialogBuilder().Warning("A report can only be run on a property, place, or search area. Please try another search.", ToastLength.Short);
        }

        public override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // The voice search result is handled before the base class sees the activity result.
            searchBuilder!.HandleVoiceCommandResult(requestCode, resultCode, data);
            base.OnActivityResult(requestCode, resultCode, data);
        }

        /// <summary>
        /// Routing checks run in order: a school report with no school chosen goes to the school
        /// list first, then comp analysis, then buyer tour, otherwise the config step. Every branch
        /// with a selected type also logs the step-2 analytics event.
        /// </summary>
        protected override void Next()
        {
            if (data!.State.SelectedType != null)
            {
                if (data!.State.SelectedType!.ReportType == ReportType.ResidentialSchoolReport && data!.State.SelectedSchool == null)
                    Next<ReportCreateSchoolListFragment>();
                else if (data!.State.IsCompAnalysis)
                    RedirectToCompAnalysis();
                else if (data.State.IsBuyerTour)
                    RedirectToBuyerTour();
                else
                    Next<ReportCreateConfigFragment>();

                Analytics.Event(new AnalyticsEvent { Action = "Report Step 2: Content Viewed", Attributes = new Dictionary<string, string> { { "Mode", PropertyMode.ToString() }, { "Type", data.State.TypeName }
            } }, true);
            }
            else
            {
                Activity.NotificationDialogBuilder().ValidationFailure("Please select a report type", ToastLength.Short);
            }

        }

        private void RedirectToCompAnalysis()
        {
            var navContext = NavigationContext.Default();
            // The whole wizard state travels to the next screen under EXTRA_DATA.
            navContext.Data!.PutObject(EXTRA_DATA, data);
            NavigationHelper.Redirect<ConfirmHomeFactsFragment>(navContext);
        }

        private void RedirectToBuyerTour()
        {
            var bundle = new PropertyResultsFragmentBundle
            {
                ReportConfig = data,
            };

            // Phones open a single map fragment. Tablets build a composite of map, list, details
            // and traffic-count fragments, all sharing the same bundle.
            if (!ScreenHelper.IsTablet)
            {
                var navContext = NavigationContext.Default();
                navContext.Data!.PutObject(EXTRA_DATA, bundle);
                NavigationHelper.Redirect<AddPropertiesMapFragment>(navContext);
            }
            else
            {
                var composition = new CompositionContext(Resource.Layout.tablet_composite_screen);
                composition.AddFragment<TabletPropertyMapFragment>(Resource.Id.map_container);
                composition.AddFragment<TabletPropertyListFragment>(Resource.Id.property_list_container);
                composition.AddFragment<TabletPropertyDetailsFragment>(Resource.Id.property_details_container);
                composition.AddFragment<TabletTrafficCountDetailsFragment>(Resource.Id.traffic_count_details_container);

                var navContext = NavigationContext.Default();
                navContext.Data!.PutObject(EXTRA_DATA, bundle);
                NavigationHelper.Redirect<TabletAddPropertiesCompositeFragment, PropertyResultsFragmentBundle>(composition, navContext);
            }

            Analytics.Event(new AnalyticsEvent("Buyer Tour Viewed"), true);
        }

        protected override void UpdateActionBarView(ActionBar actionBar)
        {
            // Phones get the step-1 custom action bar; tablets use the base class's bar.
            if (!ScreenHelper.IsTablet)
            {
                actionBar.SetCustomView(Resource.Layout.action_bar_step_1);
                SetTitle();
            }
            else
            {
                base.UpdateActionBarView(actionBar);
            }
        }

        /// <summary>
        /// Builds a new list on every call, but it holds the same ReportTypeView objects as
        /// `data.State.Types`. The rename and the NotApplicable flags set here therefore stick to
        /// the stored items. The rename happens once, since a renamed item no longer matches "Buyer
        /// Tour".
        /// </summary>
        private List<ReportTypeView> FilteredTypes
        {
            get
            {
                var types = new List<ReportTypeView>();
                if (data!.State.Types != null) 
                    types.AddRange(data!.State.Types);

                var buyerTour = types.FirstOrDefault(t => t.Name == "Buyer Tour");
                if (buyerTour != null)
                    buyerTour.Name = "Create Buyer Tour";

                // A new comp analysis entry is appended on each call, only in Full property mode.
                if (AuthContext.PropertyMode == PropertyMode.Full)
                    types.Add(ReportTypeView.CompAnalysis());

                // If we searched by placeId, disable non-area reports 
                if (data!.State.SearchPlaceId.HasValue)
                    types.ForEach(rt => rt.NotApplicable = !rt.IsGeographyReportType());
                // If we searched by a search area, only area reports apply
                else if (data!.State.SearchAreaId.HasValue)
                    types.ForEach(rt => rt.NotApplicable = rt.ReportType != ReportType.Search);
                // Otherwise, reports only apply when a property is selected
                else
                    types.ForEach(rt => rt.NotApplicable = data!.State.Property == null);

                return types;
            }
        }

        /// <summary>
        /// A reload is needed whenever the state or the loaded types are missing.
        /// </summary>
        protected override bool RefreshRequired => data == null || data.State == null || data.State.Types == null;
    }
}
