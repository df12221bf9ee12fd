/*
 * Wires a search box that lives inside a given layout view. The constructor looks up the text box,
 * suggestion list, match panel and button by resource id and creates a voice-recording helper.
 * Initialize attaches the suggestion adapter and the event handlers. Typed queries reach
 * Search(string) from the Enter key or the button, while tapped suggestions go through the list's
 * item-click handler. Each path either calls a callback supplied by the caller or, when none was
 * given, runs PropertySearchHelper.SearchAsync on a background task behind a "Searching..." wait
 * dialog. In-flight suggestion work is then cancelled.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Droid.Controls;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class SearchBuilder
    {
        private View layoutView;
        private EditText searchText;
        private ListView suggestionsList;
        private RelativeLayout searchMatches;
        private Button searchButton;

        /// <summary>
        /// Built with the same search text id, so voice results are tied to this layout's text box.
        /// </summary>
        private VoiceRecordingBuilder voiceRecordingBuilder;
        private SuggestionsSearchListAdapter suggestionsAdapter;
        private LocationSearchType suggestionType;
        private Action<string> search;
        private Action<CombinedSearchResultView> suggestionsSearch;
        /// <summary>
        /// Controls only the button; the Enter key is governed separately by handleSearchReturn.
        /// </summary>
        private bool handleSearchButtonClick;
        private bool handleSearchReturn;
        /// <summary>
        /// Applies after an Enter-key search and after a suggestion handled by the
        /// suggestionsSearch callback, but not after a button click or a default suggestion search.
        /// </summary>
        private bool clearSearchBox;

        /// <summary>
        /// Guards Initialize so the anonymous handlers, which cannot be unsubscribed, are attached
        /// only once; attaching them twice would start each search twice.
        /// </summary>
        private bool initialized;

        /// <summary>
        /// Only resolves views and stores options; no handlers exist until Initialize runs.
        /// FindViewById returns null for ids missing from the layout. The suggestion list and match
        /// panel are null-checked later, but the search text box is used unchecked, so it must
        /// exist.
        /// </summary>
        public SearchBuilder(
            View layoutView,
            int searchTextResourceId = Resource.Id.searchText,
            int suggestionsListResourceId = Resource.Id.suggestionsList,
            int searchMatchesResourceId = Resource.Id.searchMatches,
            int searchButtonResourceId = Resource.Id.searchButton,
            int voiceToggleResourceId = Resource.Id.voiceToggle,
            int voiceCommandRequestCode = ApplicationConstants.VoiceResultRequestCode,
            string voiceCommandMessage = "Speak address to search",
            LocationSearchType suggestionType = LocationSearchType.Property,
            Action<string> search = null,
            Action<CombinedSearchResultView> suggestionsSearch = null,
            bool handleSearchButtonClick = true,
            bool handleSearchReturn = true,
            bool clearSearchBox = true)
        {
            this.layoutView = layoutView;
            this.searchText = this.layoutView.FindViewById<EditText>(searchTextResourceId);
            this.suggestionsList = this.layoutView.FindViewById<ListView>(suggestionsListResourceId);
            this.searchMatches = this.layoutView.FindViewById<RelativeLayout>(searchMatchesResourceId);
            this.searchButton = this.layoutView.FindViewById<Button>(searchButtonResourceId);

            this.suggestionType = suggestionType;
            this.search = search;
            this.suggestionsSearch = suggestionsSearch;
            this.handleSearchButtonClick = handleSearchButtonClick;
            this.handleSearchReturn = handleSearchReturn;
            this.clearSearchBox = clearSearchBox;

            this.voiceRecordingBuilder = new VoiceRecordingBuilder(
                this.layoutView,
                searchTextResourceId,
                voiceToggleResourceId,
                voiceCommandRequestCode,
                voiceCommandMessage);
        }

        public void Initialize()
        {
            if (this.initialized)
            {
                return;
            }

            this.initialized = true;

            if (this.suggestionsList != null)
            {
                // The adapter takes the text box and list so it can produce the rows; Results and
                // NearbySuggestion are read from it later.
                this.suggestionsAdapter = new SuggestionsSearchListAdapter(this.suggestionType, this.searchText, this.suggestionsList, Resource.Layout.list_advanced_view, 0);
                this.suggestionsList.Adapter = this.suggestionsAdapter;
            }

            if (AuthContext.PropertyMode == PropertyMode.Commercial)
            {
                // The hint changes only if it contains the exact substring " MLS"; otherwise it is
                // left as it was.
                this.searchText.Hint = this.searchText.Hint.Replace(" MLS", " CIE/MLS");
            }

            this.SetupEvents();
        }

        public void Focus(string defaultValue)
        {
            this.searchText.Text = defaultValue;
            this.searchText.ShowKeyboard();
        }

        private void SetupEvents()
        {
            if (this.handleSearchReturn)
            {
                // Removing before adding keeps the method-group handler from being attached twice
                // to the same EditText.
                this.searchText.KeyPress -= this.Search;
                this.searchText.KeyPress += this.Search;
            }

            this.searchText.Touch += (sender, e) =>
            {
                if (this.searchMatches != null)
                {
                    this.searchMatches.Visibility = ViewStates.Gone;
                }

                // Leaves the touch unhandled so the EditText still places the cursor and opens the
                // keyboard after the match panel is hidden.
                e.Handled = false;
            };

            if (AuthContext.PropertyMode == PropertyMode.Commercial && this.searchButton != null)
            {
                this.searchButton.SetBackgroundColor(Color.White);
                this.searchButton.SetTextColor(Resource.Color.rep_red);
            }

            if (this.handleSearchButtonClick)
            {
                this.searchButton.Click += (sender, e) =>
                {
                    string searchQuery = this.searchText.Text;
                    this.Search(searchQuery);
                };
            }

            if (this.suggestionsList != null)
            {
                this.suggestionsList.ItemClick += (sender, e) =>
                {
                    // The tapped row position indexes the adapter's Results directly, so Results
                    // must stay in the same order as the rows on screen.
                    CombinedSearchResultView suggestion = this.suggestionsAdapter.Results[e.Position];

                    if (this.suggestionsSearch == null)
                    {
                        PropertySearchQueryArgs args = new PropertySearchQueryArgs()
                        {
                            LayoutView = this.layoutView,
                            SearchQuery = suggestion.Location.Description,
                            Suggestion = suggestion.Location
                        };

                        CancellationTokenSource tokenSource = new CancellationTokenSource();

                        // The same token source goes to Task.Run and to WaitForTask, linking the
                        // wait dialog to this search; failures are logged through LogExceptions.
                        ApplicationContext.Activity.WaitForTask(Task.Run(async () => await PropertySearchHelper.SearchAsync(args), tokenSource.Token).LogExceptions(), "Searching...", "Error retrieving search results", cancellationTokenSource: tokenSource);
                    }
                    else
                    {
                        this.suggestionsSearch.Invoke(suggestion);

                        if (this.clearSearchBox)
                        {
                            this.searchText.Text = string.Empty;
                        }
                    }

                    // Runs on both branches, so pending suggestion lookups stop once a suggestion
                    // has been chosen.
                    this.suggestionsAdapter.Cancel();
                };
            }

            // When the layout reports a resize, the match panel is moved back below the text box.
            if (this.layoutView is ResizedRelativeLayout && this.searchMatches != null)
            {
                (this.layoutView as ResizedRelativeLayout).Resized += (o, e) => this.searchMatches.PositionBelowView(this.searchText);
            }
        }

        /// <summary>
        /// Acts only on an Enter key-down. Every other key, and the Enter key-up, stays unhandled
        /// so the EditText processes it normally.
        /// </summary>
        private void Search(object sender, View.KeyEventArgs e)
        {
            e.Handled = false;

            if (e.Event.Action == KeyEventActions.Down && e.KeyCode == Keycode.Enter)
            {
                this.Search(this.searchText.Text);

                if (this.clearSearchBox)
                {
                    this.searchText.Text = string.Empty;
                }

                if (this.suggestionsAdapter != null)
                {
                    this.suggestionsAdapter.Cancel();
                }

                e.Handled = true;
            }
        }

        /// <summary>
        /// Hides the keyboard and cancels suggestion lookups before dispatching. The default search
        /// also passes the adapter's nearby suggestion, which is null when no adapter exists.
        /// </summary>
        private void Search(string searchQuery)
        {
            ApplicationContext.Activity.HideKeyboard();

            if (this.suggestionsAdapter != null)
            {
                this.suggestionsAdapter.Cancel();
            }

            if (this.search == null)
            {
                PropertySearchQueryArgs args = new PropertySearchQueryArgs()
                {
                    LayoutView = this.layoutView,
                    SearchQuery = searchQuery,
                    Suggestion = this.NearbySuggestion
                };

                CancellationTokenSource tokenSource = new CancellationTokenSource();

                ApplicationContext.Activity.WaitForTask(Task.Run(async () => await PropertySearchHelper.SearchAsync(args), tokenSource.Token).LogExceptions(), "Searching...", "Error retrieving search results", cancellationTokenSource: tokenSource);
            }
            else
            {
                this.search.Invoke(searchQuery);
            }
        }

        public void HandleVoiceCommandResult(int requestCode, Android.App.Result resultCode, Intent data)
        {
            this.voiceRecordingBuilder.HandleVoiceCommandResult(requestCode, resultCode, data);
        }

        /// <summary>
        /// Null until Initialize has created an adapter, and always null when the layout has no
        /// suggestion list.
        /// </summary>
        public LocationModel NearbySuggestion => this.suggestionsAdapter?.NearbySuggestion;
    }
}
