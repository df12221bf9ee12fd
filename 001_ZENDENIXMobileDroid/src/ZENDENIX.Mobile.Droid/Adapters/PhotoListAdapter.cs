/*
 * View holders shared by the photo grid adapters: a row caches up to four cells, and each cell
 * caches its container, image and check views, plus the delete and cover controls that note grids
 * use.
 */
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid.Adapters
{
	internal class PhotoRowViewHolder
	{
		public PhotoRowItemViewHolder Photo1 { get; set; }
		public PhotoRowItemViewHolder Photo2 { get; set; }
		public PhotoRowItemViewHolder Photo3 { get; set; }
        public PhotoRowItemViewHolder Photo4 { get; set; }
	}

	internal class PhotoRowItemViewHolder
	{
        public RelativeLayout Container { get; set; }
        public CachedImageView Photo { get; set; }
        public CachedImageView Check { get; set; }

        //Notes specific
        public CustomCheckBox Delete { get; set; }
        public CustomRadio ReportCover { get; set; }
	}
}
