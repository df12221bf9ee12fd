/*
 * List adapter for the user's own listings that delegates each row's content to PropertyRowHelper,
 * using "My Listings" as the source.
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
    public class MyListingsListAdapter : BaseListAdapter<PropertySearchResultView>
    {
        public Action<PropertySearchResultView> PropertySelected;

        public MyListingsListAdapter(int rowResourceId, List<PropertySearchResultView> results) : base(rowResourceId, results)
        {
            noResultsMessage = "You don't have any listings.";
        }

        protected override void UpdateView(View view, PropertySearchResultView property, int position, ViewGroup parent)
        {
            // When a row's property is saved, the whole list is redrawn on the UI thread. The
            // returned border serves as the divider and is removed on the first row, so the list
            // starts without a line.
            View divider = PropertyRowHelper.PopulateRow(new PropertyRowArgs
            {
                View = view,
                Property = property,
                PropertySelected = PropertySelected,
                PropertySaved = p => ApplicationContext.Activity.RunOnUi(NotifyDataSetChanged),
                Source = "My Listings"
            }).Border;
            divider.Visibility = position == 0 ? ViewStates.Gone : ViewStates.Visible;
        }

    }
}
