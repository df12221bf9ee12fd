/*
 * Measures every row the adapter produces and sets the list's layout height to their sum plus
 * padding and dividers, clamped to the optional bounds.
 */
using System;
using Android.Views;
using Android.Widget;

namespace ZENDENIX.Mobile.Droid
{
    public static class ListViewExtensions
    {
        /// <summary>
        /// Sizes the list to show all its rows (no scrolling inside it), kept within the given heights
        /// </summary>
        public static void SetHeightBasedOnChildren(this ListView listView, int? minHeight = null, int? maxHeight = null)
        {
            var adapter = listView?.Adapter;
            if (adapter == null)
            {
                return;
            }

            // Rows are measured no wider than the list and with unbounded height, so each reports
            // its natural height.
            var widthSpec = View.MeasureSpec.MakeMeasureSpec(listView.Width, MeasureSpecMode.AtMost);
            var heightSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
            var height = listView.PaddingTop + listView.PaddingBottom;
            for (var i = 0; i < adapter.Count; i++)
            {
                var row = adapter.GetView(i, null, listView);
                if (row == null)
                {
                    continue;
                }

                row.Measure(widthSpec, heightSpec);
                height += row.MeasuredHeight;
            }

            // Dividers sit only between rows: three rows of 100 with divider 2 and padding 10 on
            // each side give 20+300+4=324, which a maxHeight of 250 cuts to 250.
            height += listView.DividerHeight * Math.Max(adapter.Count - 1, 0);
            if (minHeight.HasValue)
            {
                height = Math.Max(height, minHeight.Value);
            }

            if (maxHeight.HasValue)
            {
                height = Math.Min(height, maxHeight.Value);
            }

            // Without existing parameters a MatchParent-wide one is made; RequestLayout then
            // applies the new height.
            var layoutParams = listView.LayoutParameters ?? new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, height);
            layoutParams.Height = height;
            listView.LayoutParameters = layoutParams;
            listView.RequestLayout();
        }
    }
}
