/*
 * Builds property and school search criteria from the user's settings in AuthContext and from a
 * place searched, either a point or a rectangle, and checks the result. xUnit creates a new
 * instance for each test, so the constructor runs every time: it restarts services over a network
 * that answers "{}" and sets a 2.5-mile radius, a page size of 25 and the status day windows. The
 * expected numbers below, such as 2.5, 25, -14 and -90, come from those settings. The tests cover
 * default criteria, the radius and area builders, the ambient indicators, what Validate fills in,
 * paging, the paging text and school searches.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using Xunit;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using static ZENDENIX.Mobile.Shared.AmbientEnums;

namespace ZENDENIX.Mobile.Tests;

/// <summary>What a property or school search sends, from the user's settings and the area searched.</summary>
[Collection("AuthContext")]
public class CriteriaTests
{
    /// <summary>
    /// Assert.Same against this instance shows that the builders keep the given point as the
    /// circle's centroid rather than a copy of it.
    /// </summary>
    private static readonly GeoPointModel Here = new() { Latitude = 34.05m, Longitude = -118.25m };
    /// <summary>
    /// The corners are north 2, south 1, west 10 and east 11, which gives the points expected in
    /// the polygon test.
    /// </summary>
    private static readonly GeoRectangleModel Box = new() { NorthLatitude = 2, SouthLatitude = 1, WestLongitude = 10, EastLongitude = 11 };

    public CriteriaTests()
    {
        Services.Start(new FakeHandler(_ => FakeHandler.Json(HttpStatusCode.OK, "{}")));
        AuthContext.Settings.SearchRadiusInMiles = 2.5m;
        AuthContext.Settings.SearchResultsPageSize = 25;
        // The 14 days become DaysFrom -14 for the New indicators, and the 90 days become -90 for
        // RecentlyClosed and for Validate's recently-closed filter.
        AuthContext.ResidentialPropertyStatusDurationSettings = new PropertyStatusDurationSettingsViewModel
        {
            DefaultActiveNewWithinDurationInDays = 14,
            RecentlyClosedWithinDurationInDays = 90,
            DefaultRecentlyClosedWithinDays = 180,
        };
    }

    /// <summary>
    /// Keeps the order of the ranges, because Assert.Equal on arrays compares them element by
    /// element.
    /// </summary>
    private static ListingStatus[] Statuses(PropertySearchCriteriaModel c) => c.ListingStatusDateRanges.Select(r => r.ListingStatus).ToArray();

    [Fact]
    public void Default_TakesTheUsersPageSizeAndMode_AndSortsOnlyWhenColumnAndDirectionAreSet()
    {
        // A sort column is set but no direction yet, so the first Default call must leave Sorting
        // null.
        AuthContext.AnonymousPropertyMode = PropertyMode.Commercial;
        AuthContext.Settings.PropertySearchResultsSortColumnId = 4;
        var unsorted = PropertySearchCriteriaUtilities.Default();
        Assert.Equal((PropertyMode.Commercial, SearchType.Map, 0, 25), (unsorted.PropertyMode, unsorted.SearchType, unsorted.Paging.CurrentPageIndex, unsorted.Paging.CurrentPageSize));
        Assert.True(unsorted.IncludeTransactionTypeForSale == true && unsorted.IncludeTransactionTypeForLease == true);
        Assert.Equal(new[] { ListingStatus.Active, ListingStatus.ActiveUnderContract, ListingStatus.Pending }, Statuses(unsorted));
        Assert.Null(unsorted.Sorting);

        // Once the direction is also set, Default gives a Sorting that carries both the column and
        // the direction.
        AuthContext.Settings.PropertySearchResultsSortDirection = SortDirection.Descending;
        var sorted = PropertySearchCriteriaUtilities.Default(SearchType.Properties);
        Assert.Equal((4, SortDirection.Descending), (sorted.Sorting.CurrentSortColumnId, sorted.Sorting.CurrentSortDirection));
    }

    [Fact]
    public void RadiusSearch_NewSearchStartsAfresh_ReexecutedSearchKeepsItsFilters()
    {
        // Without a SearchCriteriaId the search counts as new: the builder returns a different
        // object, drops BedroomsFrom and takes the user's 2.5-mile radius.
        var unsaved = new PropertySearchCriteriaModel { BedroomsFrom = 3 };
        var fresh = PropertySearchCriteriaBuilder.BuildForSearchByRadius(Here, unsaved, applyUserDefaults: false);
        Assert.NotSame(unsaved, fresh);
        Assert.Null(fresh.BedroomsFrom);
        var circle = fresh.SearchArea.AddressDetails.Single();
        Assert.Equal((SearchAreaType.AdHocArea, AddressType.UserDefinedCircle, 2.5m), (fresh.SearchArea.SearchAreaType, circle.AddressType, circle.RadiusInMiles));
        Assert.Same(Here, circle.AddressDetailCentroid);

        // SearchCriteriaId 7 marks a saved search, which is updated in place, keeps its filters
        // and uses the 4-mile radius passed in.
        var saved = new PropertySearchCriteriaModel { SearchCriteriaId = 7, BedroomsFrom = 3 };
        var again = PropertySearchCriteriaBuilder.BuildForSearchByRadius(Here, saved, 4m);
        Assert.Same(saved, again);
        Assert.Equal(3, again.BedroomsFrom);
        Assert.Equal(4m, again.SearchArea.AddressDetails.Single().RadiusInMiles);
    }

    [Fact]
    public void AreaSearch_RectangleIsSentAsClosedPolygon_ReexecutedSearchKeepsItsFilters()
    {
        var byBox = PropertySearchCriteriaBuilder.BuildForSearchBySearchArea(Box, applyUserDefaults: false);
        var detail = byBox.SearchArea.AddressDetails.Single();
        Assert.Equal((SearchAreaType.AdHocArea, AddressType.UserDefinedPolygons), (byBox.SearchArea.SearchAreaType, detail.AddressType));
        // The rectangle becomes a closed ring of five points: north-east (2,11), south-east
        // (1,11), south-west (1,10), north-west (2,10), then north-east again.
        Assert.Equal(new[] { (2m, 11m), (1m, 11m), (1m, 10m), (2m, 10m), (2m, 11m) },
            detail.ShownPolygons.Single().Points.Select(p => (p.Latitude, p.Longitude)));

        var saved = new PropertySearchCriteriaModel { SearchCriteriaId = 7, BedroomsFrom = 3 };
        // Two triangles, each made of Here and two opposite corners; they end up as two polygons
        // under a single address detail.
        var shapes = new List<List<GeoPointModel>> { new() { Here, Box.NorthEastCorner(), Box.SouthWestCorner() }, new() { Here, Box.SouthEastCorner(), Box.NorthWestCorner() } };
        var again = PropertySearchCriteriaBuilder.BuildForSearchBySearchArea(shapes, saved);
        Assert.Same(saved, again);
        Assert.Equal(3, again.BedroomsFrom);
        Assert.Equal(2, again.SearchArea.AddressDetails.Single().ShownPolygons.Count);
    }

    /// <summary>
    /// Each row gives the sale, lease and public-record flags, the listing statuses, and the
    /// DaysFrom of the first status range. The New rows take -14 from the user's active-new days,
    /// and RecentlyClosed takes -90 with all three transaction types.
    /// </summary>
    [Theory]
    [InlineData(AmbientSearchIndicatorType.ForSale, true, false, false, new[] { ListingStatus.Active, ListingStatus.ActiveUnderContract }, null)]
    [InlineData(AmbientSearchIndicatorType.ForLease, false, true, false, new[] { ListingStatus.Active, ListingStatus.ActiveUnderContract }, null)]
    [InlineData(AmbientSearchIndicatorType.NewForSale, true, false, false, new[] { ListingStatus.Active }, -14)]
    [InlineData(AmbientSearchIndicatorType.NewForLease, false, true, false, new[] { ListingStatus.Active }, -14)]
    [InlineData(AmbientSearchIndicatorType.RecentlyClosed, true, true, true, new[] { ListingStatus.Closed }, -90)]
    public void AmbientIndicator_SearchesItsTransactionTypesAndStatuses(AmbientSearchIndicatorType type, bool sale, bool lease, bool publicRecord, ListingStatus[] statuses, int? daysFrom)
    {
        var c = PropertySearchCriteriaBuilder.ForSearchByAmbientSearchIndicatorType(Here, type);
        Assert.Equal((sale, lease, publicRecord), (c.IncludeTransactionTypeForSale, c.IncludeTransactionTypeForLease, c.IncludeTransactionTypePublicRecord));
        Assert.Equal(statuses, Statuses(c));
        Assert.Equal(daysFrom, c.ListingStatusDateRanges[0].DaysFrom);
        // No radius is passed, so the user's 2.5 miles is used.
        Assert.Equal(2.5m, c.SearchArea.AddressDetails.Single().RadiusInMiles);
    }

    [Fact]
    public void AmbientIndicator_OpenHousesAndDistressed_OthersAreRefused()
    {
        // Open houses take the 1-mile radius passed in, sale and lease without public record, only
        // open houses, and a window of days 0 to 30.
        var openHouses = PropertySearchCriteriaBuilder.ForSearchByAmbientSearchIndicatorType(Here, AmbientSearchIndicatorType.OpenHouse, 1m);
        Assert.Equal((true, true, false, true, 0, 30), (openHouses.IncludeTransactionTypeForSale, openHouses.IncludeTransactionTypeForLease,
            openHouses.IncludeTransactionTypePublicRecord, openHouses.IncludeOnlyOpenHouses, openHouses.OpenHouseDaysFrom, openHouses.OpenHouseDaysTo));
        Assert.Equal(1m, openHouses.SearchArea.AddressDetails.Single().RadiusInMiles);

        var distressed = PropertySearchCriteriaBuilder.ForSearchByAmbientSearchIndicatorType(Here, AmbientSearchIndicatorType.Distressed);
        Assert.True(distressed.IncludeTransactionTypeForSale == true && distressed.IncludeTransactionTypeForLease == true && distressed.IncludeTransactionTypePublicRecord == true);
        Assert.Equal(new[] { DistressedStatus.Foreclosed, DistressedStatus.Foreclosure, DistressedStatus.PreForeclosure }, distressed.IncludeDistressedStatuses);

        // NotAssigned is not one of the indicators handled, and the builder throws
        // NotSupportedException for it.
        Assert.Throws<System.NotSupportedException>(() => PropertySearchCriteriaBuilder.ForSearchByAmbientSearchIndicatorType(Here, AmbientSearchIndicatorType.NotAssigned));
    }

    /// <summary>
    /// New searches, since none has a SearchCriteriaId. NotAssigned mode gets sale and lease,
    /// leaves public record null and becomes Residential; Commercial gets all three types; a
    /// Residential APN search gets only public record.
    /// </summary>
    [Theory]
    [InlineData(PropertyMode.NotAssigned, null, true, true, null)]
    [InlineData(PropertyMode.Commercial, null, true, true, true)]
    [InlineData(PropertyMode.Residential, "12-3; 4 5;", null, null, true)]
    public void Validate_NewSearchWithoutTransactionTypes_GetsTheDefaultOnes(PropertyMode mode, string apns, bool? sale, bool? lease, bool? publicRecord)
    {
        var criteria = new PropertySearchCriteriaModel { PropertyMode = mode };
        if (apns != null)
        {
            // Worked example: "12-3; 4 5;" is split at semicolons, dashes and spaces are removed
            // and the empty last piece is dropped, giving "123" and "45".
            criteria.UpdateWithAdvancedCriteria(apnsOrTaxIds: apns);
            Assert.Equal(new[] { "123", "45" }, criteria.SearchArea.AddressDetails.Single().ApnsOrTaxIds);
            // Resetting the flag here means the true expected afterwards is what Validate sets,
            // whatever the APN update left in it.
            criteria.IncludeTransactionTypePublicRecord = null;
        }

        new PropertySearchRequestArgs { Criteria = criteria }.Validate();

        Assert.Equal((sale, lease, publicRecord), (criteria.IncludeTransactionTypeForSale, criteria.IncludeTransactionTypeForLease, criteria.IncludeTransactionTypePublicRecord));
        Assert.Equal(mode == PropertyMode.NotAssigned ? PropertyMode.Residential : mode, criteria.PropertyMode);
        // In every row Validate also fills in four distressed statuses and sets the flag that
        // converts lot size to acres.
        Assert.Equal(4, criteria.IncludeDistressedStatuses.Count);
        Assert.True(criteria.IsLotSizeConvertedToAcres);
    }

    [Fact]
    public void Validate_SavedSearchKeepsItsTypes_ClosedSalesIncludeSoldNotListed_RecentlyClosedGetsTheUsersDays()
    {
        // A saved search (SearchCriteriaId 5) keeps its unset transaction types through Validate.
        var saved = new PropertySearchCriteriaModel { SearchCriteriaId = 5, PropertyMode = PropertyMode.Residential };
        new PropertySearchRequestArgs { Criteria = saved }.Validate();
        Assert.Null(saved.IncludeTransactionTypeForSale);

        var closed = new PropertySearchCriteriaModel
        {
            SearchCriteriaId = 5,
            IncludeTransactionTypeForSale = true,
            ListingStatusDateRanges = new() { new ListingStatusDateRange { ListingStatus = ListingStatus.Closed } },
        };
        // With FilterByRecentlyClosedDate and a Closed range that has no date, Validate adds
        // sold-not-listed results and sets DaysFrom to the user's -90.
        new PropertySearchRequestArgs { Criteria = closed, FilterByRecentlyClosedDate = true }.Validate();
        Assert.True(closed.IncludeSoldNotListed);
        Assert.Equal(-90, closed.ListingStatusDateRanges[0].DaysFrom);

        // When the range carries an explicit DateFrom, Validate leaves DaysFrom null, so the
        // explicit date is not overridden.
        closed.ListingStatusDateRanges[0] = new ListingStatusDateRange { ListingStatus = ListingStatus.Closed, DateFrom = new System.DateTime(2024, 1, 1) };
        new PropertySearchRequestArgs { Criteria = closed, FilterByRecentlyClosedDate = true }.Validate();
        Assert.Null(closed.ListingStatusDateRanges[0].DaysFrom);
    }

    [Fact]
    public void NextPage_KeepsThePageSize_AndStopsAtTheLastPage()
    {
        var criteria = new PropertySearchCriteriaModel();
        // Page index 1 becomes 2 and the page size of 25 is kept; at index 3 with last index 3 the
        // page stays at 3.
        criteria.ForNextPageOfResults(new PagingInputModel { CurrentPageIndex = 1, CurrentPageSize = 25, LastPageIndex = 3 });
        Assert.Equal((2, 25), (criteria.Paging.CurrentPageIndex, criteria.Paging.CurrentPageSize));

        criteria.ForNextPageOfResults(new PagingInputModel { CurrentPageIndex = 3, CurrentPageSize = 25, LastPageIndex = 3 });
        Assert.Equal(3, criteria.Paging.CurrentPageIndex);
    }

    [Fact]
    public void PagingText_CountsOffMarketResults_AndRoundsLargeTotalsDownToWholePages()
    {
        // The invariant culture fixes the thousands separator as a comma; the finally block puts
        // the old culture back for later tests.
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        try
        {
            var firstPage = new PagingViewModel { CurrentPageIndex = 0, CurrentPageSize = 50, ItemsCount = 1234 };
            Assert.Equal("No Results", firstPage.Format(0));
            Assert.Equal("Showing 3 off market properties", firstPage.Format(0, offMarketCount: 3));
            // On the first page of 1,234 items, 1234 / 50 gives 24 whole pages, so the total shown
            // is 24 × 50 = 1,200 followed by "+".
            Assert.Equal("Showing 50 of 1,200+", firstPage.Format(50));
            // Index 24 is the 25th page, and 25 × 50 = 1,250 covers all 1,234 items, so the exact
            // total is shown.
            Assert.Equal("Showing 1,234 of 1,234", new PagingViewModel { CurrentPageIndex = 24, CurrentPageSize = 50, ItemsCount = 1234 }.Format(1234));
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void SchoolSearch_KnownSearchKeepsItsId_NearbySearchUsesTheSavedSort()
    {
        // A known search keeps its id 9, leaves SearchType null and uses the user's 2.5-mile
        // circle.
        var byRadius = SchoolSearchRequestUtilities.ForKnownSearch(Here, 9);
        Assert.Equal((9L, (SearchType?)null), (byRadius.SearchCriteriaId, byRadius.SearchType));
        Assert.Equal((AddressType.UserDefinedCircle, 2.5m), (byRadius.SearchArea.AddressDetails.Single().AddressType, byRadius.SearchArea.AddressDetails.Single().RadiusInMiles));

        var byBox = SchoolSearchRequestUtilities.ForKnownSearch(Box, 9);
        // A rectangle gives the same closed five-point ring as in the property area search.
        Assert.Equal(5, byBox.SearchArea.AddressDetails.Single().ShownPolygons.Single().Points.Count);

        // The value saved under this key supplies the sort that the nearby search uses: the
        // assertion below expects column 3, descending.
        ServiceLocator.Get<ISettingsService>().Save("search-Residential-AllSchools", "3|2");
        var nearby = SchoolSearchRequestUtilities.ForNearbySearch(Here, 1.5m);
        Assert.Equal(SearchType.Schools, nearby.UserEnteredCriteria.SearchType);
        Assert.Equal(1.5m, nearby.CustomSearchArea.AddressDetails.Single().RadiusInMiles);
        Assert.Equal((3, SortDirection.Descending), (nearby.UserEnteredCriteria.Sorting.CurrentSortColumnId, nearby.UserEnteredCriteria.Sorting.CurrentSortDirection));
    }
}
