/*
 * Caches a row's key view and up to six value text views so each recycled row view is searched
 * only once.
 */
using Android.Widget;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    internal class KeyValueViewHolder
    {
        public TextView Key { get; set; }
        public TextView Value { get; set; }
        public TextView Value2 { get; set; }
        public TextView Value3 { get; set; }
        public TextView Value4 { get; set; }
        public TextView Value5 { get; set; }
        public TextView Value6 { get; set; }
    }
}
