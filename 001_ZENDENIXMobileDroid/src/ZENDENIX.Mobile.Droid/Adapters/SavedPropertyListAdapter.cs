/*
 * Adapter for the user's saved properties. It fills each row through PropertyRowHelper with
 * "Saved" as the source and shows a tip with an inline save icon when the list is empty.
 */
using System;
using System.Collections.Generic;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class SavedPropertyListAdapter : BaseListAdapter<PropertySearchResultView>
    {
        public Action<PropertySearchResultView> PropertySelected;

        public SavedPropertyListAdapter(int rowResourceId, List<PropertySearchResultView> results) : base(rowResourceId, results)
        {
            noResultsMessage = "You haven't saved\nany properties";
            noResultsTip = new SpannableStringBuilder();
            noResultsTip.Append("(Try the  ");
            noResultsTip.SetSpan(new ImageSpan(ApplicationContext.Activity, Resource.Drawable.ic_save, SpanAlign.Baseline), noResultsTip.Length() - 1, noResultsTip.Length(), SpanTypes.ExclusiveExclusive);
            noResultsTip.Append("  button\nat the bottom of any\nproperty details screen)");
        }

        protected override void UpdateView(View view, PropertySearchResultView property, int position, ViewGroup parent)
        {
            // The PropertySaved callback redraws the whole list on the UI thread; the border
            // divider is removed on the first row.
            View divider = PropertyRowHelper.PopulateRow(new PropertyRowArgs
            {
                View = view,
                Property = property,
                PropertySelected = PropertySelected,
                PropertySaved = p => ApplicationContext.Activity.RunOnUi(NotifyDataSetChanged),
                Source = "Saved"
            }).Border;
            divider.Visibility = position == 0 ? ViewStates.Gone : ViewStates.Visible;
        }
    }
}
