/*
 * Adapter for saved searches that reuses the recent-search row. Each saved search is mapped to a
 * RecentSearchViewModel marked as saved, with type "Saved", its name as the description and its
 * last modification as the search time.
 */
using System.Collections.Generic;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class SavedSearchListAdapter : BaseListAdapter<SavedPropertySearchDetailViewModel>
    {
        public SavedSearchListAdapter(int rowResourceId, List<SavedPropertySearchDetailViewModel> results) : base(rowResourceId, results)
        {
            noResultsMessage = "You haven't saved\nany searches";
            noResultsTip = new SpannableStringBuilder();
            noResultsTip.Append("(Try the  ");
            noResultsTip.SetSpan(new ImageSpan(ApplicationContext.Activity, Resource.Drawable.ic_save, SpanAlign.Baseline), noResultsTip.Length() - 1, noResultsTip.Length(), SpanTypes.ExclusiveExclusive);
            noResultsTip.Append("  button\nat the bottom of any\nsearch results screen)");
        }

        protected override void UpdateView(View view, SavedPropertySearchDetailViewModel search, int position, ViewGroup parent)
        {
            // Only these fields are copied, and this adapter sets neither the source icon nor the
            // row tag that RecentSearchListAdapter sets.
            var recentSearch = new RecentSearchViewModel
            {
                SearchCriteriaId = search.SearchCriteriaId,
                IsSaved = true,
                Type = "Saved",
                Description = search.Name,
                SearchDateTime = search.LastModifiedDateTime
            };

            var holder = RecentHelper.PopulateRow(view, recentSearch);

            // Invisible on the first row, so the divider's space is kept but nothing is drawn.
            holder.Border.Visibility = position == 0 ? ViewStates.Invisible : ViewStates.Visible;
        }
    }
}
