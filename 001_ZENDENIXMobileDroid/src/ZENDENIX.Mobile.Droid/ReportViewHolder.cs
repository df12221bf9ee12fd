/*
 * Plain property bag for the widgets of one report row: a divider image, text fields for icon,
 * type, date-time and status, and address, view, retry and share buttons.
 */
using Android.Widget;

namespace ZENDENIX.Mobile.Droid
{
    public class ReportViewHolder
    {
        public CachedImageView Divider { get; set; }

        public TextView Icon { get; set; }

        public Button Address { get; set; }

        public TextView Type { get; set; }

        public TextView DateTime { get; set; }
        public Button ViewButton { get; set; }

        public TextView Status { get; set; }

        public Button RetryButton { get; set; }

        public Button ShareButton { get; set; }
    }
}
