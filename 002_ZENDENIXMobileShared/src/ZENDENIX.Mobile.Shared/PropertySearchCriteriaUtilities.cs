/*
 * Static helpers that prepare, page and compare property search criteria models. `Validate` fills
 * defaults on a request's criteria before a search. `Default` builds a fresh ad hoc criteria from
 * the signed-in user's settings in `AuthContext`. The paging helpers convert between input and
 * view paging models, advance pages and build the results caption. Most methods change the object
 * passed in and return that same instance. The `Equals` overloads must be called in static form,
 * because instance-call syntax binds to `object.Equals`.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Shared
{
    /// <summary>
    /// Being a static class, every `this`-prefixed method here is an extension method, but C# only
    /// uses an extension when no instance method applies, so `Equals` and `HashCode` calls must be
    /// checked for which one actually binds.
    /// </summary>
    public static class PropertySearchCriteriaUtilities
    {
        /// <summary>
        /// Copies `SingleMatchPolygons` onto the single-match search area only when the result, its
        /// criteria and its search area are all non-null; otherwise nothing changes, and the same
        /// instance (possibly null) is returned so calls can be chained.
        /// </summary>
        public static PropertyAddressStandardizationResultModel UpdateSingleMatchSearchAreaPolygon(this PropertyAddressStandardizationResultModel result)
        {
            if (result?.SingleMatchCriteria?.SearchArea != null)
            {
                result.SingleMatchCriteria.SearchArea.SearchAreaMapPolygons = result.SingleMatchPolygons;
            }
            return result;
        }

        /// <summary>
        /// Upper bounds for the range filters. Public consts are copied into calling assemblies at
        /// compile time, so changing one needs those callers rebuilt.
        /// </summary>
        public const int MAX_BEDS_AND_BATHS = 5;

        public const int MAX_PRICE_VALUE_RESIDENTIAL = 3000001;

        public const int MAX_PRICE_VALUE_COMMERCIAL = 50000001;

        public const int MAX_LEASE_PRICE_VALUE = 10001;

        public const int MAX_LIVING_AREA_IN_SQFT = 10001;

        public const int MAX_LOT_SIZE_IN_SQFT = 4356001;

        public const int MAX_BUILDING_SIZE_IN_SQFT = 100001;

        /// <summary>
        /// Static rather than const, so the year is read once when the class is first initialized
        /// and stays fixed for the rest of the process, even across a new year.
        /// </summary>
        public static int MAX_YEAR_BUILT = DateTime.UtcNow.Year;

        public const int MAX_UNITS_RESIDENTIAL = 11;

        public const int MAX_UNITS_COMMERCIAL = 251;


        /// <summary>
        /// Replaces the criteria's paging with the server's paging converted to an input model,
        /// carrying over item count and page indexes. A null response or null response paging
        /// throws.
        /// </summary>
        public static void UpdateFromSearchResponse(this PropertySearchCriteriaModel criteria, PropertySearchResponseView response)
        {
            criteria.Paging = ToPagingInputModel(response.Paging);
        }

        public static bool HasOwnerOrCommercialTenantNames(this PropertySearchCriteriaModel criteria)
        {
            return criteria.OwnerOrCommercialTenantNames != null && criteria.OwnerOrCommercialTenantNames.Any();
        }

        /// <summary>
        /// Only the first address detail entry is inspected; APNs or tax ids on later entries are
        /// ignored.
        /// </summary>
        public static bool HasApnsOrTaxIds(this PropertySearchCriteriaModel criteria)
        {
            return criteria.SearchArea?.AddressDetails != null
                    && criteria.SearchArea.AddressDetails.Any()
                    && criteria.SearchArea.AddressDetails.First().ApnsOrTaxIds != null
                    && criteria.SearchArea.AddressDetails.First().ApnsOrTaxIds.Any();
        }

        public static bool HasKeywords(this PropertySearchCriteriaModel criteria)
        {
            return criteria.Keywords != null && criteria.Keywords.Any();
        }

        /// <summary>
        /// Normalizes request criteria in place before a search. Later steps read values set by
        /// earlier ones (the transaction-type flags and status list feed the sold-not-listed and
        /// closed-date steps), so the order of the blocks matters.
        /// </summary>
        public static void Validate(this PropertySearchRequestArgs args)
        {
            var criteria = args.Criteria;
            // A null id is not greater than 0 under lifted comparison, so criteria without an id
            // are treated as new.
            var isExistingSearchCriteria = criteria.SearchCriteriaId > 0;

            if (criteria.PropertyMode == null || criteria.PropertyMode == PropertyMode.NotAssigned)
                criteria.PropertyMode = PropertyMode.Residential;

            // Transaction-type defaults are applied only to new criteria or when filters are being
            // reset, so a saved search keeps its stored choices.
            if (!isExistingSearchCriteria || args.ResetFilters)
            {
                // Null and false both count as unselected here; the defaults apply only when none
                // of the three types is selected.
                if (criteria.IncludeTransactionTypeForSale != true
                    && criteria.IncludeTransactionTypeForLease != true
                    && criteria.IncludeTransactionTypePublicRecord != true)
                {
                    // Searches by parcel id or owner/tenant name target public records; any other
                    // search gets for-sale and for-lease with the active, under-contract and
                    // pending statuses, replacing any status list already present.
                    if (criteria.HasApnsOrTaxIds() || criteria.HasOwnerOrCommercialTenantNames())
                    {
                        criteria.IncludeTransactionTypePublicRecord = true;
                    }
                    else
                    {
                        criteria.IncludeTransactionTypeForSale = criteria.IncludeTransactionTypeForLease = true;
                        criteria.ListingStatusDateRanges = new List<ListingStatusDateRange>
                        {
                            new ListingStatusDateRange {ListingStatus = ListingStatus.Active},
                            new ListingStatusDateRange {ListingStatus = ListingStatus.ActiveUnderContract},
                            new ListingStatusDateRange {ListingStatus = ListingStatus.Pending}
                        };
                    }

                    // Commercial mode always adds public records on top of either branch. For
                    // example, a commercial search with no ids ends with sale, lease and public
                    // record all true.
                    if (criteria.PropertyMode == PropertyMode.Commercial)
                    {
                        criteria.IncludeTransactionTypePublicRecord = true;
                    }
                }
            }

            // Selecting a Closed status on a for-sale search also turns on sold-not-listed. This
            // step only ever sets the flag to true and never clears it.
            if(criteria.IncludeTransactionTypeForSale == true && 
                criteria.ListingStatusDateRanges?.Exists(ls => ls.ListingStatus == ListingStatus.Closed) == true)
            {
                criteria.IncludeSoldNotListed = true;
            }

            // A null or empty distressed list means no choice was made, so all four statuses are
            // filled in, non-distressed included.
            if (criteria.IncludeDistressedStatuses == null || !criteria.IncludeDistressedStatuses.Any())
            {
                criteria.IncludeDistressedStatuses = new List<DistressedStatus>
                {
                    DistressedStatus.PreForeclosure,
                    DistressedStatus.Foreclosure,
                    DistressedStatus.Foreclosed,
                    DistressedStatus.NonDistressed
                };
            }
            // Only the first Closed entry is adjusted if several are present.
            var closedListingStatus = criteria.ListingStatusDateRanges?.FirstOrDefault(ls => ls.ListingStatus == ListingStatus.Closed);

            // An explicit date range on the Closed entry wins; the relative window applies only
            // when both dates are missing.
            if (args.FilterByRecentlyClosedDate && closedListingStatus != null)
            {
                if (!closedListingStatus.DateFrom.HasValue && !closedListingStatus.DateTo.HasValue)
                {
                    // The window is stored as a negative day offset into the past. For example, a
                    // configured 30 days, or the default when that is unset, gives `DaysFrom` =
                    // -30.
                    closedListingStatus.DaysFrom = (AuthContext.PropertyStatusDurationSettings.RecentlyClosedWithinDurationInDays ?? AuthContext.PropertyStatusDurationSettings.DefaultRecentlyClosedWithinDays) * -1;
                }
            }
            // Set on every call, whatever the caller passed.
            criteria.IsLotSizeConvertedToAcres = true;
        }

        /// <summary>
        /// Restarts paging at page 0 with the user's configured page size, dropping item count and
        /// last-page data from the old paging. The same instance is returned.
        /// </summary>
        public static PropertySearchCriteriaModel ForUpdatedFilters(PropertySearchCriteriaModel searchCriteria, bool isNewSearch = false)
        {
            searchCriteria.Paging = new PagingInputModel
            {
                CurrentPageIndex = 0,
                CurrentPageSize = AuthContext.Settings.SearchResultsPageSize
            };

            return searchCriteria;
        }

        /// <summary>
        /// Uses the criteria's current paging, which must be non-null.
        /// </summary>
        public static PropertySearchCriteriaModel ForNextPageOfResults(PropertySearchCriteriaModel searchCriteria)
        {
            return ForNextPageOfResults(searchCriteria, searchCriteria.Paging);
        }

        /// <summary>
        /// Moves one page forward but never past `LastPageIndex`. For example, index 4 with last
        /// index 4 stays 4. The new paging keeps only index and size, so the next server response
        /// must supply the counts again.
        /// </summary>
        public static PropertySearchCriteriaModel ForNextPageOfResults(this PropertySearchCriteriaModel searchCriteria, PagingInputModel paging)
        {
            var pageSize = paging.CurrentPageSize;
            var pageIndex = paging.CurrentPageIndex + 1;
            if (pageIndex > paging.LastPageIndex)
                pageIndex = paging.LastPageIndex;

            searchCriteria.Paging = new PagingInputModel
            {
                CurrentPageIndex = pageIndex,
                CurrentPageSize = pageSize
            };

            return searchCriteria;
        }

        /// <summary>
        /// `ShowNextPage` is false once the current index equals the last index, which is exactly
        /// where `ForNextPageOfResults` stops advancing.
        /// </summary>
        public static PagingViewModel ToPagingViewModel(this PagingInputModel model)
        {
            return new PagingViewModel
            {
                CurrentPageSize = model.CurrentPageSize,
                CurrentPageIndex = model.CurrentPageIndex,
                ItemsCount = model.ItemsCount,
                ShowNextPage = model.CurrentPageIndex != model.LastPageIndex,
                LastPageIndex = model.LastPageIndex,
                NextPageIndex = model.NextPageIndex
            };
        }

        /// <summary>
        /// `ShowNextPage` has no counterpart in the input model and is dropped; it is recomputed by
        /// `ToPagingViewModel`.
        /// </summary>
        public static PagingInputModel ToPagingInputModel(this PagingViewModel model)
        {
            return new PagingInputModel
            {
                CurrentPageSize = model.CurrentPageSize,
                CurrentPageIndex = model.CurrentPageIndex,
                ItemsCount = model.ItemsCount,
                LastPageIndex = model.LastPageIndex,
                NextPageIndex = model.NextPageIndex
            };
        }

        /// <summary>
        /// Builds the results caption. With no loaded items, it reports off-market properties if
        /// any exist, or "No Results" otherwise.
        /// </summary>
        public static string Format(this PagingViewModel paging, int actualCount, int? totalCount = null, int offMarketCount = 0)
        {
            if (actualCount == 0)
            {
                if (offMarketCount != 0)
                    return $"Showing {offMarketCount} off market properties";

                return "No Results";
            }

            // The total falls back from the explicit value, to the paging's item count, to the
            // number actually loaded.
            totalCount = totalCount ?? paging.ItemsCount ?? actualCount;

            var format = "Showing {0} of {1}";
            // Large totals are shown rounded down to a multiple of the page size with a "+". This
            // applies when the total is over 100 and at least two more pages remain from the
            // current one. For example, index 0, size 50, total 237: (0+2)*50 = 100 <= 237, so the
            // total becomes floor(237/50)*50 = 200 and the text is "Showing 50 of 200+".
            if (totalCount > 100 &&
                (paging.CurrentPageIndex + 2) * paging.CurrentPageSize <= totalCount)
            {
                format += "+";
                totalCount = (int)Math.Floor((double)totalCount.Value / paging.CurrentPageSize) * paging.CurrentPageSize;
            }

            // Keeps the shown total from dropping below the loaded count, which rounding or a
            // stale item count could otherwise cause.
            totalCount = Math.Max(actualCount, totalCount.Value);

            // "N0" adds the current culture's digit grouping, such as 1,200.
            return string.Format(format, actualCount.ToString("N0"), totalCount.Value.ToString("N0"));
        }

        /// <summary>
        /// Combines only page size and page index with the usual 17/23 scheme, so pagings that
        /// differ only in counts or last index hash alike.
        /// </summary>
        public static int HashCode(this PagingInputModel paging)
        {
            var hashCodeBuilder = 17;
            hashCodeBuilder = hashCodeBuilder * 23 + paging.CurrentPageSize.GetHashCode();
            hashCodeBuilder = hashCodeBuilder * 23 + paging.CurrentPageIndex.GetHashCode();
            return hashCodeBuilder;
        }

        /// <summary>
        /// Applies the column's default direction, not any direction the user chose before.
        /// </summary>
        public static SortingModel ToSortingModel(this SortColumnViewModel option)
        {
            return new SortingModel
            {
                CurrentSortColumnId = option.SortColumnId,
                CurrentSortDirection = option.DefaultSortDirection
            };
        }

        /// <summary>
        /// Constructs a PropertySearchCriteria with default parameters
        /// Leverages the user settings defined in the Authcontext
        /// </summary>
        /// <param name="searchType">Optional search type</param>
        /// <returns>A new PropertySearchCriteriaModel instance with default params </returns>
        public static PropertySearchCriteriaModel Default(SearchType? searchType = null)
        {
            // A null search type becomes Map in the overload below.
            return Default(AuthContext.PropertyMode, searchType);
        }

        /// <summary>
        /// Constructs a PropertySearchCriteria with default parameters
        /// Leverages the user settings defined in the Authcontext
        /// </summary>
        /// <param name="propertyMode">The property mode</param>
        /// <param name="searchType">Optional search type</param>
        /// <returns>A new PropertySearchCriteriaModel instance with default params </returns>
        public static PropertySearchCriteriaModel Default(PropertyMode propertyMode, SearchType? searchType = null)
        {
            var settings = AuthContext.Settings;

            // Uses the same active, under-contract and pending status set that `Validate` applies
            // to new criteria.
            var defaultCriteria = new PropertySearchCriteriaModel
            {
                PropertyMode = propertyMode,
                CriteriaType = CriteriaType.AdHocSearch,
                SearchType = searchType ?? SearchType.Map,
                Paging = new PagingInputModel
                {
                    CurrentPageIndex = 0,
                    CurrentPageSize = settings.SearchResultsPageSize
                },
                IncludeTransactionTypeForSale = true,
                IncludeTransactionTypeForLease = true,
                ListingStatusDateRanges = new List<ListingStatusDateRange>
                {
                    new ListingStatusDateRange {ListingStatus = ListingStatus.Active },
                    new ListingStatusDateRange {ListingStatus = ListingStatus.ActiveUnderContract },
                    new ListingStatusDateRange {ListingStatus = ListingStatus.Pending }
                },
                IgnoreMapBoundingBox = true
            };

            // Sorting is set only when both the column and the direction are configured; otherwise
            // the model's own default is left in place.
            if (settings.PropertySearchResultsSortColumnId != null && settings.PropertySearchResultsSortDirection != null)
            {
                defaultCriteria.Sorting = new SortingModel
                {
                    CurrentSortColumnId = settings.PropertySearchResultsSortColumnId.Value,
                    CurrentSortDirection = settings.PropertySearchResultsSortDirection.Value
                };
            }

            return defaultCriteria;
        }


        /// <summary>
        /// Instance-call syntax `criteria.Equals(x)` binds to `object.Equals`, never to this
        /// method, so it runs only when called as `PropertySearchCriteriaUtilities.Equals(...)`. A
        /// subclass instance is never equal because the runtime types must match exactly.
        /// </summary>
        public static bool Equals(this PropertySearchCriteriaModel criteria, object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(criteria, obj)) return true;
            if (obj.GetType() != criteria.GetType()) return false;
            return PropertySearchCriteriaUtilities.Equals(criteria, (PropertySearchCriteriaModel)obj);
        }

        /// <summary>
        /// `toCompare` must be non-null. Paging, sorting, search area and keywords are not
        /// compared, so criteria differing only in those count as equal.
        /// </summary>
        public static bool Equals(this PropertySearchCriteriaModel criteria, PropertySearchCriteriaModel toCompare)
        {
            var baseCriteriaPropertiesAreEqual = toCompare.SearchCriteriaId == criteria.SearchCriteriaId &&
                                                 toCompare.PropertyMode == criteria.PropertyMode &&
                                                 toCompare.AsUnambiguousString == criteria.AsUnambiguousString &&
                                                 toCompare.CriteriaType == criteria.CriteriaType &&
                                                 toCompare.SearchName == criteria.SearchName &&
                                                 toCompare.SearchType == criteria.SearchType &&
                                                 toCompare.IncludeTransactionTypePublicRecord == criteria.IncludeTransactionTypePublicRecord &&
                                                 toCompare.IncludeTransactionTypeForSale == criteria.IncludeTransactionTypeForSale &&
                                                 toCompare.IncludeTransactionTypeForLease == criteria.IncludeTransactionTypeForLease &&
                                                 toCompare.IncludeSoldNotListed == criteria.IncludeSoldNotListed &&
                                                 toCompare.ChangedListPriceDaysFrom == criteria.ChangedListPriceDaysFrom &&
                                                 toCompare.ChangedListPriceDaysTo == criteria.ChangedListPriceDaysTo &&
                                                 toCompare.PriceFrom == criteria.PriceFrom &&
                                                 toCompare.PriceTo == criteria.PriceTo &&
                                                 toCompare.PricePerUnitType == criteria.PricePerUnitType &&
                                                 toCompare.LeasePriceFrom == criteria.LeasePriceFrom &&
                                                 toCompare.LeasePriceTo == criteria.LeasePriceTo &&
                                                 toCompare.LeasePricePerUnitType == criteria.LeasePricePerUnitType &&
                                                 toCompare.BedroomsFrom == criteria.BedroomsFrom &&
                                                 toCompare.BedroomsTo == criteria.BedroomsTo &&
                                                 toCompare.BathroomsFrom == criteria.BathroomsFrom &&
                                                 toCompare.BathroomsTo == criteria.BathroomsTo &&
                                                 toCompare.LivingAreaInSqFtFrom == criteria.LivingAreaInSqFtFrom &&
                                                 toCompare.LivingAreaInSqFtTo == criteria.LivingAreaInSqFtTo &&
                                                 toCompare.BuildingSizeInSqFtFrom == criteria.BuildingSizeInSqFtFrom &&
                                                 toCompare.BuildingSizeInSqFtTo == criteria.BuildingSizeInSqFtTo &&
                                                 toCompare.LeasableSizeInSqFtFrom == criteria.LeasableSizeInSqFtFrom &&
                                                 toCompare.LeasableSizeInSqFtTo == criteria.LeasableSizeInSqFtTo &&
                                                 toCompare.LotSizeInSqFtFrom == criteria.LotSizeInSqFtFrom &&
                                                 toCompare.LotSizeInSqFtTo == criteria.LotSizeInSqFtTo &&
                                                 toCompare.IsLotSizeConvertedToAcres == criteria.IsLotSizeConvertedToAcres &&
                                                 toCompare.UnitsFrom == criteria.UnitsFrom &&
                                                 toCompare.UnitsTo == criteria.UnitsTo &&
                                                 toCompare.DistressedRecordingDaysFrom == criteria.DistressedRecordingDaysFrom &&
                                                 toCompare.DistressedRecordingDaysTo == criteria.DistressedRecordingDaysTo &&
                                                 toCompare.IncludeOnlyOpenHouses == criteria.IncludeOnlyOpenHouses &&
                                                 toCompare.OpenHouseDaysFrom == criteria.OpenHouseDaysFrom &&
                                                 toCompare.OpenHouseDaysTo == criteria.OpenHouseDaysTo &&
                                                 toCompare.Zoning == criteria.Zoning &&
                                                 toCompare.IncludeOnlyOwnerOccupied == criteria.IncludeOnlyOwnerOccupied &&
                                                 toCompare.IncludeOnlyAbsenteeOwner == criteria.IncludeOnlyAbsenteeOwner &&
                                                 toCompare.YearBuiltFrom == criteria.YearBuiltFrom &&
                                                 toCompare.YearBuiltTo == criteria.YearBuiltTo &&
                                                 toCompare.OwnedSinceYearsFrom == criteria.OwnedSinceYearsFrom &&
                                                 toCompare.OwnedSinceYearsTo == criteria.OwnedSinceYearsTo;

            // Each list check treats the same reference (including both null) as equal and one
            // null as unequal. Two non-null lists are compared after sorting, so order is ignored
            // but duplicate counts matter. For example, [3,1] equals [1,3], but [1,1,3] does not
            // equal [1,3], and an empty list does not equal null.
            var propertyTypeIdsAreEqual = toCompare.PropertyTypeIds == criteria.PropertyTypeIds;
            if (!propertyTypeIdsAreEqual && criteria.PropertyTypeIds != null && toCompare.PropertyTypeIds != null)
                propertyTypeIdsAreEqual = toCompare.PropertyTypeIds.OrderBy(x => x).SequenceEqual(criteria.PropertyTypeIds.OrderBy(x => x));

            // Only the statuses are compared; the date ranges and day offsets on each entry are
            // ignored.
            var listingStatusDateRangesAreEqual = toCompare.ListingStatusDateRanges == criteria.ListingStatusDateRanges;
            if (!listingStatusDateRangesAreEqual && criteria.ListingStatusDateRanges != null && toCompare.ListingStatusDateRanges != null)
                listingStatusDateRangesAreEqual = toCompare.ListingStatusDateRanges.Select(x => x.ListingStatus).OrderBy(x => x).SequenceEqual(criteria.ListingStatusDateRanges.Select(x => x.ListingStatus).OrderBy(x => x));

            var includeDistressedStatusesAreEqual = toCompare.IncludeDistressedStatuses == criteria.IncludeDistressedStatuses;
            if (!includeDistressedStatusesAreEqual && criteria.IncludeDistressedStatuses != null && toCompare.IncludeDistressedStatuses != null)
                includeDistressedStatusesAreEqual = toCompare.IncludeDistressedStatuses.OrderBy(x => x).SequenceEqual(criteria.IncludeDistressedStatuses.OrderBy(x => x));

            var landUseCodesAreEqual = toCompare.LandUseCodes == criteria.LandUseCodes;
            if (!landUseCodesAreEqual && criteria.LandUseCodes != null && toCompare.LandUseCodes != null)
                landUseCodesAreEqual = toCompare.LandUseCodes.OrderBy(x => x).SequenceEqual(criteria.LandUseCodes.OrderBy(x => x));

            var ownerOrCommercialTenantNamesAreEqual = toCompare.OwnerOrCommercialTenantNames == criteria.OwnerOrCommercialTenantNames;
            if (!ownerOrCommercialTenantNamesAreEqual && criteria.OwnerOrCommercialTenantNames != null && toCompare.OwnerOrCommercialTenantNames != null)
                ownerOrCommercialTenantNamesAreEqual = toCompare.OwnerOrCommercialTenantNames.OrderBy(x => x).SequenceEqual(criteria.OwnerOrCommercialTenantNames.OrderBy(x => x));

            // Non-short-circuit `&` is safe here because every operand is an already computed
            // bool.
            return baseCriteriaPropertiesAreEqual &
                   propertyTypeIdsAreEqual &
                   listingStatusDateRangesAreEqual &
                   includeDistressedStatusesAreEqual &
                   landUseCodesAreEqual &
                   ownerOrCommercialTenantNamesAreEqual;
        }

        /// <summary>
        /// Hashes only the id, with null giving 0. Criteria that `Equals` treats as equal share an
        /// id, so they always hash alike.
        /// </summary>
        public static int HashCode(this PropertySearchCriteriaModel criteria)
        {
            return criteria.SearchCriteriaId == null ? 0 : criteria.SearchCriteriaId.GetHashCode();
        }
    }
}
