/*
 * Copies the listed fields of one search detail onto an existing destination object, overwriting
 * what it held. PropertySearchResultView.CopyTo runs this first, casting itself to the base type,
 * and then copies its own screen state on top. Both objects must already exist; the method never
 * creates a destination.
 */
using System.Collections.Generic;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Shared
{
    /// <summary>
    /// Keeps no state; it only holds the copy helper.
    /// </summary>
    public static class PropertySearchDetailViewModelExtensions
    {
        /// <summary>
        /// Copies every field of the search detail to the destination.
        /// </summary>
        public static void CopyTo(this PropertySearchDetailViewModel source, PropertySearchDetailViewModel destination)
        {
            // A null source or destination makes the call a silent no-op rather than an exception,
            // and the void return gives callers no sign that nothing was copied.
            if (source == null || destination == null)
            {
                return;
            }

            // Only the properties named below are copied; a property added to the model stays at
            // its old value on the destination until a line for it is added here.
            destination.ZipPlaceId = source.ZipPlaceId;
            destination.PropertyId = source.PropertyId;
            destination.OrgId = source.OrgId;
            destination.ListingId = source.ListingId;
            destination.FeaturedTag = source.FeaturedTag;
            destination.FeaturedTagType = source.FeaturedTagType;
            destination.IsSaved = source.IsSaved;
            destination.IsCurrentUsersListing = source.IsCurrentUsersListing;
            destination.Centroid = source.Centroid;
            // The image list goes into a new list, so adding or removing urls on either object
            // later leaves the other's list unchanged. The url strings themselves are shared, and
            // a null list stays null instead of becoming empty.
            destination.ImageUrls = source.ImageUrls != null ? new List<string>(source.ImageUrls) : null;
            destination.ListingPhotoCount = source.ListingPhotoCount;
            destination.PropertyStatusIcon = source.PropertyStatusIcon;
            destination.MapPinLabel = source.MapPinLabel;
            destination.StatusAsString = source.StatusAsString;
            destination.StatusRowType = source.StatusRowType;
            destination.PropertyTypeDescription = source.PropertyTypeDescription;
            destination.TransactionType = source.TransactionType;
            destination.PrimaryPrice = source.PrimaryPrice;
            destination.PrimaryPriceSuffix = source.PrimaryPriceSuffix;
            destination.SecondaryPrice = source.SecondaryPrice;
            destination.SecondaryPriceSuffix = source.SecondaryPriceSuffix;
            destination.IsEstimatedValueRvm = source.IsEstimatedValueRvm;
            destination.IsListPriceChangeIncrease = source.IsListPriceChangeIncrease;
            destination.ListDate = source.ListDate;
            destination.PropertyType = source.PropertyType;
            destination.Bedrooms = source.Bedrooms;
            destination.Bathrooms = source.Bathrooms;
            destination.LivingArea = source.LivingArea;
            destination.BuildingSize = source.BuildingSize;
            destination.LotSizeLabel = source.LotSizeLabel;
            destination.LotSize = source.LotSize;
            destination.IsLotSizeConversionDisabled = source.IsLotSizeConversionDisabled;
            destination.YearBuilt = source.YearBuilt;
            destination.Units = source.Units;
            destination.PricePerSize = source.PricePerSize;
            destination.PricePerSizeType = source.PricePerSizeType;
            destination.Zoning = source.Zoning;
            destination.CustomName = source.CustomName;
            destination.StreetAddress = source.StreetAddress;
            destination.CityStateZip = source.CityStateZip;
            destination.OwnerName1 = source.OwnerName1;
            destination.OwnerName2 = source.OwnerName2;
            destination.Apn = source.Apn;
            destination.TaxId = source.TaxId;
            destination.HasMultipleListings = source.HasMultipleListings;
            destination.LoadedAllImageUrls = source.LoadedAllImageUrls;
        }
    }
}
