using ZENDENIX.Mobile.Shared.Sdk;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ZENDENIX.Mobile.Shared
{
    /// <summary>
    /// A utility class for construcing populated PropertySearchCriteriaModel instances given 
    /// partial information--i.e. a user query for a location, a search radius, or a search area.
    /// </summary>
    public static class PropertySearchCriteriaBuilder
    {
        /// <summary>
        /// Builds criteria to search for a user query.
        /// </summary>
        /// <param name="userQuery">The user query.</param>
        /// <param name="applyUserDefaults">if set to <c>true</c>, apply user defaults.</param>
        /// <returns>PropertySearchCriteriaModel.</returns>
        public static PropertySearchCriteriaModel BuildForUserQuery(string userQuery, bool applyUserDefaults = true)
        {
            var criteria = GetDefaultCriteria(applyUserDefaults);
            // SearchArea is replaced outright, and only UserQuery is set, so SearchAreaType keeps
            // its default value.
            criteria.SearchArea = new SearchAreaModel
            {
                UserQuery = userQuery,
            };
            return criteria;
        }

        /// <summary>
        /// Builds criteria to search within a given radius.
        /// </summary>
        /// <param name="center">The center location.</param>
        /// <param name="criteria">The original search criteria if this is a re-executed search.</param>
        /// <param name="radiusInMiles">The radius in miles.</param>
        /// <param name="applyUserDefaults">if set to <c>true</c>, apply user defaults.</param>
        /// <returns>PropertySearchCriteriaModel.</returns>
        public static PropertySearchCriteriaModel BuildForSearchByRadius(
            GeoPointModel center,
            PropertySearchCriteriaModel criteria = null,
            decimal? radiusInMiles = null,
            bool applyUserDefaults = true)
        {
            // Without a saved SearchCriteriaId the criteria are built fresh from defaults. With
            // one, the caller's criteria object is changed in place: its filters are kept, only
            // SearchArea is replaced, and applyUserDefaults is ignored.
            if (criteria is null || !criteria.SearchCriteriaId.HasValue)
            {
                return ForSearchByRadius(center, radiusInMiles, applyUserDefaults);
            }

            return ForReexecutedSearchByRadius(center, criteria, radiusInMiles);
        }

        /// <summary>
        /// Builds criteria to search within a given Ambient Search Indicator.
        /// </summary>
        /// <param name="location">The location.</param>
        /// <param name="searchType">The search type.</param>
        /// <param name="radiusInMiles">The radius in miles.</param>
        /// <returns>PropertySearchCriteriaModel.</returns>
        /// <exception cref="System.NotSupportedException">The search type is not supported</exception>
        public static PropertySearchCriteriaModel ForSearchByAmbientSearchIndicatorType(
            GeoPointModel location,
            AmbientEnums.AmbientSearchIndicatorType searchType,
            decimal? radiusInMiles = null)
        {
            // All settings are read up front, but searchDurations is only used by the New and
            // RecentlyClosed cases.
            var userSettings = AuthContext.Settings;
            var searchDurations = AuthContext.PropertyStatusDurationSettings;
            var customSearchSettings = SearchCriteriaSettings.Get();

            radiusInMiles = radiusInMiles ?? userSettings.SearchRadiusInMiles;
            // User defaults are off, so saved search settings do not set the filters. Only their
            // property types are copied in below, and each case sets its own transaction types.
            var criteria = ForSearchByRadius(location, radiusInMiles, applyUserDefaults: false);

            // Reset Transaction Types
            criteria.IncludeTransactionTypeForSale = criteria.IncludeTransactionTypeForLease = criteria.IncludeTransactionTypePublicRecord = false;

            // Runs after all three transaction types are cleared; every case below turns on just
            // the ones it needs.
            customSearchSettings.CopyPropertyTypesToCriteria(criteria);

            switch (searchType)
            {
                case AmbientEnums.AmbientSearchIndicatorType.ForSale:
                    {
                        criteria.IncludeTransactionTypeForSale = true;
                        // Replaces any default status ranges with these two; no DaysFrom is set on
                        // either.
                        criteria.ListingStatusDateRanges = new List<ListingStatusDateRange>()
                        {
                            new ListingStatusDateRange { ListingStatus = ListingStatus.Active},
                            new ListingStatusDateRange { ListingStatus = ListingStatus.ActiveUnderContract}
                        };
                        break;
                    }
                case AmbientEnums.AmbientSearchIndicatorType.ForLease:
                    {
                        criteria.IncludeTransactionTypeForLease = true;
                        criteria.ListingStatusDateRanges = new List<ListingStatusDateRange>()
                        {
                            new ListingStatusDateRange { ListingStatus = ListingStatus.Active},
                            new ListingStatusDateRange { ListingStatus = ListingStatus.ActiveUnderContract}
                        };
                        break;
                    }
                case AmbientEnums.AmbientSearchIndicatorType.NewForSale:
                    {
                        criteria.IncludeTransactionTypeForSale = true;
                        // The user's duration wins over the default and is negated. For example, a
                        // null user value and a default of 14 give DaysFrom = -14.
                        criteria.ListingStatusDateRanges = new List<ListingStatusDateRange>()
                        {
                            new ListingStatusDateRange { ListingStatus = ListingStatus.Active,
                                DaysFrom = (searchDurations.ActiveNewWithinDurationInDays
                                    ?? searchDurations.DefaultActiveNewWithinDurationInDays) * -1},
                        };
                        break;
                    }
                case AmbientEnums.AmbientSearchIndicatorType.NewForLease:
                    {
                        criteria.IncludeTransactionTypeForLease = true;
                        // Same duration rule as NewForSale, but for lease listings.
                        criteria.ListingStatusDateRanges = new List<ListingStatusDateRange>()
                        {
                            new ListingStatusDateRange { ListingStatus = ListingStatus.Active,
                                DaysFrom = (searchDurations.ActiveNewWithinDurationInDays
                                    ?? searchDurations.DefaultActiveNewWithinDurationInDays) * -1},
                        };
                        break;
                    }
                case AmbientEnums.AmbientSearchIndicatorType.OpenHouse:
                    {
                        // Covers both sale and lease. The window is fixed at days 0 to 30 and does
                        // not use the user's durations.
                        criteria.IncludeTransactionTypeForSale = criteria.IncludeTransactionTypeForLease = true;
                        criteria.IncludeOnlyOpenHouses = true;
                        criteria.OpenHouseDaysFrom = 0;
                        criteria.OpenHouseDaysTo = 30;
                        break;
                    }
                case AmbientEnums.AmbientSearchIndicatorType.RecentlyClosed:
                    {
                        // All three transaction types are on, so public records are searched along
                        // with listings.
                        criteria.IncludeTransactionTypeForSale = criteria.IncludeTransactionTypeForLease = criteria.IncludeTransactionTypePublicRecord = true;
                        criteria.ListingStatusDateRanges = new List<ListingStatusDateRange>()
                        {
                            new ListingStatusDateRange { ListingStatus = ListingStatus.Closed,
                                DaysFrom = (searchDurations.RecentlyClosedWithinDurationInDays
                                    ?? searchDurations.DefaultRecentlyClosedWithinDays) * -1},
                        };
                        break;
                    }
                case AmbientEnums.AmbientSearchIndicatorType.Distressed:
                    {
                        criteria.IncludeTransactionTypeForSale = criteria.IncludeTransactionTypeForLease = criteria.IncludeTransactionTypePublicRecord = true;
                        // Replaces, not appends to, any distressed statuses already on the
                        // criteria.
                        criteria.IncludeDistressedStatuses = new List<DistressedStatus>()
                        {
                            DistressedStatus.Foreclosed,
                            DistressedStatus.Foreclosure,
                            DistressedStatus.PreForeclosure
                        };
                        break;
                    }
                default:
                    // Any other value, including one outside the enum, throws instead of returning
                    // an unfiltered search.
                    throw new System.NotSupportedException(string.Format("Search by {0} is not supported", searchType));
            }

            return criteria;
        }

        /// <summary>
        /// Builds criteria to search within a given searcharea.
        /// </summary>
        /// <param name="rectangle">The rectangular area.</param>
        /// <param name="criteria">The original search criteria if this is a re-executed search.</param>
        /// <param name="applyUserDefaults">if set to <c>true</c>, apply user defaults.</param>
        /// <returns>PropertySearchCriteriaModel.</returns>
        public static PropertySearchCriteriaModel BuildForSearchBySearchArea(
            GeoRectangleModel rectangle,
            PropertySearchCriteriaModel criteria = null,
            bool applyUserDefaults = true)
        {
            // Same rule as the radius build: a SearchCriteriaId means the passed criteria are
            // reused and changed in place.
            if (criteria is null || !criteria.SearchCriteriaId.HasValue)
            {
                return ForSearchBySearchArea(rectangle, applyUserDefaults);
            }

            return ForReexecutedSearchBySearchArea(rectangle, criteria);
        }

        /// <summary>
        /// Builds criteria to search within a given polygon.
        /// </summary>
        /// <param name="polygon">The polygon points.</param>
        /// <param name="criteria">The original search criteria if this is a re-executed search.</param>
        /// <param name="applyUserDefaults">if set to <c>true</c>, apply user defaults.</param>
        /// <returns>PropertySearchCriteriaModel.</returns>
        public static PropertySearchCriteriaModel BuildForSearchBySearchArea(
            List<GeoPointModel> polygon,
            PropertySearchCriteriaModel criteria = null,
            bool applyUserDefaults = true)
            => BuildForSearchBySearchArea(polygon.FromPolygon(), criteria, applyUserDefaults);

        /// <summary>
        /// Builds criteria to search within a given polygon.
        /// </summary>
        /// <param name="polygons">The polygon points.</param>
        /// <param name="criteria">The original search criteria if this is a re-executed search.</param>
        /// <param name="applyUserDefaults">if set to <c>true</c>, apply user defaults.</param>
        /// <returns>PropertySearchCriteriaModel.</returns>
        public static PropertySearchCriteriaModel BuildForSearchBySearchArea(
            List<List<GeoPointModel>> polygons,
            PropertySearchCriteriaModel criteria = null,
            bool applyUserDefaults = true)
            => BuildForSearchBySearchArea(polygons.FromPolygons(), criteria, applyUserDefaults);

        /// <summary>
        /// Builds criteria to search within a given polygon.
        /// </summary>
        /// <param name="polygon">The polygon.</param>
        /// <param name="criteria">The original search criteria if this is a re-executed search.</param>
        /// <param name="applyUserDefaults">if set to <c>true</c>, apply user defaults.</param>
        /// <returns>PropertySearchCriteriaModel.</returns>
        public static PropertySearchCriteriaModel BuildForSearchBySearchArea(
            GeoPolygonModel polygon,
            PropertySearchCriteriaModel criteria = null,
            bool applyUserDefaults = true)
        {
            // Same rule as the radius build: a SearchCriteriaId means the passed criteria are
            // reused and changed in place.
            if (criteria is null || !criteria.SearchCriteriaId.HasValue)
            {
                return ForSearchBySearchArea(polygon, applyUserDefaults);
            }

            return ForReexecutedSearchBySearchArea(polygon, criteria);
        }

        /// <summary>
        /// Builds criteria to search within a given polygon(s).
        /// </summary>
            /// <param name="polygons">The polygon points.</param>
            /// <param name="criteria">The original search criteria if this is a re-executed search.</param>
            /// <param name="applyUserDefaults">if set to <c>true</c>, apply user defaults.</param>
            /// <returns>PropertySearchCriteriaModel.</returns>
        public static PropertySearchCriteriaModel BuildForSearchBySearchArea(
            List<GeoPolygonModel> polygons,
            PropertySearchCriteriaModel criteria = null,
            bool applyUserDefaults = true)
        {
            // Same rule as the radius build: a SearchCriteriaId means the passed criteria are
            // reused and changed in place.
            if (criteria is null || !criteria.SearchCriteriaId.HasValue)
            {
                return ForSearchBySearchArea(polygons, applyUserDefaults);
            }

            return ForReexecutedSearchBySearchArea(polygons, criteria);
        }

        /// <summary>
        /// Build search criteria out of a lat/long location and radius.
        /// </summary>
        /// <param name="location">The location.</param>
        /// <param name="radiusInMiles">The radius in miles.</param>
        /// <param name="applyUserDefaults">if set to <c>true</c>, apply user defaults.</param>
        /// <returns>PropertySearchCriteriaModel.</returns>
        private static PropertySearchCriteriaModel ForSearchByRadius(
            GeoPointModel location,
            decimal? radiusInMiles,
            bool applyUserDefaults)
        {
            var criteria = GetDefaultCriteria(applyUserDefaults);

            // A null radius falls back to the user's setting. If that is null too,
            // Convert.ToDecimal below gets a boxed null and yields 0.
            radiusInMiles = radiusInMiles ?? AuthContext.Settings.SearchRadiusInMiles;

            criteria.SearchArea = new SearchAreaModel
            {
                SearchAreaType = SearchAreaType.AdHocArea,
                AddressDetails = new List<AddressDetailModel>
                {
                    new AddressDetailModel
                    {
                        // AddressType and AddressDetailAddressType are always set to the same
                        // value in this class; keep them in step.
                        AddressType = AddressType.UserDefinedCircle,
                        AddressDetailAddressType = AddressType.UserDefinedCircle,
                        AddressDetailCentroid = location,
                        RadiusInMiles = System.Convert.ToDecimal(radiusInMiles)
                    }
                }
            };
            return criteria;
        }

        /// <summary>
        /// Build search criteria out of a searcharea polygon.
        /// </summary>
        /// <param name="rectangle">The rectangle.</param>
        /// <param name="applyUserDefaults">if set to <c>true</c>, [apply user defaults].</param>
        /// <returns>PropertySearchCriteriaModel.</returns>
        private static PropertySearchCriteriaModel ForSearchBySearchArea(
            GeoRectangleModel rectangle,
            bool applyUserDefaults)
            => ForSearchBySearchArea(rectangle.FromRectangle(), applyUserDefaults);

        /// <summary>
        /// Build search criteria out of a searcharea polygon.
        /// </summary>
        /// <param name="polygon">The searcharea polygon.</param>
        /// <param name="applyUserDefaults">if set to <c>true</c>, apply user defaults.</param>
        /// <returns>PropertySearchCriteriaModel.</returns>
        private static PropertySearchCriteriaModel ForSearchBySearchArea(
            GeoPolygonModel polygon,
            bool applyUserDefaults)
            => ForSearchBySearchArea(new List<GeoPolygonModel> { polygon }, applyUserDefaults);

        /// <summary>
        /// Build search criteria out of a searcharea polygons.
        /// </summary>
        /// <param name="polygons">The searcharea polygon.</param>
        /// <param name="applyUserDefaults">if set to <c>true</c>, apply user defaults.</param>
        /// <returns>PropertySearchCriteriaModel.</returns>
        private static PropertySearchCriteriaModel ForSearchBySearchArea(
            List<GeoPolygonModel> polygons,
            bool applyUserDefaults)
        {
            // The caller's list becomes ShownPolygons itself, so later changes to that list show
            // in the criteria.
            var criteria = GetDefaultCriteria(applyUserDefaults);

            criteria.SearchArea = new SearchAreaModel
            {
                SearchAreaType = SearchAreaType.AdHocArea,
                AddressDetails = new List<AddressDetailModel>
                {
                    new AddressDetailModel
                    {
                        AddressType = AddressType.UserDefinedPolygons,
                        AddressDetailAddressType = AddressType.UserDefinedPolygons,
                        ShownPolygons = polygons
                    }
                }
            };
            return criteria;
        }

        /// <summary>
        /// Build search criteria out of a lat/long location and radius.
        /// </summary>
        /// <param name="location">The location.</param>
        /// <param name="criteria">The original search criteria for the recent search.</param>
        /// <param name="radiusInMiles">The radius in miles.</param>
        /// <returns>PropertySearchCriteriaModel.</returns>
        private static PropertySearchCriteriaModel ForReexecutedSearchByRadius(
            GeoPointModel location,
            PropertySearchCriteriaModel criteria,
            decimal? radiusInMiles = null)
        {
            // Same area as the fresh radius build, but on the caller's criteria. Every other
            // filter is kept, and the same object is returned.
            radiusInMiles = radiusInMiles ?? AuthContext.Settings.SearchRadiusInMiles;

            criteria.SearchArea = new SearchAreaModel
            {
                SearchAreaType = SearchAreaType.AdHocArea,
                AddressDetails = new List<AddressDetailModel>
                {
                    new AddressDetailModel
                    {
                        AddressType = AddressType.UserDefinedCircle,
                        AddressDetailAddressType = AddressType.UserDefinedCircle,
                        AddressDetailCentroid = location,
                        RadiusInMiles = System.Convert.ToDecimal(radiusInMiles)
                    }
                }
            };
            return criteria;
        }

        /// <summary>
        /// Build search criteria out of a searcharea polygon.
        /// </summary>
        /// <param name="rectangle">The rectangular area.</param>
        /// <param name="criteria">The original search criteria for the recent search.</param>
        /// <returns>PropertySearchCriteriaModel.</returns>
        private static PropertySearchCriteriaModel ForReexecutedSearchBySearchArea(
            GeoRectangleModel rectangle,
            PropertySearchCriteriaModel criteria)
            => ForReexecutedSearchBySearchArea(rectangle.FromRectangle(), criteria);

        /// <summary>
        /// Build search criteria out of a searcharea polygon.
        /// </summary>
        /// <param name="polygon">The searcharea polygon.</param>
        /// <param name="criteria">The original search criteria for the recent search.</param>
        /// <returns>PropertySearchCriteriaModel.</returns>
        private static PropertySearchCriteriaModel ForReexecutedSearchBySearchArea(
            GeoPolygonModel polygon,
            PropertySearchCriteriaModel criteria)
            => ForReexecutedSearchBySearchArea(new List<GeoPolygonModel> { polygon }, criteria);

        /// <summary>
        /// Build search criteria out of a searcharea polygon.
        /// </summary>
        /// <param name="polygons">The searcharea polygon.</param>
        /// <param name="criteria">The original search criteria for the recent search.</param>
        /// <returns>PropertySearchCriteriaModel.</returns>
        private static PropertySearchCriteriaModel ForReexecutedSearchBySearchArea(
            List<GeoPolygonModel> polygons,
            PropertySearchCriteriaModel criteria)
        {
            // Only the area is replaced; the caller's criteria object is returned with its other
            // filters as they were.
            criteria.SearchArea = new SearchAreaModel
            {
                SearchAreaType = SearchAreaType.AdHocArea,
                AddressDetails = new List<AddressDetailModel>
                {
                    new AddressDetailModel
                    {
                        AddressType = AddressType.UserDefinedPolygons,
                        AddressDetailAddressType = AddressType.UserDefinedPolygons,
                        ShownPolygons = polygons
                    }
                }
            };
            return criteria;
        }

        /// <summary>
        /// Builds criteria from the specified RecentSearch.
        /// </summary>
        /// <param name="recentSearch">The recent search.</param>
        /// <returns>PropertySearchCriteriaModel.</returns>
        public static async Task<PropertySearchCriteriaModel> ForSearchByRecentSearchAsync(
            RecentSearchViewModel recentSearch,
            CancellationToken cancellationToken = default)
        {
            // SearchCriteriaId must have a value; .Value throws InvalidOperationException when it
            // is null.
            return await DataSdk.PropertySearches.GetSearchCriteriaAsync(recentSearch.SearchCriteriaId.Value, cancellationToken);
        }

        /// <summary>
        /// Each argument only takes effect when given. A null or empty one leaves the matching
        /// criteria untouched, and nothing is cleared.
        /// </summary>
        public static void UpdateWithAdvancedCriteria(this PropertySearchCriteriaModel criteria, string apnsOrTaxIds = null, string ownerOrCommercialTenantNames = null, List<string> keywords = null)
        {

            if (!string.IsNullOrEmpty(apnsOrTaxIds))
            {
                // The area, its detail list and a first detail are created only when missing, so
                // an existing area keeps its other details.
                criteria.SearchArea = criteria.SearchArea ?? new SearchAreaModel();
                criteria.SearchArea.AddressDetails = criteria.SearchArea.AddressDetails ?? new List<AddressDetailModel>();
                if (!criteria.SearchArea.AddressDetails.Any())
                {
                    criteria.SearchArea.AddressDetails.Add(new AddressDetailModel());
                }
                // Forced to AdHocArea even when the area already existed with another type.
                criteria.SearchArea.SearchAreaType = SearchAreaType.AdHocArea;
                // APNs always go on the first address detail only.
                criteria.SearchArea.AddressDetails.First().ApnsOrTaxIds = ParseApns(apnsOrTaxIds);
            }

            if (!string.IsNullOrEmpty(ownerOrCommercialTenantNames))
            {
                // The whole string becomes one entry; unlike the APNs it is not split on ';'.
                criteria.OwnerOrCommercialTenantNames = new List<string> { ownerOrCommercialTenantNames };
            }

            // An empty keyword list leaves any existing keywords in place.
            if (keywords != null && keywords.Any())
            {
                criteria.Keywords = keywords;
            }

            // Uses IsNullOrWhiteSpace, while the checks above use IsNullOrEmpty. A blank APN
            // string such as "  " still creates the area, with an empty APN list, but does not
            // turn on public records.
            if (!string.IsNullOrWhiteSpace(apnsOrTaxIds) ||
                !string.IsNullOrWhiteSpace(ownerOrCommercialTenantNames))
            {
                criteria.IncludeTransactionTypePublicRecord = true;
            }
        }

        private static List<string> ParseApns(string apns)
        {
            // Splits on ';', drops blank entries, and strips every hyphen and space; duplicates
            // are kept. For example, "12-345 678;; ;9-9" gives ["12345678", "99"].
            return apns.Split(';')
                .Where(apn => apn.Trim().Length > 0)
                .Select(apn => apn.Replace("-", "").Replace(" ", "").Trim())
                .ToList();
        }

        /// <summary>
        /// Gets the default criteria.
        /// </summary>
        /// <param name="applyUserDefaults">if set to <c>true</c> apply user defaults.</param>
        /// <returns>PropertySearchCriteriaModel.</returns>
        public static PropertySearchCriteriaModel GetDefaultCriteria(bool applyUserDefaults = true)
        {
            var criteria = PropertySearchCriteriaUtilities.Default();
            // Without user defaults the result is PropertySearchCriteriaUtilities.Default() alone.
            // With them, the saved search settings are copied over it.
            if (applyUserDefaults)
            {
                var customSearchSettings = SearchCriteriaSettings.Get();
                customSearchSettings.CopyToCriteria(criteria);

                // Set after CopyToCriteria, so AuthContext.PropertyMode wins over any mode the
                // saved settings copy in.
                criteria.PropertyMode = AuthContext.PropertyMode;
            }

            return criteria;
        }
    }
}
