/*
 * Holds six nullable day counts: three current settings and three Default counterparts, kept as
 * plain get/set properties. There is no validation, so null, zero or negative values are all
 * accepted as given.
 */
using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Shared.Sdk
{
	public class PropertyStatusDurationSettingsViewModel
	{
		public PropertyStatusDurationSettingsViewModel ()
		{
		}

		public int? RecentlyClosedWithinDurationInDays { get; set; }

		public int? ActiveNewWithinDurationInDays { get; set; }

		public int? NoLongerOffMarketListingOrSaleAfterDays { get; set; }

		public int? DefaultRecentlyClosedWithinDays { get; set; }

		public int? DefaultActiveNewWithinDurationInDays { get; set; }

		public int? DefaultNoLongerOffMarketListingOrSaleAfterDays { get; set; }

		/// <summary>
		/// Every property is printed under its own name through nameof. A null count prints as
		/// nothing, since interpolation renders null as an empty string, e.g.
		/// ActiveNewWithinDurationInDays: ,
		/// </summary>
		public override string ToString ()
		{
			return $"{nameof (PropertyStatusDurationSettingsViewModel)} {{ {nameof (RecentlyClosedWithinDurationInDays)}: {RecentlyClosedWithinDurationInDays}, {nameof (ActiveNewWithinDurationInDays)}: {ActiveNewWithinDurationInDays}, {nameof (NoLongerOffMarketListingOrSaleAfterDays)}: {NoLongerOffMarketListingOrSaleAfterDays}, {nameof (DefaultRecentlyClosedWithinDays)}: {DefaultRecentlyClosedWithinDays}, {nameof (DefaultActiveNewWithinDurationInDays)}: {DefaultActiveNewWithinDurationInDays}, {nameof (DefaultNoLongerOffMarketListingOrSaleAfterDays)}: {DefaultNoLongerOffMarketListingOrSaleAfterDays} }}";
		}
	}
}
