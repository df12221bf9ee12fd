using System;
using Android.Views;
using Android.Widget;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    /// <summary>
    /// An adapter that passes every call on to the adapter it wraps; subclasses change what they need (such as the row views).
    /// </summary>
    public class DecoratorAdapter : BaseAdapter
    {
        public DecoratorAdapter(BaseAdapter baseAdapter)
        {
            BaseAdapter = baseAdapter ?? throw new ArgumentNullException(nameof(baseAdapter));
        }

        public BaseAdapter BaseAdapter { get; }

        public override int Count => BaseAdapter.Count;

        public override Java.Lang.Object GetItem(int position) => BaseAdapter.GetItem(position);

        public override long GetItemId(int position) => BaseAdapter.GetItemId(position);

        public override View GetView(int position, View convertView, ViewGroup parent) => BaseAdapter.GetView(position, convertView, parent);

        public override View GetDropDownView(int position, View convertView, ViewGroup parent) => BaseAdapter.GetDropDownView(position, convertView, parent);

        public override bool AreAllItemsEnabled() => BaseAdapter.AreAllItemsEnabled();

        public override bool IsEnabled(int position) => BaseAdapter.IsEnabled(position);

        // Lists observe the wrapped adapter, so its own NotifyDataSetChanged reaches them.
        public override void RegisterDataSetObserver(Android.Database.DataSetObserver observer) => BaseAdapter.RegisterDataSetObserver(observer);

        public override void UnregisterDataSetObserver(Android.Database.DataSetObserver observer) => BaseAdapter.UnregisterDataSetObserver(observer);

        public override void NotifyDataSetChanged()
        {
            BaseAdapter.NotifyDataSetChanged();
            base.NotifyDataSetChanged();
        }
    }
}
