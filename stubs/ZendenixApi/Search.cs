// Stand-in for ZENDENIX's back-end: geometry, the filtering, sorting and paging of the seeded properties and schools by the
// request's criteria, and the SDK view models made from a property.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZendenixApi
{
    public static class Geo
    {
        public static GeoPointModel Copy(GeoPointModel p) => p == null ? null : new GeoPointModel { Latitude = p.Latitude, Longitude = p.Longitude };

        public static double Miles(GeoPointModel a, GeoPointModel b)
        {
            if (a == null || b == null) return double.MaxValue;
            double R = 3958.8, la1 = Rad(a.Latitude), la2 = Rad(b.Latitude), dLa = la2 - la1, dLo = Rad(b.Longitude - a.Longitude);
            var h = Math.Sin(dLa / 2) * Math.Sin(dLa / 2) + Math.Cos(la1) * Math.Cos(la2) * Math.Sin(dLo / 2) * Math.Sin(dLo / 2);
            return 2 * R * Math.Asin(Math.Min(1, Math.Sqrt(h)));
        }

        private static double Rad(decimal degrees) => (double)degrees * Math.PI / 180;

        /// <summary>Within the circle: first the bounding rectangle of 002's GeoUtilities, then the true distance.</summary>
        public static bool InCircle(GeoPointModel point, GeoPointModel center, decimal miles) =>
            center != null && center.GetBoundingRectangle(miles * 1.609344m).ContainsCentroid(point) && Miles(point, center) <= (double)miles;

        public static bool InPolygon(GeoPointModel point, List<GeoPointModel> polygon)
        {
            if (point == null || polygon == null || polygon.Count < 3) return false;
            bool inside = false;
            for (int i = 0, j = polygon.Count - 1; i < polygon.Count; j = i++)
            {
                var pi = polygon[i]; var pj = polygon[j];
                if ((pi.Latitude > point.Latitude) != (pj.Latitude > point.Latitude) &&
                    point.Longitude < (pj.Longitude - pi.Longitude) * (point.Latitude - pi.Latitude) / (pj.Latitude - pi.Latitude) + pi.Longitude)
                {
                    inside = !inside;
                }
            }
            return inside;
        }

        /// <summary>A circle as a polygon of 48 points.</summary>
        public static GeoPolygonModel Circle(GeoPointModel center, double miles, Func<double, double> stretch = null)
        {
            var points = new List<GeoPointModel>();
            for (int i = 0; i < 48; i++)
            {
                var angle = i * 2 * Math.PI / 48;
                var r = miles * (stretch?.Invoke(angle) ?? 1);
                var dLat = r / 69.0 * Math.Cos(angle);
                var dLng = r / (69.0 * Math.Cos(Rad(center.Latitude))) * Math.Sin(angle);
                points.Add(new GeoPointModel { Latitude = Math.Round(center.Latitude + (decimal)dLat, 6), Longitude = Math.Round(center.Longitude + (decimal)dLng, 6) });
            }
            return new GeoPolygonModel { Points = points };
        }

        public static GeoPointModel Center(List<GeoPointModel> points) => points == null || points.Count == 0 ? null
            : new GeoPointModel { Latitude = Math.Round(points.Average(p => p.Latitude), 6), Longitude = Math.Round(points.Average(p => p.Longitude), 6) };

        public static GeoRectangleModel Bounds(IEnumerable<GeoPointModel> points)
        {
            var list = points.Where(p => p != null).ToList();
            if (list.Count == 0) return null;
            var r = new GeoRectangleModel { NorthLatitude = list.Max(p => p.Latitude), SouthLatitude = list.Min(p => p.Latitude), EastLongitude = list.Max(p => p.Longitude), WestLongitude = list.Min(p => p.Longitude) };
            r.Centroid = r.Center();
            return r;
        }
    }

    /// <summary>A search area read from the criteria: circles, polygons and lists of properties; empty means anywhere.</summary>
    public class Area
    {
        public List<(GeoPointModel Center, decimal Miles)> Circles = new();
        public List<List<GeoPointModel>> Polygons = new();
        public HashSet<int> PropertyIds = new();
        public HashSet<string> ListingIds = new(StringComparer.OrdinalIgnoreCase), Apns = new(StringComparer.OrdinalIgnoreCase);
        public List<(string Street, List<GeoPointModel> Place)> Streets = new();
        public GeoRectangleModel Box;
        public bool IsEmpty => Circles.Count == 0 && Polygons.Count == 0 && PropertyIds.Count == 0 && ListingIds.Count == 0 && Apns.Count == 0 && Streets.Count == 0;

        public GeoPointModel Center => Circles.Count > 0 ? Circles[0].Center : Polygons.Count > 0 ? Geo.Center(Polygons[0]) : null;

        public bool Contains(Property p) =>
            (Box == null || Box.ContainsCentroid(p.Centroid)) &&
            (IsEmpty || Circles.Any(c => Geo.InCircle(p.Centroid, c.Center, c.Miles)) || Polygons.Any(poly => Geo.InPolygon(p.Centroid, poly))
             || PropertyIds.Contains(p.PropertyId) || Apns.Contains(p.Apn) || p.Listings.Any(l => ListingIds.Contains(l.ListingId))
             || Streets.Any(s => p.StreetAddress.Contains(s.Street, StringComparison.OrdinalIgnoreCase) && (s.Place == null || Geo.InPolygon(p.Centroid, s.Place))));

        public bool Contains(GeoPointModel point) =>
            (Box == null || Box.ContainsCentroid(point)) &&
            (IsEmpty || Circles.Any(c => Geo.InCircle(point, c.Center, c.Miles)) || Polygons.Any(poly => Geo.InPolygon(point, poly)));

        public List<GeoPolygonModel> AsPolygons() => Circles.Select(c => Geo.Circle(c.Center, (double)c.Miles))
            .Concat(Polygons.Select(p => new GeoPolygonModel { Points = p })).ToList();
    }

    public class Search
    {
        private readonly Store store;
        public Search(Store store) { this.store = store; }

        public static readonly PropertyType[] Residential = { PropertyType.SingleFamily, PropertyType.MultifamilyMultiplex, PropertyType.FarmRanch, PropertyType.MobileManufactured, PropertyType.CondoTownhouseApt, PropertyType.CoOp, PropertyType.LotLand, PropertyType.OtherResidential };

        #region Areas
        public Area ReadArea(SearchAreaModel model, bool ignoreBox = true)
        {
            var area = new Area();
            if (model == null) return area;
            foreach (var d in model.AddressDetails ?? new List<AddressDetailModel>())
            {
                var type = d.AddressDetailAddressType != AddressType.NotAssigned ? d.AddressDetailAddressType : d.AddressType;
                var polygons = (d.Polygons?.Count > 0 ? d.Polygons : d.ShownPolygons) ?? new List<GeoPolygonModel>();
                area.Polygons.AddRange(polygons.Where(p => p?.Points?.Count >= 3).Select(p => p.Points));
                if (d.RadiusInMiles > 0 && (d.AddressDetailCentroid ?? d.Centroid) != null) area.Circles.Add((d.AddressDetailCentroid ?? d.Centroid, d.RadiusInMiles.Value));
                d.PropertyIds?.ForEach(id => area.PropertyIds.Add(id));
                d.ApnsOrTaxIds?.ForEach(a => area.Apns.Add(a));
                d.ListingIds?.ForEach(l => area.ListingIds.Add(l));
                if (!string.IsNullOrEmpty(d.ApnOrTaxId)) area.Apns.Add(d.ApnOrTaxId);
                if (type == AddressType.Property && d.PropertyId != null) area.PropertyIds.Add(d.PropertyId.Value);
                if (type == AddressType.Property && !string.IsNullOrEmpty(d.ListingId)) area.ListingIds.Add(d.ListingId);
                if (type == AddressType.Street && !string.IsNullOrEmpty(d.Street)) area.Streets.Add((d.Street, d.PlaceId == null ? null : store.Place(d.PlaceId.Value)?.Polygon));
                else if (d.PlaceId != null && polygons.Count == 0) AddPlace(area, d.PlaceId.Value);
                if (type == AddressType.School && d.SchoolId != null && store.School(d.SchoolId) is School s) area.Circles.Add((s.Centroid, 1m));
            }
            if (area.IsEmpty && model.SearchAreaMapPolygons != null)
                area.Polygons.AddRange(model.SearchAreaMapPolygons.Where(p => p?.Points?.Count >= 3).Select(p => p.Points));
            if (area.IsEmpty && !string.IsNullOrWhiteSpace(model.UserQuery))
            {
                var match = Suggest(model.UserQuery, null, LocationSearchType.Property, null).FirstOrDefault();
                if (match?.PropertyId != null) area.PropertyIds.Add(match.PropertyId.Value);
                else if (match?.PlaceId != null) AddPlace(area, match.PlaceId.Value);
                else area.Streets.Add((model.UserQuery.Trim(), null));
            }
            if (model.ExpandAreaInMiles > 0)
                area.Circles = area.Circles.Select(c => (c.Center, c.Miles + model.ExpandAreaInMiles.Value)).ToList();
            if (!ignoreBox && model.MapBoundingBox != null) area.Box = model.MapBoundingBox;
            return area;
        }

        /// <summary>A place's outline; a school district stands for the towns it serves.</summary>
        public void AddPlace(Area area, int placeId)
        {
            var place = store.Place(placeId);
            if (place != null) { area.Polygons.Add(place.Polygon); return; }
            var district = store.Data.Districts.FirstOrDefault(d => d.PlaceId == placeId);
            district?.CityPlaceIds.Select(id => store.Place(id)).Where(p => p != null).ToList().ForEach(p => area.Polygons.Add(p.Polygon));
        }
        #endregion

        #region Properties
        /// <summary>The properties the criteria select, each with the listing that made it match (null: public record).</summary>
        public List<(Property Property, Listing Listing)> Filter(PropertySearchCriteriaModel c, User user)
        {
            var area = ReadArea(c.SearchArea, c.IgnoreMapBoundingBox != false);
            var mode = c.PropertyMode is PropertyMode.Residential or PropertyMode.Commercial ? c.PropertyMode : null;
            var result = new List<(Property, Listing)>();
            foreach (var p in store.PropertiesIn(mode))
            {
                if (!area.Contains(p) || !MatchesStatus(p, c, user, out var listing) || !MatchesFacts(p, listing, c)) continue;
                result.Add((p, listing));
            }
            return result;
        }

        private static bool InWindow(DateTime? date, int? daysFrom, int? daysTo, DateTime? dateFrom = null, DateTime? dateTo = null)
        {
            if (daysFrom == null && daysTo == null && dateFrom == null && dateTo == null) return true;
            if (date == null) return false;
            return (daysFrom == null || date >= Store.Today.AddDays(daysFrom.Value)) && (daysTo == null || date <= Store.Today.AddDays(daysTo.Value))
                && (dateFrom == null || date >= dateFrom) && (dateTo == null || date <= dateTo);
        }

        private bool MatchesStatus(Property p, PropertySearchCriteriaModel c, User user, out Listing matched)
        {
            matched = null;
            var onMarket = p.Listings.Where(l => l.IsOnMarket).OrderBy(l => l.ListedDaysAgo).ToList();
            // a distressed search names distressed statuses only; the app's defaults name them all, non-distressed too
            if (c.IncludeDistressedStatuses?.Any(s => s is DistressedStatus.PreForeclosure or DistressedStatus.Foreclosure or DistressedStatus.Foreclosed) == true
                && !c.IncludeDistressedStatuses.Contains(DistressedStatus.NonDistressed))
            {
                if (!c.IncludeDistressedStatuses.Contains(p.DistressedStatus)) return false;
                if (!InWindow(p.DistressedDaysAgo == null ? null : Store.Today.AddDays(-p.DistressedDaysAgo.Value), c.DistressedRecordingDaysFrom, c.DistressedRecordingDaysTo)) return false;
                matched = p.Primary;
                return true;
            }
            if (c.IncludeOnlyOpenHouses == true)
            {
                matched = onMarket.FirstOrDefault(l => l.OpenHouses.Any(o => InWindow(o.Date, c.OpenHouseDaysFrom ?? 0, c.OpenHouseDaysTo)));
                return matched != null && (matched.ForLease ? c.IncludeTransactionTypeForLease != false : c.IncludeTransactionTypeForSale != false);
            }
            if (c.ChangedListPriceDaysFrom != null || c.ChangedListPriceDaysTo != null)
            {
                if (!onMarket.Any(l => l.PriceChanges.Any(pc => InWindow(Store.Today.AddDays(-pc.DaysAgo), c.ChangedListPriceDaysFrom, c.ChangedListPriceDaysTo)))) return false;
                if (c.IsChangedListPriceIndependent == true) { matched = onMarket.First(); return true; }
            }
            var ranges = c.ListingStatusDateRanges?.Where(r => r != null).ToList() ?? new List<ListingStatusDateRange>();
            var statuses = ranges.Count > 0 ? ranges
                : new[] { ListingStatus.Active, ListingStatus.ComingSoon, ListingStatus.ActiveUnderContract, ListingStatus.Pending }.Select(s => new ListingStatusDateRange { ListingStatus = s }).ToList();
            foreach (var l in p.Listings.OrderBy(l => l.ListedDaysAgo))
            {
                if (l.ForLease ? c.IncludeTransactionTypeForLease == false : c.IncludeTransactionTypeForSale == false) continue;
                foreach (var r in statuses)
                {
                    if (r.ListingStatus == l.Status && InWindow(l.Status == ListingStatus.Closed ? l.CloseDate : l.ListDate, r.DaysFrom, r.DaysTo, r.DateFrom, r.DateTo)) { matched = l; return true; }
                }
            }
            if (onMarket.Count > 0) return false;
            if (c.IncludeTransactionTypePublicRecord == true)
            {
                if (ranges.Count == 0 || ranges.Any(r => r.ListingStatus is ListingStatus.PublicRecord or ListingStatus.NotAssigned)) return true;
                var closed = ranges.FirstOrDefault(r => r.ListingStatus == ListingStatus.Closed);
                if (closed != null && !p.Listings.Any() && InWindow(p.LastSaleDate, closed.DaysFrom, closed.DaysTo, closed.DateFrom, closed.DateTo)) return true;
            }
            return c.IncludeSoldNotListed == true && !p.Listings.Any() && p.LastSaleDaysAgo <= store.RecentlyClosedDays(null, p.PropertyMode);
        }

        public static int PriceOf(Property p, Listing l) => l?.CurrentPrice ?? p.EstimatedValue;

        private static bool InRange(decimal? value, decimal? from, decimal? to, bool nullsPass)
        {
            if (from == null && to == null) return true;
            if (value == null || value == 0) return nullsPass;
            return (from == null || value >= from) && (to == null || value <= to);
        }

        private static bool MatchesFacts(Property p, Listing l, PropertySearchCriteriaModel c)
        {
            var nulls = c.IncludePropertiesWithZeroOrNullValues == true;
            if (c.PropertyTypeIds?.Count > 0 && !c.PropertyTypeIds.Any(id => id == (int)p.PropertyType
                || (id == (int)PropertyType.AllResidential && Residential.Contains(p.PropertyType))
                || (id == (int)PropertyType.AllCommercial && !Residential.Contains(p.PropertyType))
                || (id == (int)PropertyType.SingleFamilyAndCondoTownhouseAptResidential && p.PropertyType is PropertyType.SingleFamily or PropertyType.CondoTownhouseApt)))
                return false;
            decimal price = PriceOf(p, l);
            decimal? PerUnit(PricePerUnitType? type) => type switch
            {
                PricePerUnitType.PerLivingSqFt => p.LivingAreaSqFt > 0 ? price / p.LivingAreaSqFt : null,
                PricePerUnitType.PerBuildingSqFt => p.BuildingSizeSqFt > 0 ? price / p.BuildingSizeSqFt : null,
                PricePerUnitType.PerLeasableSqFt => p.BuildingSizeSqFt > 0 ? price / p.BuildingSizeSqFt : null,
                PricePerUnitType.PerLotSqFt => p.LotSizeSqFt > 0 ? price / p.LotSizeSqFt : null,
                PricePerUnitType.PerLotAcre => p.LotSizeSqFt > 0 ? price / (p.LotSizeSqFt / 43560m) : null,
                _ => price
            };
            if (l?.ForLease == true) { if (!InRange(PerUnit(c.LeasePricePerUnitType), c.LeasePriceFrom, c.LeasePriceTo, nulls)) return false; }
            else if (!InRange(PerUnit(c.PricePerUnitType), c.PriceFrom, c.PriceTo, nulls)) return false;
            if (!InRange(p.Bedrooms, c.BedroomsFrom, c.BedroomsTo, nulls) || !InRange(p.Bathrooms, c.BathroomsFrom, c.BathroomsTo, nulls)) return false;
            if (!InRange(p.LivingAreaSqFt, c.LivingAreaInSqFtFrom, c.LivingAreaInSqFtTo, nulls) || !InRange(p.BuildingSizeSqFt, c.BuildingSizeInSqFtFrom, c.BuildingSizeInSqFtTo, nulls)) return false;
            if (!InRange(p.BuildingSizeSqFt, c.LeasableSizeInSqFtFrom, c.LeasableSizeInSqFtTo, nulls) || !InRange(p.LotSizeSqFt, c.LotSizeInSqFtFrom, c.LotSizeInSqFtTo, nulls)) return false;
            if (!InRange(p.Units, c.UnitsFrom, c.UnitsTo, nulls) || !InRange(p.YearBuilt, c.YearBuiltFrom, c.YearBuiltTo, nulls)) return false;
            if (!InRange(DateTime.UtcNow.Year - p.OwnedSinceYear, c.OwnedSinceYearsFrom, c.OwnedSinceYearsTo, nulls)) return false;
            if (!string.IsNullOrWhiteSpace(c.Zoning) && !(p.Zoning ?? "").Contains(c.Zoning.Trim(), StringComparison.OrdinalIgnoreCase)) return false;
            if (c.LandUseCodes?.Count > 0 && !c.LandUseCodes.Contains(p.LandUseCode, StringComparer.OrdinalIgnoreCase)) return false;
            if (c.IncludeOnlyOwnerOccupied == true && !p.OwnerOccupied) return false;
            if (c.IncludeOnlyAbsenteeOwner == true && p.OwnerOccupied) return false;
            if (c.OwnerOrCommercialTenantNames?.Count > 0 && !c.OwnerOrCommercialTenantNames.Any(n => $"{p.Owner1} {p.Owner2}".Contains(n, StringComparison.OrdinalIgnoreCase))) return false;
            if (c.Keywords?.Count > 0)
            {
                var text = string.Join(" ", new[] { p.StreetAddress, l?.Remarks }.Concat(p.InteriorFeatures).Concat(p.ExteriorFeatures));
                if (!c.Keywords.Any(k => !string.IsNullOrWhiteSpace(k) && text.Contains(k.Trim(), StringComparison.OrdinalIgnoreCase))) return false;
            }
            return true;
        }

        public SortColumn SortColumnOf(SortingModel sorting) => store.Data.SortColumns.FirstOrDefault(s => s.Id == sorting?.CurrentSortColumnId);

        /// <summary>The sort a new search starts with: the first column in its own direction.</summary>
        public SortingModel DefaultSorting() => new SortingModel { CurrentSortColumnId = store.Data.SortColumns.First().Id, CurrentSortDirection = store.Data.SortColumns.First().Direction };

        public bool IsDefaultSort(SortingModel sorting) => SortColumnOf(sorting) is not SortColumn column || (column == store.Data.SortColumns.First() && sorting.CurrentSortDirection == column.Direction);

        public List<(Property Property, Listing Listing)> Sort(List<(Property Property, Listing Listing)> items, SortingModel sorting, GeoPointModel from)
        {
            var column = SortColumnOf(sorting) ?? store.Data.SortColumns.First();
            var direction = sorting?.CurrentSortDirection is SortDirection.Ascending or SortDirection.Descending ? sorting.CurrentSortDirection : column.Direction;
            Func<(Property Property, Listing Listing), IComparable> key = column.Field switch
            {
                "price" => x => PriceOf(x.Property, x.Listing),
                "bedrooms" => x => x.Property.Bedrooms ?? -1,
                "bathrooms" => x => x.Property.Bathrooms ?? -1,
                "livingArea" => x => x.Property.LivingAreaSqFt ?? -1,
                "buildingSize" => x => x.Property.BuildingSizeSqFt ?? -1,
                "lotSize" => x => x.Property.LotSizeSqFt ?? -1,
                "yearBuilt" => x => x.Property.YearBuilt ?? -1,
                "distance" => x => Geo.Miles(x.Property.Centroid, from),
                "address" => x => x.Property.StreetAddress.Split(' ', 2).Last() + x.Property.StreetAddress,
                _ => x => x.Listing?.ListDate ?? DateTime.MinValue
            };
            var ordered = direction == SortDirection.Ascending ? items.OrderBy(key) : items.OrderByDescending(key);
            return ordered.ThenBy(x => x.Property.PropertyId).ToList();
        }

        public static PagingViewModel Page<T>(List<T> all, int pageIndex, int pageSize, out List<T> page)
        {
            pageSize = pageSize > 0 ? pageSize : 50;
            var last = Math.Max(0, (all.Count + pageSize - 1) / pageSize - 1);
            pageIndex = Math.Clamp(pageIndex, 0, last);
            page = all.Skip(pageIndex * pageSize).Take(pageSize).ToList();
            return new PagingViewModel
            {
                CurrentPageIndex = pageIndex, CurrentPageSize = pageSize, LastPageIndex = last, ItemsCount = all.Count,
                ShowNextPage = pageIndex < last, NextPageIndex = pageIndex < last ? pageIndex + 1 : null
            };
        }

        /// <summary>Runs stored criteria: filter, sort, page.</summary>
        public PropertySearchViewModel Run(PropertySearchCriteriaModel c, User user, string baseUrl, int? maxCount = null, bool isDefaultFilters = false)
        {
            var found = Filter(c, user);
            var area = ReadArea(c.SearchArea);
            var sorted = Sort(found, c.Sorting, area.Center ?? UserCentroid(user));
            if (maxCount > 0) sorted = sorted.Take(maxCount.Value).ToList();
            var paging = Page(sorted, c.Paging?.CurrentPageIndex ?? 0, c.Paging?.CurrentPageSize ?? 50, out var page);
            return new PropertySearchViewModel
            {
                AreaName = c.SearchArea?.AreaName ?? c.SearchOrAreaName ?? c.SearchArea?.UserQuery,
                Paging = paging,
                Results = page.Select(x => Detail(x.Property, x.Listing, user, baseUrl)).ToList(),
                HasTooManyResults = found.Count > 500,
                HasDefaultSort = IsDefaultSort(c.Sorting),
                HasDefaultFilters = isDefaultFilters
            };
        }

        public GeoPointModel UserCentroid(User user) => Geo.Copy(store.Place(user?.HomePlaceId)?.Centroid ?? store.Data.Places.FirstOrDefault(p => p.AddressType == AddressType.City)?.Centroid);
        #endregion

        #region Property views
        public static string Money(decimal value) => "$" + value.ToString("N0", CultureInfo.InvariantCulture);
        public static string Short(decimal value) => value >= 1_000_000 ? $"${value / 1_000_000m:0.#}M" : value >= 1000 ? $"${value / 1000m:0}K" : $"${value:0}";

        public static string StatusText(Property p, Listing l) => l == null ? (p.DistressedStatus is DistressedStatus.PreForeclosure ? "Pre-Foreclosure" : p.DistressedStatus is DistressedStatus.Foreclosure ? "Foreclosure" : "Public Record") : l.Status switch
        {
            ListingStatus.Active => l.ForLease ? "For Lease" : "For Sale",
            ListingStatus.ComingSoon => "Coming Soon",
            ListingStatus.ActiveUnderContract => "Active Under Contract",
            ListingStatus.Pending => "Pending",
            ListingStatus.Closed => $"{(l.ForLease ? "Leased" : "Sold")} {l.CloseDate:M/d/yyyy}",
            _ => "Off Market"
        };

        public static string TypeText(PropertyType type) => type switch
        {
            PropertyType.SingleFamily => "Single Family", PropertyType.MultifamilyMultiplex => "Multifamily", PropertyType.CondoTownhouseApt => "Condo/Townhouse",
            PropertyType.LotLand => "Lot/Land", PropertyType.RestaurantBar => "Restaurant/Bar", PropertyType.HotelMotel => "Hotel/Motel", _ => type.ToString()
        };

        public static string LotText(long? sqft, bool disableConversion) => sqft == null ? null
            : !disableConversion && sqft >= 10890 ? $"{sqft / 43560m:0.##} acres" : $"{sqft:N0} sq ft";

        public string PhotoUrl(string baseUrl, int propertyId, int n) => $"{baseUrl}/v20190417/photos/properties/{propertyId}/{n}.png";

        public PropertySearchDetailViewModel Detail(Property p, Listing l, User user, string baseUrl)
        {
            var d = new PropertySearchDetailViewModel();
            Fill(d, p, l, user, baseUrl);
            return d;
        }

        public T Fill<T>(T d, Property p, Listing l, User user, string baseUrl) where T : PropertySearchDetailViewModel
        {
            var newDays = store.ActiveNewDays(user, p.PropertyMode);
            var closedDays = store.RecentlyClosedDays(user, p.PropertyMode);
            var open = l?.IsOnMarket == true ? l.OpenHouses.Where(o => o.InDays >= 0 && o.InDays <= 7).OrderBy(o => o.InDays).FirstOrDefault() : null;
            var isNew = l?.Status == ListingStatus.Active && l.ListedDaysAgo <= newDays;
            var price = PriceOf(p, l);
            var saved = user != null && user.State.SavedProperties.TryGetValue(p.PropertyId, out var s) ? s : null;
            d.ZipPlaceId = p.ZipPlaceId; d.PropertyId = p.PropertyId; d.OrgId = l?.OrgId; d.ListingId = l?.ListingId;
            (d.FeaturedTag, d.FeaturedTagType) = open != null ? ($"Open {open.Date:ddd M/d} {open.Start}", FeaturedTagType.OpenHouse)
                : p.DistressedStatus is DistressedStatus.PreForeclosure or DistressedStatus.Foreclosure or DistressedStatus.Foreclosed ? (StatusText(p, null) == "Public Record" ? "Foreclosed" : StatusText(p, null), FeaturedTagType.Distressed)
                : l?.Status == ListingStatus.ComingSoon ? ("Coming Soon", FeaturedTagType.ComingSoon)
                : isNew ? ("New", FeaturedTagType.New)
                : l?.Status == ListingStatus.Closed && l.ClosedDaysAgo <= closedDays ? ("Recently Sold", FeaturedTagType.RecentlyClosed)
                : ((string)null, (FeaturedTagType?)null);
            d.IsSaved = saved != null; d.CustomName = saved?.DisplayName; d.IsCurrentUsersListing = store.IsUsersListing(user, l);
            d.Centroid = Geo.Copy(p.Centroid);
            var photos = Math.Max(1, l?.PhotoCount ?? 1);
            d.ImageUrls = Enumerable.Range(1, photos).Select(n => PhotoUrl(baseUrl, p.PropertyId, n)).ToList();
            d.ListingPhotoCount = l?.PhotoCount; d.LoadedAllImageUrls = true;
            d.StatusAsString = StatusText(p, l);
            (d.StatusRowType, d.PropertyStatusIcon) = l == null ? (StatusRowType.PublicRecord, p.DistressedStatus > DistressedStatus.NonDistressed ? PropertyStatusIcon.RedSquare : PropertyStatusIcon.GraySquare) : l.Status switch
            {
                ListingStatus.Active or ListingStatus.ComingSoon => (l.ForLease ? StatusRowType.ForLeaseActive : StatusRowType.ForSaleActive,
                    (PropertyStatusIcon)((l.ForLease ? 9 : 1) + (l.Status == ListingStatus.ComingSoon ? 3 : open != null ? 2 : isNew ? 1 : 0))),
                ListingStatus.ActiveUnderContract => (StatusRowType.ActiveUnderContract, PropertyStatusIcon.RedCircle),
                ListingStatus.Pending => (StatusRowType.Pending, PropertyStatusIcon.RedCircle),
                ListingStatus.Closed => (StatusRowType.Closed, l.ForLease ? PropertyStatusIcon.BlackCircleWithYellowInnerCircle : PropertyStatusIcon.BlackCircleWithBlueInnerCircle),
                _ => (StatusRowType.OffMarket, PropertyStatusIcon.GraySquare)
            };
            d.MapPinLabel = Short(price);
            d.PropertyType = p.PropertyType; d.PropertyTypeDescription = TypeText(p.PropertyType);
            d.TransactionType = l == null ? "Public Record" : l.ForLease ? "For Lease" : "For Sale";
            d.PrimaryPrice = Money(price); d.PrimaryPriceSuffix = l?.ForLease == true ? "/mo" : null; d.IsEstimatedValueRvm = l == null;
            if (l == null) { d.SecondaryPrice = Money(p.LastSalePrice); d.SecondaryPriceSuffix = $"sold {p.LastSaleDate:M/yyyy}"; }
            else if (l.OriginalListPrice != l.ListPrice && l.IsOnMarket) { d.SecondaryPrice = Money(l.OriginalListPrice); d.SecondaryPriceSuffix = "original"; d.IsListPriceChangeIncrease = l.ListPrice > l.OriginalListPrice; }
            d.ListDate = l?.ListDate;
            d.Bedrooms = p.Bedrooms; d.Bathrooms = p.Bathrooms; d.YearBuilt = p.YearBuilt; d.Units = p.Units; d.Zoning = p.Zoning;
            d.LivingArea = p.LivingAreaSqFt == null ? null : $"{p.LivingAreaSqFt:N0} sq ft";
            d.BuildingSize = p.BuildingSizeSqFt == null ? null : $"{p.BuildingSizeSqFt:N0} sq ft";
            d.LotSizeLabel = "Lot"; d.LotSize = LotText(p.LotSizeSqFt, false);
            (d.PricePerSize, d.PricePerSizeType) = p.LivingAreaSqFt > 0 ? ((long?)(price / p.LivingAreaSqFt), (PricePerSizeType?)PricePerSizeType.LivingAreaPerSqFt)
                : p.BuildingSizeSqFt > 0 ? (price / p.BuildingSizeSqFt, PricePerSizeType.BuildingSizePerSqFt)
                : p.LotSizeSqFt > 0 ? ((long?)(price / (p.LotSizeSqFt.Value / 43560m)), PricePerSizeType.LotSizePerAcre) : (null, null);
            d.StreetAddress = p.StreetAddress; d.CityStateZip = p.CityStateZip;
            d.OwnerName1 = p.Owner1; d.OwnerName2 = p.Owner2; d.Apn = p.Apn; d.TaxId = p.Apn.Replace("-", "");
            d.HasMultipleListings = p.Listings.Count > 1;
            return d;
        }

        public SurroundingPropertyViewModel Surrounding(Property p, Listing l, User user, string baseUrl)
        {
            var d = Detail(p, l, user, baseUrl);
            return new SurroundingPropertyViewModel { ZipPlaceId = p.ZipPlaceId, PropertyId = p.PropertyId, OrgId = d.OrgId, ListingId = d.ListingId, Centroid = d.Centroid, PropertyStatusIcon = d.PropertyStatusIcon, MapPinLabel = d.MapPinLabel, IsSaved = d.IsSaved };
        }
        #endregion

        #region Places, suggestions and standardization
        /// <summary>Places, districts, schools and properties whose name or address holds the query, nearest first.</summary>
        public List<LocationModel> Suggest(string query, GeoPointModel near, LocationSearchType type, PropertyMode? mode)
        {
            query = (query ?? "").Trim();
            var list = new List<(double Distance, LocationModel Location)>();
            if (query.Length == 0) return new List<LocationModel>();
            bool Has(string text) => text != null && text.Contains(query, StringComparison.OrdinalIgnoreCase);
            foreach (var place in store.Data.Places.Where(p => Has(p.FullName) || Has(p.Zip)))
                list.Add((Geo.Miles(place.Centroid, near), new LocationModel { LocationType = place.LocationType, AddressType = place.AddressType, PlaceId = place.PlaceId, Description = place.FullName, Centroid = Geo.Copy(place.Centroid), PropertyMode = mode }));
            if (type is LocationSearchType.School or LocationSearchType.SchoolDistrict)
            {
                foreach (var d in store.Data.Districts.Where(d => Has(d.Name)))
                    list.Add((0, new LocationModel { LocationType = LocationType.NonZipPlace, AddressType = AddressType.SchoolDistrict, PlaceId = d.PlaceId, Description = d.Name }));
                foreach (var s in store.Data.Schools.Where(s => type == LocationSearchType.School && (Has(s.Name) || Has(s.StreetAddress))))
                    list.Add((Geo.Miles(s.Centroid, near), new LocationModel { LocationType = LocationType.Other, AddressType = AddressType.School, Description = $"{s.Name}, {s.City}, {s.State}", Centroid = Geo.Copy(s.Centroid) }));
            }
            else
            {
                foreach (var p in store.PropertiesIn(mode))
                {
                    var listing = p.Listings.FirstOrDefault(l => string.Equals(l.ListingId, query, StringComparison.OrdinalIgnoreCase));
                    if (listing != null)
                        list.Add((-1, new LocationModel { LocationType = LocationType.ListingId, AddressType = AddressType.Property, PropertyId = p.PropertyId, OrgId = listing.OrgId, ListingId = listing.ListingId, Description = $"{listing.ListingId}: {p.FullAddress}", Centroid = Geo.Copy(p.Centroid), PropertyMode = p.PropertyMode }));
                    else if (string.Equals(p.Apn, query, StringComparison.OrdinalIgnoreCase) || string.Equals(p.Apn.Replace("-", ""), query, StringComparison.OrdinalIgnoreCase))
                        list.Add((-1, new LocationModel { LocationType = LocationType.ApnOrTaxId, AddressType = AddressType.Property, PropertyId = p.PropertyId, ApnOrTaxId = p.Apn, Description = $"{p.Apn}: {p.FullAddress}", Centroid = Geo.Copy(p.Centroid), PropertyMode = p.PropertyMode }));
                    else if (Has(p.StreetAddress) || p.FullAddress.StartsWith(query, StringComparison.OrdinalIgnoreCase))
                        list.Add((Geo.Miles(p.Centroid, near), new LocationModel { LocationType = LocationType.Property, AddressType = AddressType.Property, PropertyId = p.PropertyId, OrgId = p.Primary?.OrgId, ListingId = p.Primary?.ListingId, Description = p.FullAddress, Centroid = Geo.Copy(p.Centroid), PropertyMode = p.PropertyMode }));
                }
                var streets = store.PropertiesIn(mode).Select(p => (Street: p.StreetAddress.Split(' ', 2)[1], p)).Where(x => Has(x.Street)).GroupBy(x => (x.Street, x.p.City));
                foreach (var g in streets)
                    list.Add((Geo.Miles(g.First().p.Centroid, near) + 0.001, new LocationModel { LocationType = LocationType.Street, AddressType = AddressType.Street, PlaceId = g.First().p.CityPlaceId, Description = $"{g.Key.Street}, {g.First().p.CityStateZip}", Centroid = Geo.Center(g.Select(x => x.p.Centroid).ToList()), PropertyMode = mode }));
            }
            return list.OrderBy(x => x.Distance).Select(x => x.Location).Take(20).ToList();
        }

        /// <summary>Criteria for a location the user picked: the property, the street, or the place's outline.</summary>
        public PropertySearchCriteriaModel CriteriaFor(LocationModel location, PropertySearchCriteriaModel template)
        {
            var c = Copy(template) ?? new PropertySearchCriteriaModel { PropertyMode = location.PropertyMode ?? PropertyMode.Residential, SearchType = SearchType.Map, IncludeTransactionTypeForSale = true, IncludeTransactionTypeForLease = true };
            var detail = new AddressDetailModel { AddressType = location.AddressType ?? AddressType.NotAssigned, AddressDetailAddressType = location.AddressType ?? AddressType.NotAssigned, PlaceId = location.PlaceId, PropertyId = location.PropertyId, ListingId = location.ListingId, ApnOrTaxId = location.ApnOrTaxId, Centroid = location.Centroid, AddressDetailCentroid = location.Centroid, DisplayName = location.Description };
            if (location.LocationType == LocationType.Street) detail.Street = location.Description.Split(',')[0];
            c.SearchArea = new SearchAreaModel { SearchAreaType = SearchAreaType.AdHocArea, AreaName = location.Description, UserQuery = location.Description, AddressDetails = new List<AddressDetailModel> { detail } };
            Complete(c);
            return c;
        }

        /// <summary>Fills what the server adds to saved criteria: the area's outline, centre and names.</summary>
        public void Complete(PropertySearchCriteriaModel c)
        {
            c.SearchArea ??= new SearchAreaModel { SearchAreaType = SearchAreaType.AdHocArea };
            var area = ReadArea(c.SearchArea);
            var polygons = area.AsPolygons();
            if (polygons.Count == 0 && area.PropertyIds.Count > 0)
                polygons = area.PropertyIds.Select(store.Property).Where(p => p != null).Select(p => Geo.Circle(p.Centroid, 0.05)).ToList();
            if (polygons.Count > 0)
            {
                c.SearchArea.SearchAreaMapPolygons = polygons;
                c.SearchArea.SearchAreaBoundingRectangle = Geo.Bounds(polygons.SelectMany(p => p.Points));
                c.SearchArea.SearchAreaCentroid = c.SearchArea.SearchAreaBoundingRectangle?.Centroid;
            }
            var name = c.SearchArea.AreaName ?? c.SearchArea.UserQuery
                ?? c.SearchArea.AddressDetails?.Select(d => d.DisplayName ?? (d.RadiusInMiles > 0 ? $"{d.RadiusInMiles:0.##} miles around {d.AddressDetailCentroid?.Latitude:0.####}, {d.AddressDetailCentroid?.Longitude:0.####}" : d.PlaceId != null ? store.Place(d.PlaceId)?.FullName : null)).FirstOrDefault(n => n != null)
                ?? (area.Polygons.Count > 0 ? "Map area" : "All areas");
            c.SearchArea.AreaName = name;
            c.SearchArea.AsString = c.SearchArea.AsShortString = c.SearchArea.AsUnambiguousString = name;
            c.SearchOrAreaName = c.SearchName ?? name;
            c.AsShortString = c.AsUnambiguousString = c.AsStringWithSearchAreaType = c.AsStringWithAddressType = $"{(c.PropertyMode == PropertyMode.Commercial ? "Commercial" : "Residential")} properties in {name}";
            c.SearchArea.LastUsedDateTime = c.SearchArea.LastModifiedDateTime = DateTime.UtcNow;
            if (c.SearchArea.CreatedDateTime == default) c.SearchArea.CreatedDateTime = DateTime.UtcNow;
        }

        // copied as the api reads and writes them, so a criteria model keeps the members its [DataContract] base does not list
        public static T Copy<T>(T value) where T : class => value == null ? null : ZENDENIX.Mobile.Shared.ObjectSerializer.Api.JsonDeserialize<T>(ZENDENIX.Mobile.Shared.ObjectSerializer.Api.JsonSerialize(value));

        public PropertyAddressStandardizationResultModel Standardize(string query, LocationModel picked, PropertySearchCriteriaModel template, GeoPointModel near, PropertyMode? mode)
        {
            // the location sent along is the app's top suggestion: it stands for the query when it reads as the query does
            var matches = picked != null && (picked.PlaceId != null || picked.PropertyId != null || picked.LocationType == LocationType.Street)
                && (string.IsNullOrWhiteSpace(query) || picked.Description?.StartsWith(query.Trim(), StringComparison.OrdinalIgnoreCase) == true) ? new List<LocationModel> { picked }
                : Suggest(query ?? picked?.Description, near, LocationSearchType.Property, mode);
            if (matches.Count > 1 && !string.IsNullOrWhiteSpace(query))
            {
                var q = query.Trim();
                var best = matches.Where(m => m.PlaceId != null && m.LocationType != LocationType.Street && (m.Description.StartsWith(q, StringComparison.OrdinalIgnoreCase))).ToList();
                if (best.Count != 1) best = matches.Where(m => m.PropertyId != null && m.Description.StartsWith(q, StringComparison.OrdinalIgnoreCase)).ToList();
                if (best.Count == 1) matches = best;
            }
            var result = new PropertyAddressStandardizationResultModel { Matches = matches, Action = matches.Count == 0 ? LocationStandardizationAction.NoResults : matches.Count > 1 ? LocationStandardizationAction.ViewSeveralMatches : LocationStandardizationAction.ViewSearchResults };
            if (matches.Count == 1)
            {
                var m = result.SingleMatch = matches[0];
                if (m.PropertyId != null)
                {
                    var p = store.Property(m.PropertyId.Value);
                    result.Action = LocationStandardizationAction.ViewProperty;
                    result.PropertyId = p.PropertyId; result.ZipPlaceId = p.ZipPlaceId; result.OrgId = m.OrgId ?? p.Primary?.OrgId; result.ListingId = m.ListingId ?? p.Primary?.ListingId;
                }
                result.SingleMatchCriteria = CriteriaFor(m, template);
                result.SingleMatchPolygons = result.SingleMatchCriteria.SearchArea.SearchAreaMapPolygons;
            }
            return result;
        }
        #endregion

        #region Schools
        public SchoolViewModel SchoolView(School s) => new SchoolViewModel
        {
            SchoolId = s.SchoolId, SchoolName = s.Name, SchoolLevel = s.Level, SchoolType = s.Type, StreetAddress = s.StreetAddress, City = s.City, State = s.State, Zip = s.Zip,
            Centroid = Geo.Copy(s.Centroid), Phone = s.Phone, GradesServed = s.Grades, OverallGrade = s.OverallGrade,
            SchoolDistrictName = store.Data.Districts.FirstOrDefault(d => d.PlaceId == s.DistrictPlaceId)?.Name
        };

        public List<School> SchoolsFor(Property p) => store.Data.Schools.Where(s => store.Data.Districts.Any(d => d.PlaceId == s.DistrictPlaceId && d.CityPlaceIds.Contains(p.CityPlaceId)))
            .GroupBy(s => s.Level).Select(g => g.OrderBy(s => Geo.Miles(s.Centroid, p.Centroid)).First()).OrderBy(s => s.Level).ToList();

        public SchoolSearchesViewModel RunSchools(StoredCriteria stored, Area area, string userName)
        {
            var c = stored.SchoolCriteria;
            var levels = new List<SchoolLevelFlag>();
            if (c.IncludeElementarySchools != false) levels.Add(SchoolLevelFlag.Elementary);
            if (c.IncludeMiddleSchools != false) levels.Add(SchoolLevelFlag.Middle);
            if (c.IncludeHighSchools != false) levels.Add(SchoolLevelFlag.High);
            var center = area.Center;
            var found = store.Data.Schools.Where(s => levels.Contains(s.Level) && area.Contains(s.Centroid)
                && (string.IsNullOrWhiteSpace(c.SchoolName) || s.Name.Contains(c.SchoolName.Trim(), StringComparison.OrdinalIgnoreCase)));
            var sortColumn = c.Sorting?.CurrentSortColumnId ?? 0;
            var field = SortColumnOf(c.Sorting)?.Field;
            found = field == "schoolScore" ? found.OrderBy(s => s.Score).ThenBy(s => s.Name)
                : field == "schoolName" || center == null ? found.OrderBy(s => s.Name) : found.OrderBy(s => Geo.Miles(s.Centroid, center)).ThenBy(s => s.Name);
            if (c.Sorting?.CurrentSortDirection == SortDirection.Descending) found = found.Reverse();
            var paging = Page(found.ToList(), c.Paging?.CurrentPageIndex ?? 0, c.Paging?.CurrentPageSize ?? 50, out var page);
            var polygons = area.AsPolygons();
            return new SchoolSearchesViewModel
            {
                SearchCriteriaId = stored.Id, SearchType = SearchType.Schools, SourceSearchCriteriaId = c.SourceSearchCriteriaId, SourceSearchCriteriaType = c.CriteriaType,
                CurrentSortColumnId = sortColumn, IsDefaultSort = sortColumn == 0,
                IsDefaultFilter = c.IncludeElementarySchools != false && c.IncludeMiddleSchools != false && c.IncludeHighSchools != false && string.IsNullOrWhiteSpace(c.SchoolName),
                SearchArea = new SchoolSearchAreaViewModel { SearchAreaId = c.SearchArea?.SearchAreaId, SearchAreaMapPolygons = polygons, SearchAreaBoundingRectangle = Geo.Bounds(polygons.SelectMany(p => p.Points)), SearchAreaCentroid = center },
                Paging = paging, Results = page.Select(SchoolView).ToList(),
                SearchCriteriaAsString = $"Schools in {c.SearchArea?.AreaName ?? "the area"}", UserDisplayName = userName
            };
        }
        #endregion
    }
}
