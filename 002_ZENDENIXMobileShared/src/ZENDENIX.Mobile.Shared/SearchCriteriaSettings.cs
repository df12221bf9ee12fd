using ZENDENIX.Mobile.Shared.Sdk;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZENDENIX.Mobile.Shared
{
    /// <summary>
    /// The filters of a property search as the filter screen edits them: transaction types, listing and
    /// distressed statuses, property types, the price/bed/bath/size/unit/year ranges, open houses, closed dates
    /// and keywords. The user's own defaults ("custom search") are kept on the device, one set per property mode.
    /// A range bound of 0 means "no bound"; a bound at the slider's end (the MAX_* values of
    /// PropertySearchCriteriaUtilities) means the same.
    /// </summary>
    public class SearchCriteriaSettings
    {
        /// <summary>
        /// Keys take the form "&lt;prefix&gt;.&lt;user id&gt;.&lt;mode&gt;", e.g.
        /// "ZENDENIX.Mobile.Shared.SearchCriteriaSettings.anonymous.Residential". Changing the
        /// prefix leaves every kept set unfound, so users get the defaults again.
        /// </summary>
        private const string StorageKeyPrefix = "ZENDENIX.Mobile.Shared.SearchCriteriaSettings";

        /// <summary>
        /// The choices of the open house spinner: label and number of days ahead of today.
        /// </summary>
        public static readonly List<KeyValuePair<string, int>> OpenHouseDateRangeOptions = new List<KeyValuePair<string, int>>
        {
            new KeyValuePair<string, int>("Today", 0),
            new KeyValuePair<string, int>("Next 3 Days", 3),
            new KeyValuePair<string, int>("Next 7 Days", 7),
            new KeyValuePair<string, int>("Next 14 Days", 14),
            new KeyValuePair<string, int>("Next 30 Days", 30),
        };

        /// <summary>
        /// This is the order of the rows on the filter screen. Statuses outside this list are
        /// dropped when settings are read from criteria.
        /// </summary>
        private static readonly List<KeyValuePair<string, ListingStatus>> ListingStatusChoices = new List<KeyValuePair<string, ListingStatus>>
        {
            new KeyValuePair<string, ListingStatus>("Active", ListingStatus.Active),
            new KeyValuePair<string, ListingStatus>("Coming Soon", ListingStatus.ComingSoon),
            new KeyValuePair<string, ListingStatus>("Active Under Contract", ListingStatus.ActiveUnderContract),
            new KeyValuePair<string, ListingStatus>("Pending", ListingStatus.Pending),
            new KeyValuePair<string, ListingStatus>("Closed", ListingStatus.Closed),
            new KeyValuePair<string, ListingStatus>("Hold", ListingStatus.Hold),
            new KeyValuePair<string, ListingStatus>("Withdrawn", ListingStatus.Withdrawn),
            new KeyValuePair<string, ListingStatus>("Canceled", ListingStatus.Canceled),
            new KeyValuePair<string, ListingStatus>("Expired", ListingStatus.Expired),
        };

        /// <summary>
        /// Used only when the criteria carry no listing status ranges at all (null); an empty list
        /// gives no statuses instead.
        /// </summary>
        private static readonly List<ListingStatus> DefaultListingStatuses = new List<ListingStatus>
        {
            ListingStatus.Active,
            ListingStatus.ActiveUnderContract,
            ListingStatus.Pending
        };

        /// <summary>
        /// This must stay declared above DistressedStatusChoices. Static fields are initialized in
        /// text order, and that list calls ToArray on this one while it is built. It is also what
        /// criteria get when no distressed status is chosen.
        /// </summary>
        private static readonly List<DistressedStatus> AllDistressedStatuses = new List<DistressedStatus>
        {
            DistressedStatus.NonDistressed,
            DistressedStatus.PreForeclosure,
            DistressedStatus.Foreclosure,
            DistressedStatus.Foreclosed
        };

        /// <summary>
        /// The distressed status choices; one of them is on at a time.
        /// </summary>
        private static readonly List<KeyValuePair<string, DistressedStatus[]>> DistressedStatusChoices = new List<KeyValuePair<string, DistressedStatus[]>>
        {
            new KeyValuePair<string, DistressedStatus[]>("All Properties", AllDistressedStatuses.ToArray()),
            new KeyValuePair<string, DistressedStatus[]>("All Distressed", new[] { DistressedStatus.PreForeclosure, DistressedStatus.Foreclosure, DistressedStatus.Foreclosed }),
            new KeyValuePair<string, DistressedStatus[]>("Pre-Foreclosure", new[] { DistressedStatus.PreForeclosure }),
            new KeyValuePair<string, DistressedStatus[]>("Foreclosure", new[] { DistressedStatus.Foreclosure }),
            new KeyValuePair<string, DistressedStatus[]>("Foreclosed (REO)", new[] { DistressedStatus.Foreclosed }),
        };

        /// <summary>
        /// Ids are PropertyType values. "Multi Family" appears in both lists with a different type,
        /// so a row's Id, not its label, decides the type.
        /// </summary>
        private static readonly List<KeyValuePair<string, int>> ResidentialPropertyTypes = new List<KeyValuePair<string, int>>
        {
            new KeyValuePair<string, int>("Single Family", (int)PropertyType.SingleFamily),
            new KeyValuePair<string, int>("Condo / Townhouse / Apt", (int)PropertyType.CondoTownhouseApt),
            new KeyValuePair<string, int>("Multi Family", (int)PropertyType.MultifamilyMultiplex),
            new KeyValuePair<string, int>("Farm / Ranch", (int)PropertyType.FarmRanch),
            new KeyValuePair<string, int>("Mobile / Manufactured", (int)PropertyType.MobileManufactured),
            new KeyValuePair<string, int>("CoOp", (int)PropertyType.CoOp),
            new KeyValuePair<string, int>("Lot / Land", (int)PropertyType.LotLand),
            new KeyValuePair<string, int>("Other", (int)PropertyType.OtherResidential),
        };

        private static readonly List<KeyValuePair<string, int>> CommercialPropertyTypes = new List<KeyValuePair<string, int>>
        {
            new KeyValuePair<string, int>("Commercial", (int)PropertyType.Commercial),
            new KeyValuePair<string, int>("Healthcare", (int)PropertyType.Healthcare),
            new KeyValuePair<string, int>("Hotel / Motel", (int)PropertyType.HotelMotel),
            new KeyValuePair<string, int>("Industrial", (int)PropertyType.Industrial),
            new KeyValuePair<string, int>("Land", (int)PropertyType.Land),
            new KeyValuePair<string, int>("Multi Family", (int)PropertyType.Multifamily),
            new KeyValuePair<string, int>("Office", (int)PropertyType.Office),
            new KeyValuePair<string, int>("Restaurant / Bar", (int)PropertyType.RestaurantBar),
            new KeyValuePair<string, int>("Retail", (int)PropertyType.Retail),
            new KeyValuePair<string, int>("Shopping Center", (int)PropertyType.ShoppingCenter),
            new KeyValuePair<string, int>("Special Purpose", (int)PropertyType.SpecialPurpose),
        };

        /// <summary>
        /// Kept with the settings; Get discards a stored set whose mode differs from the one it was
        /// asked for.
        /// </summary>
        [JsonProperty]
        private PropertyMode propertyMode;

        /// <summary>
        /// Replace makes a stored list take the place of the constructor's list instead of being
        /// appended to it. A stored null still leaves the field null, and EnsureLists repairs that
        /// before use.
        /// </summary>
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        private List<ListingStatus> listingStatuses;

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        private List<DistressedStatus> distressedStatuses;

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        private List<int> propertyTypeIds;

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        private List<string> keywords;

        // Open house days are kept relative to today so kept defaults ("next 7 days") do not go stale.
        [JsonProperty]
        private int? openHouseDaysFrom;

        [JsonProperty]
        private int? openHouseDaysTo;

        /// <summary>
        /// Initializes empty settings (no transaction type, status or property type chosen); used when reading kept settings.
        /// </summary>
        public SearchCriteriaSettings()
        {
            // Json.NET builds instances through this public parameterless constructor, so these
            // are the values of members absent from stored data.
            propertyMode = PropertyMode.Residential;
            listingStatuses = new List<ListingStatus>();
            distressedStatuses = new List<DistressedStatus>();
            propertyTypeIds = new List<int>();
            keywords = new List<string>();
        }

        /// <summary>
        /// Initializes the settings from the filters of the given search criteria.
        /// </summary>
        /// <param name="criteria">The search criteria.</param>
        public SearchCriteriaSettings(PropertySearchCriteriaModel criteria)
            : this()
        {
            if (criteria is null)
            {
                throw new ArgumentNullException(nameof(criteria));
            }

            // A missing or unknown mode falls back to the signed-in mode, and anything but
            // Commercial becomes Residential.
            propertyMode = IsKnownMode(criteria.PropertyMode) ? criteria.PropertyMode.Value : ModeOrResidential(AuthContext.PropertyMode);
            SearchType = criteria.SearchType;

            // "== true" maps a null flag to false.
            IncludeTransactionTypeForSale = criteria.IncludeTransactionTypeForSale == true;
            IncludeTransactionTypeForLease = criteria.IncludeTransactionTypeForLease == true;
            IncludeTransactionTypePublicRecords = criteria.IncludeTransactionTypePublicRecord == true;

            // Null means "not given" and gets the defaults; an empty list is kept as no status.
            if (criteria.ListingStatusDateRanges is null)
            {
                listingStatuses.AddRange(DefaultListingStatuses);
            }
            else
            {
                // Unlisted statuses are dropped and repeats removed; the criteria's order is kept.
                listingStatuses.AddRange(criteria.ListingStatusDateRanges
                    .Select(range => range.ListingStatus)
                    .Where(status => ListingStatusChoices.Any(choice => choice.Value == status))
                    .Distinct());

                // Only the first Closed range gives dates, and an absolute date wins over a day
                // offset. Offsets count from today's UTC date, so DaysFrom = -90 gives 90 days
                // before it. Unlike open houses, closed dates are then kept as fixed dates.
                var closed = criteria.ListingStatusDateRanges.FirstOrDefault(range => range.ListingStatus == ListingStatus.Closed);
                if (closed != null)
                {
                    ClosedDateFrom = closed.DateFrom ?? (closed.DaysFrom.HasValue ? DateTime.UtcNow.Date.AddDays(closed.DaysFrom.Value) : (DateTime?)null);
                    ClosedDateTo = closed.DateTo ?? (closed.DaysTo.HasValue ? DateTime.UtcNow.Date.AddDays(closed.DaysTo.Value) : (DateTime?)null);
                }
            }

            // Null or empty becomes all four statuses, so the list is never empty after this.
            distressedStatuses.AddRange(criteria.IncludeDistressedStatuses != null && criteria.IncludeDistressedStatuses.Any()
                ? criteria.IncludeDistressedStatuses.Distinct()
                : AllDistressedStatuses);

            var modeTypeIds = ModePropertyTypeIds();
            // Criteria with no type list, or with every type of the mode (extra ids allowed),
            // count as "all types", and the list is cut back to the mode's own ids. For example,
            // residential criteria with the 8 residential ids plus one commercial id end with the
            // 8. Otherwise the ids are kept as given, other-mode ids included.
            if (criteria.PropertyTypeIds is null || modeTypeIds.All(criteria.PropertyTypeIds.Contains))
            {
                IncludeAllPropertyTypes = true;
                propertyTypeIds.AddRange(modeTypeIds);
            }
            else
            {
                propertyTypeIds.AddRange(criteria.PropertyTypeIds.Distinct());
            }

            // A missing bound becomes 0, which means "no bound" here.
            PriceFrom = criteria.PriceFrom ?? 0;
            PriceTo = criteria.PriceTo ?? 0;
            LeasePriceFrom = criteria.LeasePriceFrom ?? 0;
            LeasePriceTo = criteria.LeasePriceTo ?? 0;
            BedroomsFrom = criteria.BedroomsFrom ?? 0;
            BedroomsTo = criteria.BedroomsTo ?? 0;
            BathroomsFrom = criteria.BathroomsFrom ?? 0;
            BathroomsTo = criteria.BathroomsTo ?? 0;
            LivingAreaInSqFtFrom = criteria.LivingAreaInSqFtFrom ?? 0;
            LivingAreaInSqFtTo = criteria.LivingAreaInSqFtTo ?? 0;
            BuildingSizeInSqFtFrom = criteria.BuildingSizeInSqFtFrom ?? 0;
            BuildingSizeInSqFtTo = criteria.BuildingSizeInSqFtTo ?? 0;
            LotSizeInSqFtFrom = criteria.LotSizeInSqFtFrom ?? 0;
            LotSizeInSqFtTo = criteria.LotSizeInSqFtTo ?? 0;
            UnitsFrom = criteria.UnitsFrom ?? 0;
            UnitsTo = criteria.UnitsTo ?? 0;
            YearBuiltFrom = criteria.YearBuiltFrom ?? 0;
            YearBuiltTo = criteria.YearBuiltTo ?? 0;

            // Open houses are read only when the flag is on. A missing start becomes today (0),
            // and a missing end stays null, i.e. open-ended.
            if (criteria.IncludeOnlyOpenHouses == true)
            {
                openHouseDaysFrom = criteria.OpenHouseDaysFrom ?? 0;
                openHouseDaysTo = criteria.OpenHouseDaysTo;
            }

            if (criteria.Keywords != null)
            {
                // Appended as given, without removing repeats or blanks.
                keywords.AddRange(criteria.Keywords);
            }

            IncludePropertiesWithNoValue = criteria.IncludePropertiesWithZeroOrNullValues == true;
        }

        #region Properties

        /// <summary>
        /// Gets or sets the search type of the criteria the settings came from (kept by Default on reset).
        /// </summary>
        public SearchType? SearchType { get; set; }

        public bool IncludeTransactionTypeForSale { get; set; }

        public bool IncludeTransactionTypeForLease { get; set; }

        public bool IncludeTransactionTypePublicRecords { get; set; }

        /// <summary>
        /// Gets whether closed listings (sold) are searched.
        /// </summary>
        [JsonIgnore]
        public bool IncludeListingStatusClosed => listingStatuses?.Contains(ListingStatus.Closed) == true;

        /// <summary>
        /// Gets whether every property type of the property mode is searched; see <see cref="SetIncludeAllPropertyTypes"/>.
        /// </summary>
        [JsonProperty]
        public bool IncludeAllPropertyTypes { get; private set; }

        /// <summary>
        /// Gets or sets the earliest close date of closed listings (null: no bound).
        /// </summary>
        public DateTime? ClosedDateFrom { get; set; }

        /// <summary>
        /// Gets or sets the latest close date of closed listings (null: no bound).
        /// </summary>
        public DateTime? ClosedDateTo { get; set; }

        /// <summary>
        /// Gets or sets the first day of the open houses searched (null with <see cref="OpenHouseDateTo"/>: open houses are not a filter).
        /// </summary>
        [JsonIgnore]
        public DateTime? OpenHouseDateFrom
        {
            // Computed from today's local date on every read: a stored 3 gives the 13th when read
            // on the 10th, and the 14th when read on the 11th.
            get => openHouseDaysFrom.HasValue ? DateTime.Today.AddDays(openHouseDaysFrom.Value) : (DateTime?)null;
            // Stores whole days from today and drops the time. A past date gives a negative count,
            // which CopyToCriteria raises to 0.
            set => openHouseDaysFrom = DaysFromToday(value);
        }

        /// <summary>
        /// Gets or sets the last day of the open houses searched.
        /// </summary>
        [JsonIgnore]
        public DateTime? OpenHouseDateTo
        {
            get => openHouseDaysTo.HasValue ? DateTime.Today.AddDays(openHouseDaysTo.Value) : (DateTime?)null;
            set => openHouseDaysTo = DaysFromToday(value);
        }

        /// <summary>
        /// For range bounds, 0 means none. CopyToCriteria also sends the slider's end stops as no
        /// bound (see LowerBound and UpperBound).
        /// </summary>
        public int PriceFrom { get; set; }

        public int PriceTo { get; set; }

        public int LeasePriceFrom { get; set; }

        public int LeasePriceTo { get; set; }

        public int BedroomsFrom { get; set; }

        public int BedroomsTo { get; set; }

        public int BathroomsFrom { get; set; }

        public int BathroomsTo { get; set; }

        public int LivingAreaInSqFtFrom { get; set; }

        public int LivingAreaInSqFtTo { get; set; }

        public int BuildingSizeInSqFtFrom { get; set; }

        public int BuildingSizeInSqFtTo { get; set; }

        /// <summary>
        /// These are long, like the criteria's lot sizes. CopyToCriteria converts them inline
        /// because LowerBound and UpperBound take int.
        /// </summary>
        public long LotSizeInSqFtFrom { get; set; }

        public long LotSizeInSqFtTo { get; set; }

        public int UnitsFrom { get; set; }

        public int UnitsTo { get; set; }

        public int YearBuiltFrom { get; set; }

        public int YearBuiltTo { get; set; }

        /// <summary>
        /// Gets or sets the keywords searched; never null, edited in place by the filter screen.
        /// </summary>
        [JsonIgnore]
        public List<string> Keywords
        {
            // Returns the field itself, so in-place edits stay in the settings. A null left by
            // stored data is replaced on first read.
            get => keywords ?? (keywords = new List<string>());
            set => keywords = value ?? new List<string>();
        }

        /// <summary>
        /// Gets or sets whether properties with no (or a zero) value in a filtered field are included.
        /// </summary>
        public bool IncludePropertiesWithNoValue { get; set; }

        #endregion

        #region Loading and saving

        /// <summary>
        /// Gets the user's search defaults for the current property mode as kept on the device, else the app's defaults.
        /// </summary>
        /// <returns>SearchCriteriaSettings.</returns>
        public static SearchCriteriaSettings Get()
        {
            // Stored sets are looked up under the normalized mode, the same one Save uses for
            // them.
            var mode = ModeOrResidential(AuthContext.PropertyMode);
            var settingsService = ServiceLocator.Get<ISettingsService>();

            SearchCriteriaSettings settings = null;
            // A null settings service means defaults, not an error.
            if (settingsService != null)
            {
                try
                {
                    // The factory returns null when nothing is kept under the key.
                    settings = settingsService.Get<SearchCriteriaSettings>(StorageKey(mode), () => null);
                }
                catch (JsonException)
                {
                    // kept settings that no longer read are dropped for the defaults
                    settings = null;
                }
            }

            // A set stored under this mode's key but holding another mode is not used.
            if (settings is null || settings.propertyMode != mode)
            {
                return Default();
            }

            // Lists read as null from stored data are replaced by empty ones.
            settings.EnsureLists();
            return settings;
        }

        /// <summary>
        /// Gets the app's default search settings for the current property mode.
        /// </summary>
        /// <param name="searchType">The search type the settings are for (kept as is).</param>
        /// <returns>SearchCriteriaSettings.</returns>
        public static SearchCriteriaSettings Default(SearchType? searchType = null)
        {
            // The constructor takes the mode from the default criteria, or the signed-in mode when
            // they carry none.
            var settings = new SearchCriteriaSettings(PropertySearchCriteriaUtilities.Default(searchType));
            // Overwrites the search type the constructor copied from the criteria, even with null.
            settings.SearchType = searchType;
            return settings;
        }

        /// <summary>
        /// Keeps these settings on the device as the user's search defaults for their property mode.
        /// </summary>
        public void Save()
        {
            // Keeps null lists from being written.
            EnsureLists();
            // Keyed by the settings' own mode, which may differ from the signed-in one. Without a
            // settings service nothing is saved and no error is raised.
            ServiceLocator.Get<ISettingsService>()?.Save(StorageKey(propertyMode), this);
        }

        private static string StorageKey(PropertyMode mode)
        {
            // Every signed-out user shares the "anonymous" key.
            var userId = string.IsNullOrEmpty(AuthContext.UserId) ? "anonymous" : AuthContext.UserId;
            return $"{StorageKeyPrefix}.{userId}.{mode}";
        }

        private void EnsureLists()
        {
            listingStatuses = listingStatuses ?? new List<ListingStatus>();
            distressedStatuses = distressedStatuses ?? new List<DistressedStatus>();
            propertyTypeIds = propertyTypeIds ?? new List<int>();
            keywords = keywords ?? new List<string>();
        }

        #endregion

        #region Copying to criteria

        /// <summary>
        /// Copies the filters into the given search criteria (search area, paging and sorting are left as they are).
        /// </summary>
        /// <param name="criteria">The search criteria.</param>
        public void CopyToCriteria(PropertySearchCriteriaModel criteria)
        {
            if (criteria is null)
            {
                throw new ArgumentNullException(nameof(criteria));
            }

            EnsureLists();

            criteria.PropertyMode = propertyMode;
            // When unset, the criteria keep their own search type.
            if (SearchType.HasValue)
            {
                criteria.SearchType = SearchType;
            }

            criteria.IncludeTransactionTypeForSale = IncludeTransactionTypeForSale;
            criteria.IncludeTransactionTypeForLease = IncludeTransactionTypeForLease;
            criteria.IncludeTransactionTypePublicRecord = IncludeTransactionTypePublicRecords;
            criteria.ListingStatusDateRanges = ToListingStatusDateRanges();

            // An empty choice is sent as all four statuses, never as an empty list. Both are
            // copies, so later edits of the settings do not reach the criteria.
            criteria.IncludeDistressedStatuses = distressedStatuses.Any()
                ? distressedStatuses.ToList()
                : AllDistressedStatuses.ToList();

            CopyPropertyTypesToCriteria(criteria);

            var isCommercial = propertyMode == PropertyMode.Commercial;
            // 0 and 1 (the first slider stop) both mean no minimum: PriceFrom 1 gives null, and
            // 25000 gives 25000.
            criteria.PriceFrom = LowerBound(PriceFrom);
            // A value at or above the mode's last price stop means no maximum.
            criteria.PriceTo = UpperBound(PriceTo, isCommercial
                ? PropertySearchCriteriaUtilities.MAX_PRICE_VALUE_COMMERCIAL
                : PropertySearchCriteriaUtilities.MAX_PRICE_VALUE_RESIDENTIAL);
            criteria.LeasePriceFrom = LowerBound(LeasePriceFrom);
            criteria.LeasePriceTo = UpperBound(LeasePriceTo, PropertySearchCriteriaUtilities.MAX_LEASE_PRICE_VALUE);
            // The beds and baths sliders start at 0, so 1 is a real minimum here and only 0 means
            // none.
            criteria.BedroomsFrom = BedroomsFrom > 0 ? BedroomsFrom : (int?)null;
            criteria.BedroomsTo = UpperBound(BedroomsTo, PropertySearchCriteriaUtilities.MAX_BEDS_AND_BATHS);
            criteria.BathroomsFrom = BathroomsFrom > 0 ? BathroomsFrom : (int?)null;
            criteria.BathroomsTo = UpperBound(BathroomsTo, PropertySearchCriteriaUtilities.MAX_BEDS_AND_BATHS);
            criteria.LivingAreaInSqFtFrom = LowerBound(LivingAreaInSqFtFrom);
            criteria.LivingAreaInSqFtTo = UpperBound(LivingAreaInSqFtTo, PropertySearchCriteriaUtilities.MAX_LIVING_AREA_IN_SQFT);
            criteria.BuildingSizeInSqFtFrom = LowerBound(BuildingSizeInSqFtFrom);
            criteria.BuildingSizeInSqFtTo = UpperBound(BuildingSizeInSqFtTo, PropertySearchCriteriaUtilities.MAX_BUILDING_SIZE_IN_SQFT);
            // The same rules as LowerBound and UpperBound, written out for long values.
            criteria.LotSizeInSqFtFrom = LotSizeInSqFtFrom > 1 ? LotSizeInSqFtFrom : (long?)null;
            criteria.LotSizeInSqFtTo = LotSizeInSqFtTo > 0 && LotSizeInSqFtTo < PropertySearchCriteriaUtilities.MAX_LOT_SIZE_IN_SQFT ? LotSizeInSqFtTo : (long?)null;
            criteria.UnitsFrom = LowerBound(UnitsFrom);
            criteria.UnitsTo = UpperBound(UnitsTo, isCommercial
                ? PropertySearchCriteriaUtilities.MAX_UNITS_COMMERCIAL
                : PropertySearchCriteriaUtilities.MAX_UNITS_RESIDENTIAL);
            criteria.YearBuiltFrom = LowerBound(YearBuiltFrom);
            criteria.YearBuiltTo = UpperBound(YearBuiltTo, PropertySearchCriteriaUtilities.MAX_YEAR_BUILT);

            // The filter is on when either day is set, and days before today are raised to 0 (-2
            // gives 0). When the filter is off, all three criteria fields are cleared to null.
            var hasOpenHouses = openHouseDaysFrom.HasValue || openHouseDaysTo.HasValue;
            criteria.IncludeOnlyOpenHouses = hasOpenHouses ? true : (bool?)null;
            criteria.OpenHouseDaysFrom = hasOpenHouses ? Math.Max(0, openHouseDaysFrom ?? 0) : (int?)null;
            criteria.OpenHouseDaysTo = hasOpenHouses && openHouseDaysTo.HasValue ? Math.Max(0, openHouseDaysTo.Value) : (int?)null;

            // No keywords are sent as null, not as an empty list.
            criteria.Keywords = keywords.Any() ? keywords.ToList() : null;
            criteria.IncludePropertiesWithZeroOrNullValues = IncludePropertiesWithNoValue;
        }

        /// <summary>
        /// Copies the property types into the given search criteria: the chosen ones, or all of the property mode's.
        /// </summary>
        /// <param name="criteria">The search criteria.</param>
        public void CopyPropertyTypesToCriteria(PropertySearchCriteriaModel criteria)
        {
            if (criteria is null)
            {
                throw new ArgumentNullException(nameof(criteria));
            }

            EnsureLists();

            // "All" sends the mode's complete id list rather than the chosen ones. Otherwise the
            // chosen ids go out without repeats, ids of the other mode included.
            criteria.PropertyTypeIds = IncludeAllPropertyTypes
                ? ModePropertyTypeIds()
                : propertyTypeIds.Distinct().ToList();
        }

        private List<ListingStatusDateRange> ToListingStatusDateRanges()
        {
            // Without For Sale or For Lease, only Closed is kept, for closed public record sales.
            var searchesListings = IncludeTransactionTypeForSale || IncludeTransactionTypeForLease;
            var statuses = searchesListings
                ? listingStatuses.Distinct().ToList()
                : listingStatuses.Where(status => status == ListingStatus.Closed).ToList();

            var hasClosedDates = ClosedDateFrom.HasValue || ClosedDateTo.HasValue;
            // This applies even when no listing status is ticked, so a public-records-only search
            // still gets the closed date range.
            if (!statuses.Contains(ListingStatus.Closed) && IncludeTransactionTypePublicRecords && hasClosedDates)
            {
                // closed dates filter public record sales too
                statuses.Add(ListingStatus.Closed);
            }

            // Returns null rather than an empty list. Read back through the constructor, null
            // becomes DefaultListingStatuses, not "no status".
            if (!statuses.Any())
            {
                return null;
            }

            // Only the Closed entry carries dates; other statuses are not bounded in time.
            return statuses
                .Select(status => new ListingStatusDateRange
                {
                    ListingStatus = status,
                    DateFrom = status == ListingStatus.Closed ? ClosedDateFrom : null,
                    DateTo = status == ListingStatus.Closed ? ClosedDateTo : null
                })
                .ToList();
        }

        /// <summary>
        /// Values of 1 or less give null, since 0 is unset and 1 is the slider's first stop: 5
        /// gives 5, and 1 gives null.
        /// </summary>
        private static int? LowerBound(int value)
        {
            return value > 1 ? value : (int?)null;
        }

        /// <summary>
        /// Gives null for 0 and for max or more (the slider's last stop, "no limit"); max - 1
        /// passes through.
        /// </summary>
        private static int? UpperBound(int value, int max)
        {
            return value > 0 && value < max ? value : (int?)null;
        }

        #endregion

        #region Options of the filter screen

        /// <summary>
        /// Gets the transaction type rows (For Sale, For Lease, Public Records).
        /// </summary>
        /// <returns>List&lt;SearchCriteriaSettingsOption&gt;.</returns>
        public List<SearchCriteriaSettingsOption> GetTransactionTypeOptions()
        {
            // Ids 1 to 3 are fixed row ids. The delegates read and write this instance's
            // properties when called, so the rows stay live.
            return new List<SearchCriteriaSettingsOption>
            {
                new SearchCriteriaSettingsOption
                {
                    Id = 1,
                    LabelText = "For Sale",
                    GetSetting = () => IncludeTransactionTypeForSale,
                    SetSetting = value => IncludeTransactionTypeForSale = value
                },
                new SearchCriteriaSettingsOption
                {
                    Id = 2,
                    LabelText = "For Lease",
                    GetSetting = () => IncludeTransactionTypeForLease,
                    SetSetting = value => IncludeTransactionTypeForLease = value
                },
                new SearchCriteriaSettingsOption
                {
                    Id = 3,
                    LabelText = "Public Records",
                    GetSetting = () => IncludeTransactionTypePublicRecords,
                    SetSetting = value => IncludeTransactionTypePublicRecords = value
                },
            };
        }

        /// <summary>
        /// Gets the listing status rows; Id is the ListingStatus.
        /// </summary>
        /// <returns>List&lt;SearchCriteriaSettingsOption&gt;.</returns>
        public List<SearchCriteriaSettingsOption> GetListingStatusOptions()
        {
            EnsureLists();

            return ListingStatusChoices
                .Select(choice => new SearchCriteriaSettingsOption
                {
                    Id = (int)choice.Value,
                    LabelText = choice.Key,
                    GetSetting = () => listingStatuses.Contains(choice.Value),
                    SetSetting = value =>
                    {
                        // Removing first keeps each status at most once. Re-ticking a status moves
                        // it to the end, and unticking an absent one does nothing.
                        listingStatuses.Remove(choice.Value);
                        if (value)
                        {
                            listingStatuses.Add(choice.Value);
                        }
                    }
                })
                .ToList();
        }

        /// <summary>
        /// Gets the distressed status rows; one is on at a time (turning one on replaces the choice).
        /// </summary>
        /// <returns>List&lt;SearchCriteriaSettingsOption&gt;.</returns>
        public List<SearchCriteriaSettingsOption> GetDistressedStatusOptions()
        {
            EnsureLists();

            // Id is the row's position in DistressedStatusChoices, not a DistressedStatus, so
            // reordering that list changes the ids.
            return DistressedStatusChoices
                .Select((choice, index) => new SearchCriteriaSettingsOption
                {
                    Id = index,
                    LabelText = choice.Key,
                    IsIndented = choice.Value.Length == 1,
                    GetSetting = () => distressedStatuses.Count == choice.Value.Length && choice.Value.All(distressedStatuses.Contains),
                    SetSetting = value =>
                    {
                        // Unticking is ignored, so a row stays chosen until another one is ticked.
                        if (value)
                        {
                            // A row shows as on only when the list holds exactly its statuses. A
                            // copy is taken so that edits never change the shared arrays.
                            distressedStatuses = choice.Value.ToList();
                        }
                    }
                })
                .ToList();
        }

        /// <summary>
        /// Gets the property type rows of the property mode; Id is the PropertyType.
        /// </summary>
        /// <returns>List&lt;SearchCriteriaSettingsOption&gt;.</returns>
        public List<SearchCriteriaSettingsOption> GetPropertyTypeOptions()
        {
            EnsureLists();

            // Id is the PropertyType value.
            return ModePropertyTypes()
                .Select(type => new SearchCriteriaSettingsOption
                {
                    Id = type.Value,
                    LabelText = type.Key,
                    GetSetting = () => IncludeAllPropertyTypes || propertyTypeIds.Contains(type.Value),
                    SetSetting = value =>
                    {
                        // With "all" on, the full list is written out first so that unticking one
                        // type keeps the others. Unticking Lot / Land in residential mode leaves 7
                        // ids and turns "all" off. Ticking every type back does not turn "all" on
                        // again.
                        if (IncludeAllPropertyTypes)
                        {
                            propertyTypeIds = ModePropertyTypeIds();
                        }

                        propertyTypeIds.Remove(type.Value);
                        if (value)
                        {
                            propertyTypeIds.Add(type.Value);
                        }
                        else
                        {
                            IncludeAllPropertyTypes = false;
                        }
                    }
                })
                .ToList();
        }

        /// <summary>
        /// Turns "all property types" on (every type of the property mode is chosen) or off (the chosen types stay
        /// as they are, to be unticked one by one).
        /// </summary>
        /// <param name="includeAll">if set to <c>true</c>, search all property types.</param>
        public void SetIncludeAllPropertyTypes(bool includeAll)
        {
            // Turning this off keeps the current ids, which is all of them if "all" was on.
            IncludeAllPropertyTypes = includeAll;
            if (includeAll)
            {
                propertyTypeIds = ModePropertyTypeIds();
            }
        }

        /// <summary>
        /// Gets the position in <see cref="OpenHouseDateRangeOptions"/> of the open house dates: the shortest choice
        /// that covers them.
        /// </summary>
        /// <returns>System.Int32.</returns>
        public int GetOpenHouseDateRangeIndex()
        {
            // An open-ended range shows as the last choice. No filter and "Today" both give 0.
            if (!openHouseDaysTo.HasValue)
            {
                return openHouseDaysFrom.HasValue ? OpenHouseDateRangeOptions.Count - 1 : 0;
            }

            // Takes the first choice that reaches the end day, which needs the list in ascending
            // order. An end day of 5 gives 2 ("Next 7 Days"); 45 matches none and gives the last
            // choice.
            var index = OpenHouseDateRangeOptions.FindIndex(option => option.Value >= openHouseDaysTo.Value);
            return index >= 0 ? index : OpenHouseDateRangeOptions.Count - 1;
        }

        /// <summary>
        /// Sets the open house dates to the choice at the given position of <see cref="OpenHouseDateRangeOptions"/>:
        /// from today to that many days ahead.
        /// </summary>
        /// <param name="index">The position of the choice.</param>
        public void PopulateOpenHouseDateRange(int index)
        {
            // Out-of-range positions are clamped (-1 gives "Today", 99 gives "Next 30 Days"), and
            // every position turns the filter on.
            index = Math.Max(0, Math.Min(index, OpenHouseDateRangeOptions.Count - 1));
            openHouseDaysFrom = 0;
            openHouseDaysTo = OpenHouseDateRangeOptions[index].Value;
        }

        /// <summary>
        /// Checks that the settings can be searched.
        /// </summary>
        /// <param name="message">Why they cannot, else null.</param>
        /// <returns><c>true</c> if the settings are valid.</returns>
        public bool IsValid(out string message)
        {
            EnsureLists();
            message = null;

            // The checks run in this order, and only the first failing one is reported.
            if (!IncludeTransactionTypeForSale && !IncludeTransactionTypeForLease && !IncludeTransactionTypePublicRecords)
            {
                message = "Please select at least one of For Sale, For Lease or Public Records.";
            }
            else if ((IncludeTransactionTypeForSale || IncludeTransactionTypeForLease) && !listingStatuses.Any())
            {
                message = "Please select at least one listing status.";
            }
            else if (!IncludeAllPropertyTypes && !ModePropertyTypeIds().Any(propertyTypeIds.Contains))
            {
                // Only ids of the current mode count; ids kept from the other mode do not satisfy
                // this check.
                message = "Please select at least one property type.";
            }
            else if (ClosedDateFrom.HasValue && ClosedDateTo.HasValue && ClosedDateFrom.Value.Date > ClosedDateTo.Value.Date)
            {
                // Only dates are compared, so a range that starts and ends on the same day is
                // valid.
                message = "The closed date range must start on or before its end date.";
            }

            return message is null;
        }

        private List<KeyValuePair<string, int>> ModePropertyTypes()
        {
            // Any mode but Commercial uses the residential types.
            return propertyMode == PropertyMode.Commercial ? CommercialPropertyTypes : ResidentialPropertyTypes;
        }

        private List<int> ModePropertyTypeIds()
        {
            // Returns a new list on each call, so callers may change what they get.
            return ModePropertyTypes().Select(type => type.Value).ToList();
        }

        private static bool IsKnownMode(PropertyMode? mode)
        {
            return mode == PropertyMode.Residential || mode == PropertyMode.Commercial;
        }

        private static PropertyMode ModeOrResidential(PropertyMode mode)
        {
            return mode == PropertyMode.Commercial ? PropertyMode.Commercial : PropertyMode.Residential;
        }

        private static int? DaysFromToday(DateTime? date)
        {
            // Both sides are dates, so the difference is a whole number of days: tomorrow at 18:00
            // gives 1, and yesterday gives -1.
            return date.HasValue ? (int)(date.Value.Date - DateTime.Today).TotalDays : (int?)null;
        }

        #endregion

        #region Slider stops

        // Each list runs from the slider's lower end (1, or 0 for beds and baths: "any") to its upper end
        // (the MAX_* value of PropertySearchCriteriaUtilities: "no limit"), ascending, as the range seek bars'
        // rigid stop interpolator expects.

        /// <summary>
        /// Gets the stops of the residential price slider (1 to 3,000,001).
        /// </summary>
        public static int[] DefaultResidentialPriceFilterValueStops()
        {
            // The first stop (1) goes to criteria as no minimum, and the last (the MAX value) as
            // no maximum.
            return new[]
            {
                1, 25000, 50000, 75000, 100000, 125000, 150000, 175000, 200000, 225000, 250000, 275000, 300000,
                350000, 400000, 450000, 500000, 600000, 700000, 800000, 900000, 1000000, 1250000, 1500000,
                1750000, 2000000, 2500000, PropertySearchCriteriaUtilities.MAX_PRICE_VALUE_RESIDENTIAL
            };
        }

        /// <summary>
        /// Gets the stops of the commercial price slider (1 to 50,000,001).
        /// </summary>
        public static int[] DefaultCommercialPriceFilterValueStops()
        {
            return new[]
            {
                1, 50000, 100000, 250000, 500000, 750000, 1000000, 1500000, 2000000, 2500000, 3000000, 4000000,
                5000000, 7500000, 10000000, 15000000, 20000000, 25000000, 30000000, 40000000,
                PropertySearchCriteriaUtilities.MAX_PRICE_VALUE_COMMERCIAL
            };
        }

        /// <summary>
        /// Gets the stops of the (monthly) lease price slider (1 to 10,001).
        /// </summary>
        public static int[] DefaultLeasePriceFilterValueStops()
        {
            return new[]
            {
                1, 250, 500, 750, 1000, 1250, 1500, 1750, 2000, 2500, 3000, 3500, 4000, 5000, 6000, 7500,
                PropertySearchCriteriaUtilities.MAX_LEASE_PRICE_VALUE
            };
        }

        /// <summary>
        /// Gets the stops of the bedrooms and bathrooms sliders (0 to 5).
        /// </summary>
        public static int[] DefaultBedBathFilterValueStops()
        {
            // Range(0, max + 1) gives 0 through MAX_BEDS_AND_BATHS inclusive; 0 is "any".
            return Enumerable.Range(0, PropertySearchCriteriaUtilities.MAX_BEDS_AND_BATHS + 1).ToArray();
        }

        /// <summary>
        /// Gets the stops of the living area slider in sqft (1 to 10,001).
        /// </summary>
        public static int[] DefaultLivingAreaFilterValueStops()
        {
            return new[]
            {
                1, 500, 750, 1000, 1250, 1500, 1750, 2000, 2250, 2500, 2750, 3000, 3500, 4000, 4500, 5000, 6000,
                7000, 8000, 9000, PropertySearchCriteriaUtilities.MAX_LIVING_AREA_IN_SQFT
            };
        }

        /// <summary>
        /// Gets the stops of the building size slider in sqft (1 to 100,001).
        /// </summary>
        public static int[] DefaultBuildingSizeFilterValueStops()
        {
            return new[]
            {
                1, 1000, 2500, 5000, 7500, 10000, 15000, 20000, 25000, 30000, 40000, 50000, 60000, 75000,
                PropertySearchCriteriaUtilities.MAX_BUILDING_SIZE_IN_SQFT
            };
        }

        /// <summary>
        /// Gets the stops of the lot size slider in sqft (1 to 4,356,001, i.e. 100 acres): sqft up to 10,000, then acres.
        /// </summary>
        public static int[] DefaultLotSizeFilterValueStops()
        {
            // Above 10,000 the stops are acres at 43,560 sqft each: 10890 is a quarter acre, 43560
            // one acre and 2178000 fifty acres.
            return new[]
            {
                1, 1000, 2000, 3000, 4000, 5000, 7500, 10000,
                10890, 21780, 43560, 87120, 217800, 435600, 871200, 2178000,
                PropertySearchCriteriaUtilities.MAX_LOT_SIZE_IN_SQFT
            };
        }

        /// <summary>
        /// Gets the stops of the residential units slider (1 to 11).
        /// </summary>
        public static int[] DefaultResidentialUnitFilterValueStops()
        {
            // Range(1, max) gives 1 through MAX_UNITS_RESIDENTIAL inclusive, the last stop being
            // "no limit".
            return Enumerable.Range(1, PropertySearchCriteriaUtilities.MAX_UNITS_RESIDENTIAL).ToArray();
        }

        /// <summary>
        /// Gets the stops of the commercial units slider (1 to 251).
        /// </summary>
        public static int[] DefaultCommercialUnitFilterValueStops()
        {
            return new[]
            {
                1, 2, 3, 4, 5, 10, 15, 20, 25, 50, 75, 100, 150, 200, PropertySearchCriteriaUtilities.MAX_UNITS_COMMERCIAL
            };
        }

        /// <summary>
        /// Gets the stops of the year built slider (1 to this year).
        /// </summary>
        public static int[] DefaultYearBuiltValueStops()
        {
            var maxYear = PropertySearchCriteriaUtilities.MAX_YEAR_BUILT;
            var years = new[] { 1900, 1920, 1940, 1950, 1960, 1970, 1980, 1990, 2000, 2005, 2010, 2015, 2020 };
            // The stops are the fixed years below the max, then each multiple of 5 from 2021 to
            // max - 1, then the max itself, with no repeats; a max of 2031 ends 2020, 2025, 2030,
            // 2031. Math.Max keeps the count from going negative when the max is before 2021,
            // which Enumerable.Range would reject.
            return new[] { 1 }
                .Concat(years.Where(year => year < maxYear))
                .Concat(Enumerable.Range(2021, Math.Max(0, maxYear - 2021)).Where(year => year % 5 == 0))
                .Concat(new[] { maxYear })
                .ToArray();
        }

        #endregion
    }
}
