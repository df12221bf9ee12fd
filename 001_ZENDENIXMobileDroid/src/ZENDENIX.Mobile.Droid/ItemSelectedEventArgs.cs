/*
 * Generic selection event data carrying the chosen item and whether it came from a list row or a
 * map marker; as HandledEventArgs, handlers can mark it handled.
 */
using System.ComponentModel;

namespace ZENDENIX.Mobile.Droid
{
    public class ItemSelectedEventArgs<TItem> : HandledEventArgs
    {
        public TItem Item { get; set; }

        public ItemSelectedSourceContext Context { get; private set; }

        public ItemSelectedEventArgs(TItem item, ItemSelectedSourceContext context)
        {
            this.Item = item;
            this.Context = context;
        }

        public enum ItemSelectedSourceContext { Row, MapMarker }
    }
}
