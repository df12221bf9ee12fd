using Android.Content;
using Android.Views;
using Android.Widget;

using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Adapters
{
	/// <summary>
	/// Creates the key/value pair horizontal linear layout with a vertical divider.
	/// </summary>
	public static class RoomDetailsBuilder
	{
		/// <summary>
		/// Creates and returns the view.
		/// </summary>
		/// <returns>The create.</returns>
		public static View Create()
		{
			var layoutInflater = (LayoutInflater)ApplicationContext.Activity.GetSystemService(Context.LayoutInflaterService);
			return layoutInflater.Inflate(Resource.Layout.partial_keyvalue2, null);
		}

		/// <summary>
		/// Updates the passed view with the passed key/value pair data.
		/// </summary>
		/// <param name="bundle">The data bundle.</param>
		/// <param name="view">The view.</param>
		/// <param name="childPosition">The child position within the bundle data.</param>
		/// <returns>void</returns>
		public static void Update(PropertyDetailsAdapterBundle bundle, View view, int childPosition)
		{
			PropertyDetailsFragmentBundle fragmentBundle = bundle.Data;
			var viewHolder = view.GetTag(Resource.Id.viewHolder).UnWrap<KeyValuePairViewHolder>();
			if (viewHolder == null)
			{
				viewHolder = new KeyValuePairViewHolder
				{
					Text1 = view.FindViewById<TextView>(Resource.Id.text1),
					Text2 = view.FindViewById<TextView>(Resource.Id.text2),
					Divider = view.FindViewById<View>(Resource.Id.divider),
					DividerDashed = view.FindViewById<CachedImageView>(Resource.Id.dividerDashed)
				};
				view.SetTag(Resource.Id.viewHolder, JavaObjectWrapper<KeyValuePairViewHolder>.Create(viewHolder));
			}

			RoomViewModel room = fragmentBundle.FullDetails.Rooms[childPosition];

			viewHolder.Text1.Text = $"{room.Room}:";
			viewHolder.Text2.Text = room.Dimensions;

			viewHolder.DividerDashed.Visibility = ViewStates.Visible;
			viewHolder.Divider.Visibility = childPosition == fragmentBundle.FullDetails.Rooms.Count - 1 ? ViewStates.Visible : ViewStates.Gone;
		}
	}
}
