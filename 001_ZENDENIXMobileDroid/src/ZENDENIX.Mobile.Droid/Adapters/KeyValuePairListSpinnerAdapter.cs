/*
 * Adapts a list of string-keyed pairs for a spinner, showing each pair's Key as the text of both
 * the closed row and every drop-down row. The closed-row layout goes to the base adapter and is
 * filled by UpdateView, while GetDropDownView inflates its own drop-down layout. With hasHint set,
 * the first entry is coloured apart from the rest so it can serve as a placeholder.
 */
using Android.Views;
using Android.Widget;
using Java.Lang;
using System.Collections.Generic;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class KeyValuePairListSpinnerAdapter<T> : BaseListAdapter<KeyValuePair<string, T>>
    {
        #region Fields

        private int dropdownResourceId;
        private bool hasHint;

        #endregion Fields

        #region Lifecycle

        public KeyValuePairListSpinnerAdapter(int rowResourceId, int dropdownResourceId, List<KeyValuePair<string, T>> results, bool hasHint = false) : base(rowResourceId, results)
        {
            this.dropdownResourceId = dropdownResourceId;
            this.hasHint = hasHint;
        }

        #endregion Lifecycle

        #region Adapter

        protected override void UpdateView(View view, KeyValuePair<string, T> keyValuePair, int position, ViewGroup parent)
        {
            var textView = view.FindViewById<TextView>(Android.Resource.Id.Text1);
            textView.Text = keyValuePair.Key;
        }

        public override View GetDropDownView(int position, View convertView, ViewGroup parent)
        {
            // Reuses the recycled view when one is passed; otherwise inflates the drop-down layout
            // with no parent.
            View row = convertView ?? layoutInflater.Inflate(dropdownResourceId, null);
            var result = results[position];

            TextView textView = row.FindViewById<TextView>(Android.Resource.Id.Text1);
            textView.Text = result.Key;

            // Only with hasHint: position 0 gets the gray2 colour value and every other position
            // gets slatey.
            if (hasHint) textView.SetTextColor(position == 0 ? Resource.Color.zendenix_color_gray2 : Resource.Color.zendenix_color_slatey);

            // GetDimension returns a float in pixels; it is truncated to an int and applied to all
            // four sides of each row, reused or new.
            var padding = System.Convert.ToInt32(ApplicationContext.Activity.Resources.GetDimension(Resource.Dimension.control_padding));
            row.SetPadding(padding, padding, padding, padding);
            return row;
        }

        #endregion Adapter
    }
}
