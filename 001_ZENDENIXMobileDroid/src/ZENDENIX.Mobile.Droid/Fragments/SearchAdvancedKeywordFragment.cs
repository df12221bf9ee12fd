/*
 * Runs an advanced property search by area and keywords. The keywords live in the fragment's
 * bundle, are edited through a SearchMultiValueBuilder, and are validated together with the area
 * text before any search runs. The SearchBuilder drives the area field and calls KeywordSearch
 * with its query. The search then runs off the UI thread behind a waiting dialog that receives the
 * fragment's cancellation token source. Voice input results arriving in OnActivityResult are
 * passed on to the SearchBuilder.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Adapters;
using ZENDENIX.Mobile.Shared.Sdk;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    public class SearchAdvancedKeywordFragment : DataFragmentBase<SearchAdvancedKeywordFragmentBundle>
    {
        private EditText area;
        private EditText keyword;
        private DrawableButton aboutKeywordsButton;
        private Button cancelButton;
        private SearchBuilder searchBuilder;

        public override void OnCreate(Bundle savedInstanceState)
        {
            // The bundle is created before base.OnCreate, so a fresh fragment starts with an empty
            // keyword list, while bundle data that is already set is kept.
            if (data == null)
            {
                data = new SearchAdvancedKeywordFragmentBundle() { Keywords = new List<string>() };
            }

            base.OnCreate(savedInstanceState);

            layoutResourceId = Resource.Layout.SearchAdvancedKeywordLayout;
            analyticsView = "Advanced Search Keyword";
        }

        protected override void Initialize(Bundle savedInstanceState)
        {
            area = layoutView.FindViewById<EditText>(Resource.Id.SearchAdvancedKeywordArea);
            keyword = layoutView.FindViewById<EditText>(Resource.Id.SearchAdvancedKeywordKeyword);
            aboutKeywordsButton = layoutView.FindViewById<DrawableButton>(Resource.Id.SearchAdvancedKeywordAboutKeywordsButton);
            cancelButton = layoutView.FindViewById<Button>(Resource.Id.SearchAdvancedKeywordCancelButton);

            searchBuilder = new SearchBuilder(
                layoutView, 
                Resource.Id.SearchAdvancedKeywordArea, 
                Resource.Id.SearchAdvancedKeywordMoreInformationImageButton, 
                Resource.Id.SearchAdvancedKeywordBuilder, 
                Resource.Id.SearchAdvancedKeywordZeroResultsContainer, 
                Resource.Id.SearchAdvancedKeywordZeroResultsNearbySuggestion, 
                1111, 
                "Speak address to search", 
                LocationSearchType.Any, 
                query => KeywordSearch(query), 
                null, 
                true, 
                true,
                true);

            // The multi-value builder is seeded with data.Keywords, the same list that validation
            // and the search arguments read.
            var searchMultiValueBuilder = new SearchMultiValueBuilder(layoutView, "keyword");

            searchBuilder.Initialize();
            searchMultiValueBuilder.Initialize(data.Keywords);

            SetupEvents();

            // Focus goes to the area field, with the keyboard shown, as soon as the view is ready.
            area.ShowKeyboard(Activity);
        }

        void SetupEvents()
        {
            keyword.Touch += (sender, e) =>
            {
                // Touching the keyword field hides the SearchAdvancedKeywordBuilder panel; Handled
                // stays false, so the field still processes the touch normally.
                layoutView.FindViewById<RelativeLayout>(Resource.Id.SearchAdvancedKeywordBuilder).Visibility = ViewStates.Gone;
                e.Handled = false;
            };

            cancelButton.Click += (sender, e) => NavigationHelper.Back(false, false);

            aboutKeywordsButton.Click += (sender, e) =>
            {
                var aboutKeywords = layoutView.FindViewById<View>(Resource.Id.SearchAdvancedKeywordAboutKeyword);

                // Toggles the about-keywords panel and flips the chevron to match: a visible panel
                // becomes Gone with a down arrow, and a hidden one becomes visible with an up
                // arrow.
                var visibility = aboutKeywords.Visibility == ViewStates.Visible;
                visibility = !visibility;

                aboutKeywordsButton.DrawableRight = visibility ?
                    Resource.Drawable.chevron_up_arrow_blue :
                    Resource.Drawable.chevron_down_arrow_blue;

                aboutKeywords.Visibility = visibility ?
                    ViewStates.Visible :
                    ViewStates.Gone;
            };
        }

        bool IsValid()
        {
            // The && short-circuits, so the keyword list is only checked once the area passes.
            return area.ValidateRequired("Enter an area to search") &&
                keyword.ValidateListRequired(data.Keywords, 1, 6, "Add at least one keyword");
        }

        void KeywordSearch(string searchQuery)
        {
            if (IsValid())
            {
                // Both fields lose focus before the search starts.
                area.ClearFocus();
                keyword.ClearFocus();

                // The arguments carry the builder's current nearby suggestion and the bundle's
                // keyword list alongside the query.
                var args = new PropertySearchQueryArgs
                {
                    LayoutView = layoutView,
                    SearchQuery = searchQuery,
                    Suggestion = searchBuilder.NearbySuggestion,
                    Keywords = data.Keywords
                };

                // The search runs on the thread pool with the fragment's token, WaitForTask
                // receives the same token source, and LogExceptions is attached to the task.
                ApplicationContext.Activity
                    .WaitForTask(
                    Task.Run(async () => await PropertySearchHelper.SearchAsync(args), cts.Token).LogExceptions(),
                    "Searching...",
                    "Error retrieving search results",
                    cancellationTokenSource: cts);
            }
        }

        public override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // The voice command result goes to the SearchBuilder first, then the base handler
            // runs.
            searchBuilder.HandleVoiceCommandResult(requestCode, resultCode, data);
            base.OnActivityResult(requestCode, resultCode, data);
        }

        protected override void UpdateActionBarView(ActionBar actionBar)
        {
            // Swaps the action bar to the title-only layout.
            actionBar.SetCustomView(Resource.Layout.JustTitleNavigationBarLayout);
            SetTitle("Keyword Search");
        }
    }

    public class SearchAdvancedKeywordFragmentBundle : FragmentBundle
    {
        public List<string> Keywords { get; set; }
    }
}
