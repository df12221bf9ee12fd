/*
 * Inflates key/value rows and a paged layout of property detail items, and binds text and dividers
 * into a row. Create and CreatePager each inflate a layout through the current activity's
 * LayoutInflater. CreatePager gives the list's item lists and a column count from
 * GetVisibleColumns to a PropertyDetailsPagerAdapter, and keeps the pager. The static Update
 * caches a row's child controls in a view tag, so a reused row skips the lookups. Destroy releases
 * the stored pager adapter and the view kept by Create.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.ViewPager.Widget;

using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid.Adapters
{
	/// <summary>
	/// Creates the key/value pair horizontal linear layout with a vertical divider.
	/// </summary>
	public class KeyValueBuilder
	{
		/// <summary>
		/// Set only by Create, so Destroy can dispose it; CreatePager inflates into a local and
		/// never assigns this field.
		/// </summary>
		View view;
		/// <summary>
		/// Pager from the latest CreatePager call; Destroy disposes its adapter.
		/// </summary>
		ViewPager viewPager;

		/// <summary>
		/// Creates and returns the view.
		/// </summary>
		/// <returns>The create.</returns>
		public View Create()
		{
			var layoutInflater = (LayoutInflater)ApplicationContext.Activity.GetSystemService(Context.LayoutInflaterService);
			view = layoutInflater.Inflate(Resource.Layout.partial_keyvalue, null);
			return view;
		}

		public View CreatePager(PropertyDetailsEnums.Section groupType, ActiveFacetedList<string> list)
		{
			var layoutInflater = (LayoutInflater)ApplicationContext.Activity.GetSystemService(Context.LayoutInflaterService);
			var view = layoutInflater.Inflate(Resource.Layout.partial_property_charecterisitics_pager, null);
			var viewPager = view.FindViewById<ViewPager>(Resource.Id.pager);

			var items = list.ToLists();

			viewPager.Adapter = new PropertyDetailsPagerAdapter(view, items, GetVisibleColumns(groupType));

			this.viewPager = viewPager;

			return view;
		}

		/// <summary>
		/// Phones in portrait get 1 column. Otherwise PriorSalesTransactions gets 3 and every other
		/// section gets 2, doubled on a landscape tablet. For example, prior sales on a landscape
		/// tablet gives 6, and another section on a portrait tablet gives 2.
		/// </summary>
		public static int GetVisibleColumns(PropertyDetailsEnums.Section groupType)
		{
			var visibleColumns = 1;

			if (ScreenHelper.IsPortrait && !ScreenHelper.IsTablet)
			{
				return visibleColumns;
			}

			if (groupType == PropertyDetailsEnums.Section.PriorSalesTransactions)
			{
				visibleColumns = 3;
			}
			else
			{
				visibleColumns = 2;
			}

			if (ScreenHelper.IsLandscape && ScreenHelper.IsTablet)
			{
				visibleColumns *= 2;
			}

			return visibleColumns;
		}

		public static void Update(View view, PropertyDetailsEnums.Section groupType, KeyValuePair<string, string> keyValue, bool lastRow)
		{
			// When the tag yields no holder, the controls are looked up once and stored on the
			// view under the viewHolder key; a reused row then skips FindViewById.
			var viewHolder = view.GetTag(Resource.Id.viewHolder).UnWrap<KeyValuePairViewHolder>();

			if (viewHolder == null)
			{
				viewHolder = new KeyValuePairViewHolder
				{
					Text1 = view.FindViewById<TextView>(Resource.Id.text1),
					Divider = view.FindViewById<View>(Resource.Id.divider),
					DividerDashed = view.FindViewById<CachedImageView>(Resource.Id.dividerDashed)
				};
				view.SetTag(Resource.Id.viewHolder, JavaObjectWrapper<KeyValuePairViewHolder>.Create(viewHolder));
			}

			if (viewHolder.Text1 != null)
			{
				// The key gets a trailing colon, so "Beds" shows as "Beds:".
				viewHolder.Text1.SetKeyValue(keyValue.Key + ":", keyValue.Value, true);
			}

			// --- Dashed divider visibility ---
			bool showDashedLines = groupType switch
			{
				PropertyDetailsEnums.Section.ListingDetails => false,
				PropertyDetailsEnums.Section.BuildingDetails => false,
				PropertyDetailsEnums.Section.Units => false,
				_ => true,
			};

			// The dashed line shows for every section except ListingDetails, BuildingDetails and
			// Units.
			if (viewHolder.DividerDashed != null)
			{
				viewHolder.DividerDashed.Visibility = showDashedLines ? ViewStates.Visible : ViewStates.Gone;
			}

			// Last row gets the vertical divider
			viewHolder.Divider.Visibility = lastRow ? ViewStates.Visible : ViewStates.Gone;
		}

		/// <summary>
		/// Destroy the instance to allow clean recreation
		/// </summary>
		/// <input>void</input>
		/// <returns>void</returns>
		public void Destroy()
		{
			// Dispose of the previous view pager adapter
			if (viewPager != null && viewPager.Handle.IsValid() && viewPager.Adapter != null && viewPager.Adapter.Handle.IsValid())
			{
				// Disposes only while both the pager and its adapter still have valid Java
				// handles.
				viewPager.Adapter.Dispose();
			}

			// Dispose of the previous view
			if (view != null)
			{
				view.Dispose();
				// Clearing the field makes a second Destroy skip the view.
				view = null;
			}
		}
	}

	/// <summary>
	/// Stores the UI controls for reuse later.
	/// </summary>
	public class KeyValuePairViewHolder
	{
		public TextView Text1 { get; set; }
		/// <summary>
		/// Filled by RoomDetailsBuilder.Update; KeyValueBuilder.Update leaves it unset.
		/// </summary>
		public TextView Text2 { get; set; }
		public View Divider { get; set; }
		public CachedImageView DividerDashed { get; set; }
	}
}
