/*
 * Search list adapter that fetches location suggestions as the user types. Trimmed text changes
 * pass through a 500 ms debouncer to GetAutoSuggestions. For three or more characters it cancels
 * any running request and fetches suggestions on a background task. It then replaces the results
 * and resizes the list on the UI thread. Shorter input, and Cancel, clear the list.
 * DisplaySearchText bolds the query inside each description.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid;
using System.Threading;
using System.Threading.Tasks;
using ZENDENIX.Mobile.Shared;
using AndroidX.AppCompat.App;
using Android.App;
using ZENDENIX.Mobile.Shared.Sdk;
using Android.Text.Style;
using Android.Text;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class SuggestionsSearchListAdapter : SearchListAdapter
    {
        Debouncer<string> debouncer;
        LocationSearchType searchType;
        EditText searchText;
        ListView listView;
        CancellationTokenSource cts;
        List<LocationModel> suggestions;
        /// <summary>
        /// Latest trimmed input, set even when it is too short to search. DisplaySearchText bolds
        /// it in each description.
        /// </summary>
        string query = string.Empty;

        public SuggestionsSearchListAdapter(LocationSearchType searchType, EditText searchText, ListView listView, int rowResourceId, int rowBackgroundId) : base (rowResourceId, rowResourceId, new List<CombinedSearchResultView>(), rowBackgroundId)
        {
            this.searchType = searchType;
            this.searchText = searchText;
            this.listView = listView;

            SetupEvents();
        }

        void SetupEvents()
        {
            // The handler reads the debouncer field only when it fires, so it uses whichever
            // instance Cancel last created.
            searchText.TextChanged += (sender, e) => 
            {
                debouncer.Invoke(searchText.Text.Trim());
            };

            debouncer = new Debouncer<string>(500.Milliseconds(),(query) =>
            {
                GetAutoSuggestions(query);
            });
        }

        protected override void DisplaySearchText(CombinedSearchResultView search, SearchViewHolder viewHolder)
        {
            base.DisplaySearchText(search, viewHolder);
            Typeface typeface = DefaultTypeTextFactory.GetDefaultTypeface(ApplicationContext.Activity);
            viewHolder.Text.SetTypeface(typeface, TypefaceStyle.Normal);
            viewHolder.Text.SetTextColor(Resource.Color.text_headline);
            // The match ignores case. Query 'main' in '123 Main St' gives index 4, and the bold
            // span covers characters 4 to 8. No match or an empty query shows plain text.
            int index = !string.IsNullOrEmpty(query) && !string.IsNullOrEmpty(search.Description) ? search.Description.ToLower().IndexOf(this.query.ToLower()) : -1;

            if(index > -1)
            {
                SpannableString text = new SpannableString(search.Description);
                StyleSpan boldSpan = new StyleSpan(TypefaceStyle.Bold);
                text.SetSpan(boldSpan, index, index + query.Length, SpanTypes.InclusiveInclusive);
                viewHolder.Text.TextFormatted = text;
            } else
            {
                viewHolder.Text.Text = search.Description;
            }
        }

        void GetAutoSuggestions(string userQuery)
        {
            query = userQuery;

            if (userQuery.Length >= 3)
            {
                // Signals the previous request to stop before a new token source replaces it. The
                // resulting TaskCanceledException is swallowed below.
                if (cts != null && !cts.IsCancellationRequested)
                {
                    cts.Cancel();
                }

                cts = new CancellationTokenSource();

                Task.Run(async () => 
                {
                    try
                    {
                        // Searches around the current GPS location, falling back to the signed-in
                        // user's centroid.
                        GeoPointModel userCenter = GpsHelper.GetCurrentLocation(false) ?? AuthContext.SigninData.UserCentroid;
                        List<LocationModel> locations = await SearchUtilities.GetLocationSuggestionsAsync(AuthContext.PropertyMode, userQuery, userCenter, searchType, cts.Token);
                        suggestions = locations;

                        if(suggestions != null)
                        {
                            // Results are swapped on the UI thread, where the adapter data and
                            // list height change. A null response leaves the current results in
                            // place.
                            ApplicationContext.Activity.RunOnUi(() =>
                            {
                                results = suggestions.Select(s => new CombinedSearchResultView() { Type = SearchEnums.CombinedSearchResultType.Suggestion, Location = s }).ToList();
                                Refresh();
                            });
                        } 
                    }
                    catch (TaskCanceledException) { }

                }, cts.Token).LogExceptions();
            }
            else
            {
                // Queries under three characters clear the list instead of searching.
                ApplicationContext.Activity.RunOnUi(() =>
                {
                    results.Clear();
                    Refresh();
                });
            }
        }

        /// <summary>
        /// Notifies the list of new data and resizes it from its rows, passing 200 dp converted to
        /// pixels.
        /// </summary>
        void Refresh()
        {
            NotifyDataSetChanged();
            this.listView.SetHeightBasedOnChildren(ScreenHelper.DpToPixels(200));
        }

        /// <summary>
        /// Stops any running request and replaces the debouncer with a fresh one using the same
        /// interval and callback, so later typing still searches. It then clears the shown results;
        /// the suggestions field itself is kept.
        /// </summary>
        public void Cancel()
        {
            if (cts != null && !cts.IsCancellationRequested)
            {
                cts.Cancel();
            }

            if(debouncer != null)
            {
                debouncer.Dispose();
                debouncer = new Debouncer<string>(500.Milliseconds(), (query) => 
                {
                    GetAutoSuggestions(query);
                });
            }

            ApplicationContext.Activity.RunOnUi(() =>
            {
                results.Clear();
                Refresh();
            });
        }

        /// <summary>
        /// Cancels like Cancel, but disposes the debouncer without replacing it before the base
        /// adapter is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (cts != null && !cts.IsCancellationRequested)
            {
                cts.Cancel();
            }

            if(debouncer != null)
            {
                debouncer.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// First entry of the last non-null fetch, or null if nothing was fetched or the list was
        /// empty.
        /// </summary>
        public LocationModel NearbySuggestion
        {
            get
            {
                return suggestions?.FirstOrDefault();
            }
        }
    }
}
