/*
 * Lists a property's reports, filling each row through ReportHelper, and shows a prompt to create
 * one when the list is empty.
 */
using System.Collections.Generic;
using Android.Views;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class ReportListAdapter : BaseListAdapter<ReportViewModel>
    {
        public ReportListAdapter(int rowResourceId, List<ReportViewModel> results) : base(rowResourceId, results)
        {
            noResultsMessage = "Tap the button above\nto create a report for\nthis property";
        }

        protected override void UpdateView(View view, ReportViewModel report, int position, ViewGroup parent)
        {
            var vh = ReportHelper.PopulateRow(view, report, false);
            vh.Address.Visibility = ViewStates.Gone;
            // Shows the request time converted to local time in the short date and time pattern,
            // or nothing when it is missing.
            vh.DateTime.Text = report.RequestDateTime.HasValue ? report.RequestDateTime.Value.ToLocalTime().ToString("g") : "";
            // The first row has no divider, so dividers only separate rows.
            vh.Divider.Visibility = position > 0 ? ViewStates.Visible : ViewStates.Gone;
        }
    }
}
