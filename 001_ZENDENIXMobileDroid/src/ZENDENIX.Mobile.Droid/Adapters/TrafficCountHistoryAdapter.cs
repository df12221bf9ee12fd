/*
 * Binds each TrafficCountViewModel to a history row showing year, level icon, count and shortened
 * type abbreviation. Child controls are looked up once per row and kept in a view tag, so reused
 * rows skip the lookups.
 */
using System.Collections.Generic;

using Android.Views;
using Android.Widget;

using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Adapters
{
	/// <summary>
	/// Control that presents traffic count history.
	/// </summary>
	public class TrafficCountHistoryListAdapter : BaseListAdapter<TrafficCountViewModel>
	{
		#region Constructor

		/// <summary>
		/// Creates a new instance of the TrafficCountHistoryListAdapter class.
		/// </summary>
		/// <param name="rowResourceId">Resource Id.</param>
		/// <param name="results">Type specific collection of results.</param>
		public TrafficCountHistoryListAdapter(
			int rowResourceId,
			List<TrafficCountViewModel> results)
			: base(rowResourceId, results)
		{
			// Set after the base constructor runs, so the base adapter sees its own default during
			// construction.
			disableNoResultsMessage = true;
		}

		#endregion Constructor

		#region Overrides

		protected override void UpdateView(View view, TrafficCountViewModel trafficCount, int position, ViewGroup parent)
		{
			// A row without a cached holder gets its four controls looked up and wrapped into the
			// viewHolder tag.
			var holder = view.GetTag(Resource.Id.viewHolder).UnWrap<TrafficCountHistoryViewHolder>();
			if (holder == null)
			{
				holder = new TrafficCountHistoryViewHolder
				{
					Year = view.FindViewById<TextView>(Resource.Id.year),
					Image = view.FindViewById<CachedImageView>(Resource.Id.image),
					Count = view.FindViewById<TextView>(Resource.Id.count),
					Type = view.FindViewById<TextView>(Resource.Id.type)
				};
				view.SetTag(Resource.Id.viewHolder, JavaObjectWrapper<TrafficCountHistoryViewHolder>.Create(holder));
			}

			holder.Year.Text = trafficCount.Year.ToString();
			// The count level picks the small map icon, the same icon family used for the current
			// count on portrait non-XLarge tablets.
			holder.Image.SetImageResource(trafficCount.Level.ToMapIconResource());
			// Estimated counts get a leading asterisk, and the number gets group separators: an
			// estimate of 12345 shows as "*12,345" in an English culture.
			holder.Count.Text = (trafficCount.IsEstimate ? "*" : "") + trafficCount.Count.ToString("N0");
			// Long abbreviations are cut by Ellipsize with a limit of 10.
			holder.Type.Text = trafficCount.TrafficCountTypeAbbreviation.Ellipsize(10);
		}

		#endregion Overrides
	}

	/// <summary>
	/// Stores the UI controls for reuse later.
	/// </summary>
	public class TrafficCountHistoryViewHolder
	{
		public TextView Year { get; set; }
		public CachedImageView Image { get; set; }
		public TextView Count { get; set; }
		public TextView Type { get; set; }

		public bool IsSizeAdjusted { get; set; }
	}
}
