/*
 * Shows indicator view models one per row, writing each indicator's description into the label and
 * its already formatted value into the value field.
 */
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    /// <summary>
    /// Rows of the home screen's indicators: what is counted and its value.
    /// </summary>
    public class AmbientIndicatorListAdapter : BaseListAdapter<IndicatorViewModel>
    {
        public AmbientIndicatorListAdapter(int rowResourceId, List<IndicatorViewModel> results) : base(rowResourceId, results)
        {
            // Set so the base adapter shows no empty-list message for this list.
            disableNoResultsMessage = true;
        }

        protected override void UpdateView(View view, IndicatorViewModel indicator, int position, ViewGroup parent)
        {
            view.FindViewById<TextView>(Resource.Id.row_label).Text = indicator.Description;
            view.FindViewById<TextView>(Resource.Id.value).Text = indicator.FormattedValue;
        }
    }
}
