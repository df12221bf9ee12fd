/*
 * Fills each ListView row with a key label and values from up to six parallel columns of key/value
 * pairs. The first list goes to BaseListAdapter and supplies the pair that UpdateView gets for a
 * position. The other lists are read at that same position into the extra value views. The
 * constructors and Update overloads keep results and keyValuePairLists in step, and a single list
 * is treated as one column.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using Android.Widget;
using Java.Lang;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    /// <summary>
    /// This adapter is a variation of the key value pair list
    /// adapter so it can have multiple columns and can dynamically
    /// populate key and value values based on the position.
    /// </summary>
    public class PropertyDetailsPagerListAdapter : BaseListAdapter<KeyValuePair<string, string>>
    {
        /// <summary>
        /// Columns in display order, the first being the base adapter's list; every later list
        /// needs at least as many entries as the first, since all are indexed by the same position.
        /// </summary>
        private List<List<KeyValuePair<string,string>>> keyValuePairLists;
        /// <summary>
        /// When false, the key view is collapsed so only values show.
        /// </summary>
        private bool showLabels = true;

        /// <summary>
        /// First() throws InvalidOperationException when results holds no lists, so at least one
        /// column is required.
        /// </summary>
        public PropertyDetailsPagerListAdapter(int rowResourceId, List<List<KeyValuePair<string,string>>> results, bool showLabels = true) : base(rowResourceId, results.First())
        {
            this.keyValuePairLists = results;
            this.showLabels = showLabels;
        }

        public PropertyDetailsPagerListAdapter(int rowResourceId, List<KeyValuePair<string, string>> results, bool showLabels = true) : base(rowResourceId, results)
        {
            this.keyValuePairLists = new List<List<KeyValuePair<string, string>>>() { results };
            this.showLabels = showLabels;
        }

        protected override void UpdateView(View view, KeyValuePair<string, string> keyValuePair, int position, ViewGroup parent)
        {
            // The holder is kept on the row view as a wrapped tag because SetTag takes a Java
            // object; a recycled row reuses it and skips the FindViewById calls.
            var viewHolder = view.GetTag(Resource.Id.keyValueViewHolder).UnWrap<KeyValueViewHolder>();
            if (viewHolder == null)
            {
                viewHolder = new KeyValueViewHolder
                {
                    Key = view.FindViewById<TextView>(Resource.Id.key),
                    Value = view.FindViewById<TextView>(Resource.Id.value),
                    Value2 = view.FindViewById<TextView>(Resource.Id.value2),
                    Value3 = view.FindViewById<TextView>(Resource.Id.value3),
                    Value4 = view.FindViewById<TextView>(Resource.Id.value4),
                    Value5 = view.FindViewById<TextView>(Resource.Id.value5),
                    Value6 = view.FindViewById<TextView>(Resource.Id.value6)
                };
                view.SetTag(Resource.Id.keyValueViewHolder, JavaObjectWrapper<KeyValueViewHolder>.Create(viewHolder));
            }

            viewHolder.Key.Text = keyValuePair.Key;
            viewHolder.Key.Visibility = showLabels
                ? ViewStates.Visible
                : ViewStates.Gone;

            // Values are rendered as HTML, while the key is set as plain text.
            viewHolder.Value.TextFormatted = keyValuePair.Value.ToHtml();

            // Row layouts without a value2 view show only the first column; when value2 exists,
            // value3 through value6 are expected too.
            if (viewHolder.Value2 != null)
            {
                // A column that does not exist falls back to a default pair and its view is
                // hidden. Example: with 3 lists, Value2 and Value3 show lists[1][position] and
                // lists[2][position], and Value4 to Value6 are gone. Lists past the sixth are
                // never shown, and only the first column's keys are displayed.
                keyValuePair = keyValuePairLists.Count >= 2
                    ? keyValuePairLists[1][position]
                    : default(KeyValuePair<string, string>);
                viewHolder.Value2.TextFormatted = keyValuePair.Value.ToHtml();
                viewHolder.Value2.Visibility = keyValuePairLists.Count >= 2 ? ViewStates.Visible : ViewStates.Gone;

                keyValuePair = keyValuePairLists.Count >= 3
                    ? keyValuePairLists[2][position]
                    : default(KeyValuePair<string, string>);
                viewHolder.Value3.TextFormatted = keyValuePair.Value.ToHtml();
                viewHolder.Value3.Visibility = keyValuePairLists.Count >= 3 ? ViewStates.Visible : ViewStates.Gone;

                keyValuePair = keyValuePairLists.Count >= 4
                    ? keyValuePairLists[3][position]
                    : default(KeyValuePair<string, string>);
                viewHolder.Value4.TextFormatted = keyValuePair.Value.ToHtml();
                viewHolder.Value4.Visibility = keyValuePairLists.Count >= 4 ? ViewStates.Visible : ViewStates.Gone;

                keyValuePair = keyValuePairLists.Count >= 5
                    ? keyValuePairLists[4][position]
                    : default(KeyValuePair<string, string>);
                viewHolder.Value5.TextFormatted = keyValuePair.Value.ToHtml();
                viewHolder.Value5.Visibility = keyValuePairLists.Count >= 5 ? ViewStates.Visible : ViewStates.Gone;

                keyValuePair = keyValuePairLists.Count >= 6
                    ? keyValuePairLists[5][position]
                    : default(KeyValuePair<string, string>);
                viewHolder.Value6.TextFormatted = keyValuePair.Value.ToHtml();
                viewHolder.Value6.Visibility = keyValuePairLists.Count >= 6 ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        public void Update(List<List<KeyValuePair<string,string>>> keyValuePairLists)
        {
            // The first list replaces the base rows before NotifyDataSetChanged, so the row count
            // changes together with the other columns.
            results = keyValuePairLists.First();
            this.keyValuePairLists = keyValuePairLists;
            NotifyDataSetChanged();
        }

        public void Update(List<KeyValuePair<string, string>> keyValuePairs)
        {
            results = keyValuePairs;
            // Wrapping the single list as the only column hides Value2 to Value6 on the next bind.
            keyValuePairLists = new List<List<KeyValuePair<string, string>>>() { keyValuePairs };
            NotifyDataSetChanged();
        }

    }

}
