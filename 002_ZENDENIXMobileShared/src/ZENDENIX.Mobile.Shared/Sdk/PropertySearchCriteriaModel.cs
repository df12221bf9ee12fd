/*
 * Holds the filters of a property search as settable properties added on top of
 * SearchCriteriaBaseModel, grouped by region: listing status, price, size, distress, open houses,
 * ownership and age. Almost every value is nullable, so a filter that was never set stays null
 * instead of taking a zero or false default, and a reader can tell "not chosen" apart from a real
 * zero. Ranges are separate From/To pairs, and nothing in this class orders or checks the two
 * bounds. ToString writes a one-line summary in which every list appears only as its count.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Shared.Sdk
{
	/// <summary>
	/// Derives from SearchCriteriaBaseModel, but the ToString below names only this class's own
	/// properties, so base-class values never appear in its output.
	/// </summary>
	public class PropertySearchCriteriaModel : SearchCriteriaBaseModel
	{
		/// <summary>
		/// Leaves every property at its default, which means nullables and lists are null, not
		/// empty; any code that reads a list must handle null.
		/// </summary>
		public PropertySearchCriteriaModel ()
		{
		}

		#region Listing status

		/// <summary>
		/// Three separate tri-state switches where null, false and true are distinct values;
		/// nothing here requires at least one of them to be set.
		/// </summary>
		public bool? IncludeTransactionTypePublicRecord { get; set; }

		public bool? IncludeTransactionTypeForSale { get; set; }

		public bool? IncludeTransactionTypeForLease { get; set; }

		/// <summary>
		/// Null and empty are distinct here: ToString prints null as "null" and an empty list as
		/// "&lt;list with count 0&gt;".
		/// </summary>
		public List<ListingStatusDateRange> ListingStatusDateRanges { get; set; }

		#endregion

		#region Additional statuses

		public bool? IncludeSoldNotListed { get; set; }

		#endregion

		#region Changed list price

		/// <summary>
		/// Each of the three values is its own nullable, so any one can be set without the others.
		/// </summary>
		public bool? IsChangedListPriceIndependent { get; set; }

		public int? ChangedListPriceDaysFrom { get; set; }

		public int? ChangedListPriceDaysTo { get; set; }

		#endregion

		#region Current property types

		public List<int> PropertyTypeIds { get; set; }

		#endregion

		#region Price and unit price

		/// <summary>
		/// Price bounds are int, so nothing above 2,147,483,647 can be stored in them. The lot size
		/// bounds, by contrast, are long.
		/// </summary>
		public int? PriceFrom { get; set; }

		public int? PriceTo { get; set; }

		public PricePerUnitType? PricePerUnitType { get; set; }

		#endregion

		#region Lease price and unit price

		public int? LeasePriceFrom { get; set; }

		public int? LeasePriceTo { get; set; }

		/// <summary>
		/// Stored as its own nullable beside the lease price bounds; this class does not relate it
		/// to them.
		/// </summary>
		public int? LeasePricePeriodInMonths { get; set; }

		public PricePerUnitType? LeasePricePerUnitType { get; set; }

		#endregion

		#region Bedrooms and bathrooms

		public int? BedroomsFrom { get; set; }

		public int? BedroomsTo { get; set; }

		public int? BathroomsFrom { get; set; }

		public int? BathroomsTo { get; set; }

		#endregion

		#region Size

		public int? LivingAreaInSqFtFrom { get; set; }

		public int? LivingAreaInSqFtTo { get; set; }

		public int? BuildingSizeInSqFtFrom { get; set; }

		public int? BuildingSizeInSqFtTo { get; set; }

		public int? LeasableSizeInSqFtFrom { get; set; }

		public int? LeasableSizeInSqFtTo { get; set; }

		/// <summary>
		/// This is the only size pair held as long; every other size and unit bound is int.
		/// </summary>
		public long? LotSizeInSqFtFrom { get; set; }

		public long? LotSizeInSqFtTo { get; set; }

		/// <summary>
		/// Stored apart from the lot size bounds, which keep their square-foot names whatever this
		/// flag holds; nothing in this class converts them.
		/// </summary>
		public bool? IsLotSizeConvertedToAcres { get; set; }

		public int? UnitsFrom { get; set; }

		public int? UnitsTo { get; set; }

		#endregion

		#region Distressed status

		public bool? IsDistressedStatusIndependent { get; set; }

		/// <summary>
		/// A list of DistressedStatus values. Leaving it null and setting it to an empty list are
		/// kept apart, as ToString shows.
		/// </summary>
		public List<DistressedStatus> IncludeDistressedStatuses { get; set; }

		public int? DistressedRecordingDaysFrom { get; set; }

		public int? DistressedRecordingDaysTo { get; set; }

		#endregion

		#region Open house

		public bool? IsOpenHouseIndependent { get; set; }

		public bool? IncludeOnlyOpenHouses { get; set; }

		public int? OpenHouseDaysFrom { get; set; }

		public int? OpenHouseDaysTo { get; set; }

		#endregion

		#region Zoning

		/// <summary>
		/// Zoning is a single string, while land use below takes a list of codes.
		/// </summary>
		public string Zoning { get; set; }

		#endregion

		#region LandUse

		public List<string> LandUseCodes { get; set; }

		#endregion

		#region OwnerOccupied

		/// <summary>
		/// A null list and an empty list are distinct, as for every list property in this class.
		/// </summary>
		public List<string> OwnerOrCommercialTenantNames { get; set; }

		/// <summary>
		/// Two independent nullable flags; nothing here stops both from being true at once.
		/// </summary>
		public bool? IncludeOnlyOwnerOccupied { get; set; }

		public bool? IncludeOnlyAbsenteeOwner { get; set; }

		#endregion

		#region Age

		public int? YearBuiltFrom { get; set; }

		public int? YearBuiltTo { get; set; }

		public int? OwnedSinceYearsFrom { get; set; }

		public int? OwnedSinceYearsTo { get; set; }

		#endregion

		/// <summary>
		/// May be null; ToString shows only its count, never the keywords themselves.
		/// </summary>
		public List<string> Keywords { get; set; }

		public bool? IncludePropertiesWithZeroOrNullValues { get; set; }

		public bool? IgnoreMapBoundingBox { get; set; }

		/// <summary>
		/// The subject property can be given as an int id, as two strings or both; nothing here
		/// requires any of them.
		/// </summary>
		public int? SubjectPropertyId { get; set; }

		public string SubjectPropertyOrgId { get; set; }

		public string SubjectPropertyListingId { get; set; }

		/// <summary>
		/// A long, unlike the int SubjectPropertyId above.
		/// </summary>
		public long? SourceSearchAreaId { get; set; }

		/// <summary>
		/// Builds the summary in one interpolated string. A nullable with no value formats as empty
		/// text, so an unset PriceFrom prints as "PriceFrom: ," while null lists print the word
		/// "null". A new property shows up here only if it is added to this string by hand.
		/// </summary>
		public override string ToString ()
		{
			// Doubled braces produce literal { and }, and nameof keeps each label in step if a
			// property is renamed.
			return $"{nameof (PropertySearchCriteriaModel)} {{ {nameof (IncludeTransactionTypePublicRecord)}: {IncludeTransactionTypePublicRecord}, {nameof (IncludeTransactionTypeForSale)}: {IncludeTransactionTypeForSale}, {nameof (IncludeTransactionTypeForLease)}: {IncludeTransactionTypeForLease}, {nameof (ListingStatusDateRanges)}: {(ListingStatusDateRanges != null ? "<list with count " + ListingStatusDateRanges.Count + ">" : "null")}, {nameof (IncludeSoldNotListed)}: {IncludeSoldNotListed}, {nameof (IsChangedListPriceIndependent)}: {IsChangedListPriceIndependent}, {nameof (ChangedListPriceDaysFrom)}: {ChangedListPriceDaysFrom}, {nameof (ChangedListPriceDaysTo)}: {ChangedListPriceDaysTo}, {nameof (PropertyTypeIds)}: {(PropertyTypeIds != null ? "<list with count " + PropertyTypeIds.Count + ">" : "null")}, {nameof (PriceFrom)}: {PriceFrom}, {nameof (PriceTo)}: {PriceTo}, {nameof (PricePerUnitType)}: {PricePerUnitType}, {nameof (LeasePriceFrom)}: {LeasePriceFrom}, {nameof (LeasePriceTo)}: {LeasePriceTo}, {nameof (LeasePricePeriodInMonths)}: {LeasePricePeriodInMonths}, {nameof (LeasePricePerUnitType)}: {LeasePricePerUnitType}, {nameof (BedroomsFrom)}: {BedroomsFrom}, {nameof (BedroomsTo)}: {BedroomsTo}, {nameof (BathroomsFrom)}: {BathroomsFrom}, {nameof (BathroomsTo)}: {BathroomsTo}, {nameof (LivingAreaInSqFtFrom)}: {LivingAreaInSqFtFrom}, {nameof (LivingAreaInSqFtTo)}: {LivingAreaInSqFtTo}, {nameof (BuildingSizeInSqFtFrom)}: {BuildingSizeInSqFtFrom}, {nameof (BuildingSizeInSqFtTo)}: {BuildingSizeInSqFtTo}, {nameof (LeasableSizeInSqFtFrom)}: {LeasableSizeInSqFtFrom}, {nameof (LeasableSizeInSqFtTo)}: {LeasableSizeInSqFtTo}, {nameof (LotSizeInSqFtFrom)}: {LotSizeInSqFtFrom}, {nameof (LotSizeInSqFtTo)}: {LotSizeInSqFtTo}, {nameof (IsLotSizeConvertedToAcres)}: {IsLotSizeConvertedToAcres}, {nameof (UnitsFrom)}: {UnitsFrom}, {nameof (UnitsTo)}: {UnitsTo}, {nameof (IsDistressedStatusIndependent)}: {IsDistressedStatusIndependent}, {nameof (IncludeDistressedStatuses)}: {(IncludeDistressedStatuses != null ? "<list with count " + IncludeDistressedStatuses.Count + ">" : "null")}, {nameof (DistressedRecordingDaysFrom)}: {DistressedRecordingDaysFrom}, {nameof (DistressedRecordingDaysTo)}: {DistressedRecordingDaysTo}, {nameof (IsOpenHouseIndependent)}: {IsOpenHouseIndependent}, {nameof (IncludeOnlyOpenHouses)}: {IncludeOnlyOpenHouses}, {nameof (OpenHouseDaysFrom)}: {OpenHouseDaysFrom}, {nameof (OpenHouseDaysTo)}: {OpenHouseDaysTo}, {nameof (Zoning)}: {Zoning}, {nameof (LandUseCodes)}: {(LandUseCodes != null ? "<list with count " + LandUseCodes.Count + ">" : "null")}, {nameof (OwnerOrCommercialTenantNames)}: {(OwnerOrCommercialTenantNames != null ? "<list with count " + OwnerOrCommercialTenantNames.Count + ">" : "null")}, {nameof (IncludeOnlyOwnerOccupied)}: {IncludeOnlyOwnerOccupied}, {nameof (IncludeOnlyAbsenteeOwner)}: {IncludeOnlyAbsenteeOwner}, {nameof (YearBuiltFrom)}: {YearBuiltFrom}, {nameof (YearBuiltTo)}: {YearBuiltTo}, {nameof (OwnedSinceYearsFrom)}: {OwnedSinceYearsFrom}, {nameof (OwnedSinceYearsTo)}: {OwnedSinceYearsTo}, {nameof (Keywords)}: {(Keywords != null ? "<list with count " + Keywords.Count + ">" : "null")}, {nameof (IncludePropertiesWithZeroOrNullValues)}: {IncludePropertiesWithZeroOrNullValues}, {nameof (IgnoreMapBoundingBox)}: {IgnoreMapBoundingBox}, {nameof (SubjectPropertyId)}: {SubjectPropertyId}, {nameof (SubjectPropertyOrgId)}: {SubjectPropertyOrgId}, {nameof (SubjectPropertyListingId)}: {SubjectPropertyListingId}, {nameof (SourceSearchAreaId)}: {SourceSearchAreaId} }}";
		}
	}
}
