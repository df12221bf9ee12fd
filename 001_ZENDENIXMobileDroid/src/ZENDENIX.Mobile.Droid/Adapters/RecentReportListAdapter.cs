/*
 * Adapter for recently created reports. ReportHelper fills the common row fields, then this
 * adapter shows the report's display name in the address field and the time it was last used.
 */
using System.Collections.Generic;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class RecentReportListAdapter : BaseListAdapter<RecentReportViewModel>
    {
        public RecentReportListAdapter(int rowResourceId, List<RecentReportViewModel> results) : base(rowResourceId, results)
        {
            noResultsMessage = "You haven't created\nany property reports\nrecently";
            noResultsTip = new SpannableStringBuilder();
            noResultsTip.Append("(Try the  ");
            noResultsTip.SetSpan(new ImageSpan(ApplicationContext.Activity, Resource.Drawable.ic_report, SpanAlign.Baseline), noResultsTip.Length() - 1, noResultsTip.Length(), SpanTypes.ExclusiveExclusive);
            noResultsTip.Append("  button\nat the bottom of any\nproperty details screen)");
        }

        protected override void UpdateView(View view, RecentReportViewModel report, int position, ViewGroup parent)
        {
            var holder = ReportHelper.PopulateRow(view, report, true);

            holder.Address.Text = report.DisplayName;
            holder.Address.Visibility = ViewStates.Visible;
            // LastUsed is converted to local time and formatted with the current culture's short
            // date and time pattern ("g"); a report with no value shows an empty string.
            holder.DateTime.Text = report.LastUsed?.ToLocalTime().ToString("g") ?? "";
            // Invisible rather than Gone, so the first row keeps the divider's space without
            // drawing it.
            holder.Divider.Visibility = position == 0 ? ViewStates.Invisible : ViewStates.Visible;
        }

    }
}
