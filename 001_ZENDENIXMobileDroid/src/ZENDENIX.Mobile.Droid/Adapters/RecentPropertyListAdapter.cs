/*
 * Adapter for recently viewed properties. Each view model is converted to a search result view so
 * the shared property row helper can fill the row, with "Recent Activity" as the source.
 */
using System;
using System.Collections.Generic;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class RecentPropertyListAdapter : BaseListAdapter<RecentPropertyDetailViewModel>
    {
        public Action<PropertySearchResultView> PropertySelected;

        public RecentPropertyListAdapter(int rowResourceId, List<RecentPropertyDetailViewModel> results) : base(rowResourceId, results)
        {
            noResultsMessage = "You haven't viewed\nany properties\nrecently";
        }

        protected override void UpdateView(View view, RecentPropertyDetailViewModel property, int position, ViewGroup parent)
        {
            // No PropertySaved callback is supplied here. The border serves as the row divider and
            // is removed on the first row.
            View divider = PropertyRowHelper.PopulateRow(new PropertyRowArgs
            {
                View = view,
                Property = property.ToPropertySearchResultView(),
                PropertySelected = PropertySelected,
                Source = "Recent Activity"
            }).Border;
            divider.Visibility = position == 0 ? ViewStates.Gone : ViewStates.Visible;
        }
    }
}
