/*
 * Caches a school district row's divider image, name label and search button.
 */
using Android.Widget;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid.Adapters
{
	class SchoolDistrictRowViewHolder
	{
		public CachedImageView Divider { get; set; }
		public TextView Name { get; set; }
		public DrawableButton Search { get; set; }
	}
}
