/*
 * Lists report types, highlighting one selected row and greying out types that do not apply.
 * Setting SelectedIndex redraws the list, and while drawing, the selected row gets a highlight
 * background, white text and a scroll that keeps it at its current offset from the top. Rows whose
 * type is not applicable are drawn grey and reported as disabled, so they cannot be chosen.
 */
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using ZENDENIX.Mobile.Shared;
using Android.Util;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class ReportTypeListAdapter : BaseListAdapter<ReportTypeView>
    {
        /// <summary>
        /// Index of the highlighted row; -1 means no row is selected.
        /// </summary>
        int selectedIndex = -1;

        public ReportTypeListAdapter(int rowResourceId, List<ReportTypeView> results) : base(rowResourceId, results)
        {
            noResultsMessage = "No report types found";
        }

        protected override void UpdateView(View view, ReportTypeView reportType, int position, ViewGroup parent)
        {
            TextView label = view.FindViewById<TextView>(Resource.Id.label);
            View free = view.FindViewById<View>(Resource.Id.free);

            label.Text = reportType.Name;

            RelativeLayout layout = view as RelativeLayout;
            if (position == selectedIndex)
            {
                layout.SetBackgroundResource(Resource.Color.amtd_highlight);

                // Scrolls so the selected row keeps its present distance from the top of the list.
                int offset = layout == null ? 0 : layout.Top;
                (parent as ListView).SetSelectionFromTop(position, offset);

                label.SetTextColor(Android.Graphics.Color.White);
            }
            else
            {
                layout.SetBackgroundColor(Color.Transparent);
                label.SetTextColor(Android.Graphics.Color.Black);
            }

            // The free marker is shown only for the type named exactly "School Report".
            free.Visibility = reportType.Name == "School Report" ? ViewStates.Visible : ViewStates.Gone;
            
            if (reportType.NotApplicable)
            {
                // Applied after the selection colours, so a type that is not applicable stays grey
                // even when it is the selected row.
                label.SetTextColor(Android.Graphics.Color.Gray);
            }
        }

        public override bool IsEnabled(int position)
        {
            bool isEnabled = base.IsEnabled(position);

            if (results[position].NotApplicable)
            {
                // A type that is not applicable is disabled whatever the base adapter reports.
                isEnabled = false;
            }

            return isEnabled;
        }

        public int SelectedIndex
        {
            get
            {
                return selectedIndex;
            }
            set
            {
                selectedIndex = value;
                // Redraws the rows so the old highlight is removed and the new one applied.
                NotifyDataSetChanged();
            }
        }
    }
}
