/*
 * Binds each address-search match to a row and bolds the first case-insensitive occurrence of the
 * typed query in the match's description; a null response gives an empty list.
 */
using System.Collections.Generic;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    /// <summary>
    /// Rows of the places that matched an address search, the part that matches what the user typed in bold.
    /// </summary>
    public class SearchMatchListAdapter : BaseListAdapter<LocationModel>
    {
        private readonly string originalQuery;

        public SearchMatchListAdapter(int rowResourceId, PropertyAddressStandardizationResultModel response, string originalQuery)
            : base(rowResourceId, response?.Matches ?? new List<LocationModel>())
        {
            // A null query is stored as empty, so UpdateView never checks for null.
            this.originalQuery = originalQuery ?? string.Empty;
        }

        protected override void UpdateView(View view, LocationModel match, int position, ViewGroup parent)
        {
            var textView = view.FindViewById<TextView>(Resource.Id.item_text);
            var description = match.Description ?? string.Empty;
            // Matching uses lowercased copies and the trimmed query, e.g. description "12 Main St"
            // and query " main" give index 3 and a bold span from 3 to 7 (end exclusive).
            var index = originalQuery.Length > 0 ? description.ToLower().IndexOf(originalQuery.Trim().ToLower()) : -1;

            // A query of only spaces would match at index 0, so the trimmed length is checked as
            // well and such text is shown plain.
            if (index > -1 && originalQuery.Trim().Length > 0)
            {
                var text = new SpannableString(description);
                text.SetSpan(new StyleSpan(TypefaceStyle.Bold), index, index + originalQuery.Trim().Length, SpanTypes.InclusiveInclusive);
                textView.TextFormatted = text;
            }
            else
            {
                textView.Text = description;
            }
        }
    }
}
