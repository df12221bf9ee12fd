/*
 * Carries one property result for display: identifiers, tag and saved flags, location, images,
 * status and map-pin text, prices already formatted as strings with suffixes, counts, sizes, and
 * owner and parcel identifiers. Prices and sizes are strings, while bedroom, bathroom, year and
 * unit counts are nullable ints, so a view shows the text as given and must handle null counts.
 * PropertySearchViewModel holds a list of these as its Results. ToString shows Centroid only as
 * <object> or null and ImageUrls only by count.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Shared.Sdk
{
	public class PropertySearchDetailViewModel
	{
		/// <summary>
		/// Leaves non-nullable ints at 0, bools at false and all references null.
		/// </summary>
		public PropertySearchDetailViewModel ()
		{
		}

		#region Basic

		/// <summary>
		/// Both ids are non-nullable ints, so an id that was never set reads as 0, not null. OrgId
		/// and ListingId below are strings and can be null.
		/// </summary>
		public int ZipPlaceId { get; set; }

		public int PropertyId { get; set; }

		public string OrgId { get; set; }

		public string ListingId { get; set; }

		#endregion

		#region Meta

		public string FeaturedTag { get; set; }

		/// <summary>
		/// A nullable enum kept beside the free-text FeaturedTag; neither is derived from the other
		/// here.
		/// </summary>
		public FeaturedTagType? FeaturedTagType { get; set; }

		public bool IsSaved { get; set; }

		public bool  IsCurrentUsersListing { get; set; }

		#endregion

		#region Location

		public GeoPointModel Centroid { get; set; }

		#endregion

		#region Media

		/// <summary>
		/// Kept separately from ListingPhotoCount and LoadedAllImageUrls; nothing in this class
		/// keeps the list length and the count in step.
		/// </summary>
		public List<string> ImageUrls { get; set; }

		public int? ListingPhotoCount { get; set; }

		#endregion

		#region Primary status

		public PropertyStatusIcon PropertyStatusIcon { get; set; }

		public string MapPinLabel { get; set; }
		/// <summary>
		/// A second status text kept beside MapPinLabel and StatusRowType.
		/// </summary>
		public string  StatusAsString { get; set; }

		public StatusRowType StatusRowType { get; set; }

		#endregion

		#region Property type

		public string PropertyTypeDescription { get; set; }

		#endregion

		#region Listing status

		public string TransactionType { get; set; }

		#endregion

		#region Price

		/// <summary>
		/// Each price is a display string with its own suffix string; nothing here parses them back
		/// into numbers.
		/// </summary>
		public string PrimaryPrice { get; set; }

		public string PrimaryPriceSuffix { get; set; }

		public string SecondaryPrice { get; set; }

		public string SecondaryPriceSuffix { get; set; }

		/// <summary>
		/// Nullable bools, so "unknown" (null) is distinct from false.
		/// </summary>
		public bool? IsEstimatedValueRvm { get; set; }

		public bool? IsListPriceChangeIncrease { get; set; }

		#endregion

		#region Days on Market

		/// <summary>
		/// This region holds only the list date; no day count is stored.
		/// </summary>
		public DateTime? ListDate { get; set; }

		#endregion

		#region Current property type

		public PropertyType PropertyType { get; set; }

		#endregion

		#region Bedrooms and bathrooms

		public int? Bedrooms { get; set; }

		public int? Bathrooms { get; set; }

		#endregion

		#region Size

		public string LivingArea { get; set; }

		public string BuildingSize { get; set; }

		/// <summary>
		/// The label and the value are separate strings, with IsLotSizeConversionDisabled stored
		/// beside them as a non-nullable bool.
		/// </summary>
		public string LotSizeLabel { get; set; }

		public string LotSize { get; set; }

		public bool IsLotSizeConversionDisabled { get; set; }

		#endregion

		#region Age

		public int? YearBuilt { get; set; }

		#endregion

		#region Units

		public int? Units { get; set; }

		#endregion

		#region Price per unit stats

		/// <summary>
		/// A nullable long paired with a nullable type; either can be null independently.
		/// </summary>
		public long? PricePerSize { get; set; }

		public PricePerSizeType? PricePerSizeType { get; set; }

		#endregion

		#region Zoning

		public string Zoning { get; set; }

		#endregion

		#region Names and description

		public string CustomName { get; set; }

		public string StreetAddress { get; set; }

		public string CityStateZip { get; set; }

		#endregion

		#region Owner

		/// <summary>
		/// Two separate owner name strings, either of which may be null.
		/// </summary>
		public string OwnerName1 { get; set; }

		public string OwnerName2 { get; set; }

		#endregion

		#region APN

		public string Apn { get; set; }

		#endregion

		#region TaxId

		public string TaxId { get; set; }

		#endregion

		#region Has multiple listings

		public bool HasMultipleListings { get; set; }

		#endregion

		#region LoadedAllImageUrls

		public bool LoadedAllImageUrls { get; set; }

		#endregion

		public override string ToString ()
		{
			// Writes every property on one line, with Centroid reduced to <object> or null and
			// ImageUrls reduced to a count.
			return $"{nameof (PropertySearchDetailViewModel)} {{ {nameof (ZipPlaceId)}: {ZipPlaceId}, {nameof (PropertyId)}: {PropertyId}, {nameof (OrgId)}: {OrgId}, {nameof (ListingId)}: {ListingId}, {nameof (FeaturedTag)}: {FeaturedTag}, {nameof (FeaturedTagType)}: {FeaturedTagType}, {nameof (IsSaved)}: {IsSaved}, {nameof (IsCurrentUsersListing)}: {IsCurrentUsersListing}, {nameof (Centroid)}: {(Centroid != null ? "<object>" : "null")}, {nameof (ImageUrls)}: {(ImageUrls != null ? "<list with count " + ImageUrls.Count + ">" : "null")}, {nameof (ListingPhotoCount)}: {ListingPhotoCount}, {nameof (PropertyStatusIcon)}: {PropertyStatusIcon}, {nameof (MapPinLabel)}: {MapPinLabel}, {nameof (StatusAsString)}: {StatusAsString}, {nameof (StatusRowType)}: {StatusRowType}, {nameof (PropertyTypeDescription)}: {PropertyTypeDescription}, {nameof (TransactionType)}: {TransactionType}, {nameof (PrimaryPrice)}: {PrimaryPrice}, {nameof (PrimaryPriceSuffix)}: {PrimaryPriceSuffix}, {nameof (SecondaryPrice)}: {SecondaryPrice}, {nameof (SecondaryPriceSuffix)}: {SecondaryPriceSuffix}, {nameof (IsEstimatedValueRvm)}: {IsEstimatedValueRvm}, {nameof (IsListPriceChangeIncrease)}: {IsListPriceChangeIncrease}, {nameof (ListDate)}: {ListDate}, {nameof (PropertyType)}: {PropertyType}, {nameof (Bedrooms)}: {Bedrooms}, {nameof (Bathrooms)}: {Bathrooms}, {nameof (LivingArea)}: {LivingArea}, {nameof (BuildingSize)}: {BuildingSize}, {nameof (LotSizeLabel)}: {LotSizeLabel}, {nameof (LotSize)}: {LotSize}, {nameof (IsLotSizeConversionDisabled)}: {IsLotSizeConversionDisabled}, {nameof (YearBuilt)}: {YearBuilt}, {nameof (Units)}: {Units}, {nameof (PricePerSize)}: {PricePerSize}, {nameof (PricePerSizeType)}: {PricePerSizeType}, {nameof (Zoning)}: {Zoning}, {nameof (CustomName)}: {CustomName}, {nameof (StreetAddress)}: {StreetAddress}, {nameof (CityStateZip)}: {CityStateZip}, {nameof (OwnerName1)}: {OwnerName1}, {nameof (OwnerName2)}: {OwnerName2}, {nameof (Apn)}: {Apn}, {nameof (TaxId)}: {TaxId}, {nameof (HasMultipleListings)}: {HasMultipleListings}, {nameof (LoadedAllImageUrls)}: {LoadedAllImageUrls} }}";
		}
	}
}
