/*
 * Renders each sort option as one line of list text, filling the row's text view with the option's
 * description and a selector text color.
 */
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid;
using ZENDENIX.Mobile.Shared.Sdk;
using System.Collections.Generic;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class SortListAdapter : BaseListAdapter<SortColumnViewModel>
    {
        public SortListAdapter(int rowResourceId, List<SortColumnViewModel> results) : base(rowResourceId, results)
        {
            noResultsMessage = "No sort options found";
        }

        protected override void UpdateView(View view, SortColumnViewModel sortOption, int position, ViewGroup parent)
        {
           // The row layout given as rowResourceId must contain a TextView with the platform Text1
           // id, otherwise this lookup returns null and the next line throws.
           TextView textView = view.FindViewById<TextView>(Android.Resource.Id.Text1);

            textView.Text = sortOption.Description;
            textView.SetTextColorSelector(Resource.Color.zendenix_lbt_primary_text_selector);
        }
    }
}
