/*
 * Runs a property search and reports it. SearchForPropertiesAsync validates the request arguments
 * and sends an analytics event built by LogAnalytics. When asked, it saves the criteria through
 * the data SDK and carries on with the saved copy. It then logs a recent search and fetches
 * results by the criteria's SearchCriteriaId. Saving has to come before the fetch, because the
 * fetch reads that id; an unsaved request must already carry one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Shared
{
	/// <summary>
	/// Stateless helpers; every call gets what it needs through its arguments or the service
	/// locator.
	/// </summary>
	public static class PropertySearchUtilities
	{
		#region SearchForPropertiesAsync

		/// <summary>
		/// Returns null when saving fails or no results come back, and otherwise pairs the current
		/// criteria with the results. Analytics is logged before any network call, so a search that
		/// later fails is still counted.
		/// </summary>
		public static async Task<PropertySearchResponseView> SearchForPropertiesAsync(PropertySearchRequestArgs args, CancellationToken cancelToken = default)
		{
			PropertySearchCriteriaModel criteria = args.Criteria;

			// Validation runs first, so an invalid request stops here before analytics, saving or
			// fetching.
			PropertySearchCriteriaUtilities.Validate(args);

			LogAnalytics($"{criteria.PropertyMode!.ToString()} Properties Searched", criteria, criteria.AsUnambiguousString);

			PropertySearchViewModel searchResults;

			if (args.SaveCriteria) {
				SaveSearchCriteriaViewModel saveResult = await DataSdk.PropertySearches.SaveSearchCriteriaAsync(criteria, args.IncludeSearchArea, args.ResetFilters, args.PlaceId, args.SearchAreaId, cancelToken);

				if (saveResult == null) {
					return null;
				}

				// Both the caller's args and the local variable take the saved criteria, so the
				// recent-search log and the fetch below see the same object and its
				// server-assigned SearchCriteriaId.
				args.Criteria = criteria = saveResult.Criteria;
			}

			await LogRecentSearchAsync(args.Criteria, args.RecentSearchLocation, args.RecentSearchDescription);

			// The cast of the nullable id throws InvalidOperationException if no SearchCriteriaId
			// is set, which can happen when SaveCriteria is false.
			searchResults = await DataSdk.PropertySearches.GetSearchResultsAsync((long) criteria.SearchCriteriaId!, default, cancelToken);

			if (searchResults != null) {
				// Writes the server's paging back into the criteria that is returned, so the next
				// request can go on from where this page ended.
				criteria.Paging = PropertySearchCriteriaUtilities.ToPagingInputModel(searchResults.Paging);
			}

			return searchResults != null ? new(criteria, searchResults) : null;
		}

		/// <summary>
		/// Records the search in the recent list either by an explicit location or by a user-drawn
		/// circle, in that order of precedence. If neither is present, nothing is logged.
		/// </summary>
		private static async Task LogRecentSearchAsync(PropertySearchCriteriaModel criteria, LocationModel recentSearchLocation, string recentSearchDescription)
		{
			SearchAreaModel searchArea = criteria.SearchArea;
			// Only the first address detail of type UserDefinedCircle is used, and the
			// null-conditional chain gives null when there is no search area or no details.
			AddressDetailModel circleDetails = searchArea?.AddressDetails?.FirstOrDefault(ad => ad.AddressDetailAddressType == AddressType.UserDefinedCircle);

			CancellationTokenSource cancelSource = new CancellationTokenSource();
			
			// Log the search as a recent search
			if (recentSearchLocation != null) {
				// A null or empty description leaves whatever Description the location already
				// had.
				if (!String.IsNullOrEmpty(recentSearchDescription)) {
					recentSearchLocation.Description = CleanUpRecentSearchDescription(recentSearchDescription);
				}
				
				await DataSdk.Recent.LogSearchByLocationAsync(criteria.PropertyMode!.Value, criteria.SearchType!.Value, recentSearchLocation, criteria.SearchCriteriaId, cancelSource.Token);
			} else if (circleDetails != null) {
				// The fallback to AsUnambiguousString applies only when the description is null,
				// because CleanUpRecentSearchDescription returns null only for null input; an
				// empty string stays empty.
				await DataSdk.Recent.LogSearchByRadiusAsync(criteria.PropertyMode!.Value, criteria.SearchType!.Value, circleDetails.AddressDetailCentroid!.Latitude, circleDetails.AddressDetailCentroid.Longitude, circleDetails.RadiusInMiles!.Value, CleanUpRecentSearchDescription(recentSearchDescription) ?? criteria.AsUnambiguousString, criteria.SearchCriteriaId, cancelSource.Token);
			}
		}

		/// <summary>
		/// Shortens a display description by removing fixed substrings in order. For example,
		/// "Residential Properties within 5 miles of me:" becomes "Residential within 5 miles of
		/// me:", then "Residential within 5mi of me:", then "Residential within 5mi:", and finally
		/// "Residential within 5mi".
		/// </summary>
		private static string CleanUpRecentSearchDescription(string recentSearchDescription)
			=> recentSearchDescription?
				.Replace(" Properties", "")
				.Replace(" miles", "mi")
				.Replace(" of me", "")
				.Replace(":", "");

		#endregion
		#region Analytics

		/// <summary>
		/// Flattens the criteria into string attributes and sends them as one analytics event named
		/// by action. Unset numeric or boolean filters map to empty strings. The listing-status and
		/// distressed-status entries are null when their source list is null, because of the
		/// null-conditional call.
		/// </summary>
		public static void LogAnalytics(string action, PropertySearchCriteriaModel criteria, string originalQuery = null)
		{
			// Every key here must differ from the keys added in the switch below, since
			// Dictionary.Add throws ArgumentException on a duplicate key.
			Dictionary<string, string> attributes = new() {
				{ "Type", criteria.SearchType.ToString() },
				{ "Original Query", originalQuery ?? "" },
				{ "APNs or Tax Ids", PropertySearchCriteriaUtilities.HasApnsOrTaxIds(criteria) ? String.Join(", ", criteria.SearchArea.AddressDetails.First().ApnsOrTaxIds) : "" },
				{ "Include Transaction Type Public Records", criteria.IncludeTransactionTypePublicRecord.ToString() },
				{ "Include Transaction Type For Sale", criteria.IncludeTransactionTypeForSale.ToString() },
				{ "Include Transaction Type For Lease", criteria.IncludeTransactionTypeForLease.ToString() },
				{ "Include Listing Status Public Record", criteria.ListingStatusDateRanges?.Exists(ldr => ldr.ListingStatus == ListingStatus.PublicRecord).ToString() },
				{ "Include Listing Status Active", criteria.ListingStatusDateRanges?.Exists(ldr => ldr.ListingStatus == ListingStatus.Active).ToString() },
				{ "Include Listing Status Active Under Contract", criteria.ListingStatusDateRanges?.Exists(ldr => ldr.ListingStatus == ListingStatus.ActiveUnderContract).ToString() },
				{ "Include Listing Status Pending", criteria.ListingStatusDateRanges?.Exists(ldr => ldr.ListingStatus == ListingStatus.Pending).ToString() },
				{ "Include Listing Status Closed", criteria.ListingStatusDateRanges?.Exists(ldr => ldr.ListingStatus == ListingStatus.Closed).ToString() },
				{ "Include Listing Status Hold", criteria.ListingStatusDateRanges?.Exists(ldr => ldr.ListingStatus == ListingStatus.Hold).ToString() },
				{ "Include Listing Status Withdrawn", criteria.ListingStatusDateRanges?.Exists(ldr => ldr.ListingStatus == ListingStatus.Withdrawn).ToString() },
				{ "Include Listing Status Canceled", criteria.ListingStatusDateRanges?.Exists(ldr => ldr.ListingStatus == ListingStatus.Canceled).ToString() },
				{ "Include Listing Status Expired", criteria.ListingStatusDateRanges?.Exists(ldr => ldr.ListingStatus == ListingStatus.Expired).ToString() },
				{ "Include Sold Not Listed", criteria.IncludeSoldNotListed.ToString() },
				{ "Price From", criteria.PriceFrom != null ? ((decimal)criteria.PriceFrom).ToString("C") : "" },
				{ "Price To", criteria.PriceTo != null ? ((decimal)criteria.PriceTo).ToString("C") : "" },
				{ "Price Per Unit Type", criteria.PricePerUnitType != null ? ((PricePerUnitType)criteria.PricePerUnitType).ToString() : "" },
				{ "Lease Price From", criteria.LeasePriceFrom != null ? ((decimal)criteria.LeasePriceFrom).ToString("C") : "" },
				{ "Lease Price To", criteria.LeasePriceTo != null ? ((decimal)criteria.LeasePriceTo).ToString("C") : "" },
				{ "Lease Price Per Unit Type", criteria.LeasePricePerUnitType != null ? ((LeasePricePerUnitType)criteria.LeasePricePerUnitType).ToString() : "" },
				{ "Lot Size From", criteria.LotSizeInSqFtFrom != null ? criteria.LotSizeInSqFtFrom + (criteria.IsLotSizeConvertedToAcres == true ? " acres" : " sqft") : "" },
				{ "Lot Size To", criteria.LotSizeInSqFtTo != null ? criteria.LotSizeInSqFtTo + (criteria.IsLotSizeConvertedToAcres == true ? " acres" : " sqft") : "" },
				{ "Units From", criteria.UnitsFrom != null ? ((int)criteria.UnitsFrom).ToString() : "" },
				{ "Units To", criteria.UnitsTo != null ? ((int)criteria.UnitsTo).ToString() : "" },
				{ "Include Distressed PreForeclosure", criteria.IncludeDistressedStatuses?.Contains(DistressedStatus.PreForeclosure).ToString() },
				{ "Include Distressed Foreclosure", criteria.IncludeDistressedStatuses?.Contains(DistressedStatus.Foreclosure).ToString() },
				{ "Include Distressed Foreclosed", criteria.IncludeDistressedStatuses?.Contains(DistressedStatus.Foreclosed).ToString() },
				{ "Include Only Open Houses", criteria.IncludeOnlyOpenHouses != null ? ((bool)criteria.IncludeOnlyOpenHouses).ToString() : "" },
				{ "Owner or Commercial Tenant Names", criteria.OwnerOrCommercialTenantNames?.Any() == true ? criteria.OwnerOrCommercialTenantNames.Join(", ") : "" },
				{ "Include Only Owner Occupied", criteria.IncludeOnlyOwnerOccupied != null ? ((bool)criteria.IncludeOnlyOwnerOccupied).ToString() : "" },
				{ "Include Only Absentee Owner", criteria.IncludeOnlyAbsenteeOwner != null ? ((bool)criteria.IncludeOnlyAbsenteeOwner).ToString() : "" },
				{ "Year Built From", criteria.YearBuiltFrom != null ? criteria.YearBuiltFrom.ToString() : "" },
				{ "Year Built To", criteria.YearBuiltTo != null ? criteria.YearBuiltTo.ToString() : "" },
				{ "Keywords", PropertySearchCriteriaUtilities.HasKeywords(criteria) ? String.Join(", ", criteria.Keywords) : "" }
			};

			// A null PropertyMode falls to the default branch, so it gets the commercial-style
			// attributes.
			switch (criteria.PropertyMode) {
				case PropertyMode.Residential: {
					// Each label gets "True" or "False" depending on whether its id is in the
					// selected list. When no list is set, the labels are left out entirely rather
					// than reported as False.
					if (criteria.PropertyTypeIds != null) {
						attributes.Add("Single Family", $"{criteria.PropertyTypeIds.Contains(1)}");
						attributes.Add("Condo / Townhouse / Apt", $"{criteria.PropertyTypeIds.Contains(5)}");
						attributes.Add("Multi Family", $"{criteria.PropertyTypeIds.Contains(15)}");
						attributes.Add("Farm / Ranch", $"{criteria.PropertyTypeIds.Contains(3)}");
						attributes.Add("Mobile / Manufactured", $"{criteria.PropertyTypeIds.Contains(4)}");
						attributes.Add("CoOp", $"{criteria.PropertyTypeIds.Contains(6)}");
						attributes.Add("Lot / Land", $"{criteria.PropertyTypeIds.Contains(7)}");
						attributes.Add("Other", $"{criteria.PropertyTypeIds.Contains(8)}");
					}

					attributes.Add("Bedrooms From", criteria.BedroomsFrom != null ? criteria.BedroomsFrom.ToString() : "");
					attributes.Add("Bedrooms To", criteria.BedroomsTo != null ? criteria.BedroomsTo.ToString() : "");
					attributes.Add("Bathrooms From", criteria.BathroomsFrom != null ? criteria.BathroomsFrom.ToString() : "");
					attributes.Add("Bathrooms To", criteria.BathroomsTo != null ? criteria.BathroomsTo.ToString() : "");
					attributes.Add("Living Area From", criteria.LivingAreaInSqFtFrom != null ? criteria.LivingAreaInSqFtFrom + " sqft" : "");
					attributes.Add("Living Area High", criteria.LivingAreaInSqFtTo != null ? criteria.LivingAreaInSqFtTo + " sqft" : "");

					break;
				}
				default: {
					if (criteria.PropertyTypeIds != null) {
						attributes.Add("Commercial", $"{criteria.PropertyTypeIds.Contains(9)}");
						attributes.Add("Healthcare", $"{criteria.PropertyTypeIds.Contains(17)}");
						attributes.Add("Hotel / Motel", $"{criteria.PropertyTypeIds.Contains(18)}");
						attributes.Add("Industrial", $"{criteria.PropertyTypeIds.Contains(16)}");
						attributes.Add("Land", $"{criteria.PropertyTypeIds.Contains(14)}");
						// "Multi Family" also appears in the residential branch; that is fine
						// because only one branch runs per call.
						attributes.Add("Multi Family", $"{criteria.PropertyTypeIds.Contains(15)}");
						attributes.Add("Office", $"{criteria.PropertyTypeIds.Contains(10)}");
						attributes.Add("Restaurant / Bar", $"{criteria.PropertyTypeIds.Contains(11)}");
						attributes.Add("Retail", $"{criteria.PropertyTypeIds.Contains(13)}");
						attributes.Add("Shopping Center", $"{criteria.PropertyTypeIds.Contains(12)}");
						attributes.Add("Special Purpose", $"{criteria.PropertyTypeIds.Contains(19)}");
					}

					attributes.Add("Building Size From", criteria.BuildingSizeInSqFtFrom != null ? criteria.BuildingSizeInSqFtFrom + " sqft" : "");
					attributes.Add("Building Size To", criteria.BuildingSizeInSqFtTo != null ? criteria.BuildingSizeInSqFtTo + " sqft" : "");
					attributes.Add("Leasable Size From", criteria.LeasableSizeInSqFtFrom != null ? criteria.LeasableSizeInSqFtFrom + " sqft" : "");
					attributes.Add("Leasable Size To", criteria.LeasableSizeInSqFtTo != null ? criteria.LeasableSizeInSqFtTo + " sqft" : "");

					attributes.Add("Zoning", criteria.Zoning ?? "");
					// Land use codes, like the owner names above, are joined only when the list
					// has at least one entry; otherwise the value is an empty string.
					attributes.Add("Land Use Codes", criteria.LandUseCodes?.Any() == true ? criteria.LandUseCodes.Join(", ") : "");
					attributes.Add("Owned Since Years From", criteria.OwnedSinceYearsFrom != null ? criteria.OwnedSinceYearsFrom.ToString() : "");
					attributes.Add("Owned Since Years To", criteria.OwnedSinceYearsTo != null ? criteria.OwnedSinceYearsTo.ToString() : "");

					break;
				}
			}

			// The analytics service is fetched from the service locator at call time, so it must
			// be registered before any search runs.
			IAnalyticsService analyticsService = ServiceLocator.Get<IAnalyticsService>();

			analyticsService.Event(new AnalyticsEvent { Action = action, Attributes = attributes }, true);
		}

		#endregion
	}
}
