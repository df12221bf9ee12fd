/*
 * Checks the search rules that work without the device: filter bounds, filter validity, the paging
 * a filtered search restarts from, and the distance tool's circle. Before each test the
 * constructor points Services at a FakeHandler that answers every request with 200 and "{}", and
 * it sets the page size to 25. The "AuthContext" collection keeps these tests from running in
 * parallel with other classes that change those shared settings.
 */
using System;
using System.Linq;
using System.Net;
using Xunit;
using ZENDENIX.Mobile.Droid;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Tests;

/// <summary>The rules the results screens rest on: what the filters send, where a filtered search starts, the distance tool's circle.</summary>
[Collection("AuthContext")]
public class ResultsRulesTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so this setup runs before every fact.
    /// </summary>
    public ResultsRulesTests()
    {
        Services.Start(new FakeHandler(_ => FakeHandler.Json(HttpStatusCode.OK, "{}")));
        // 25 is the size the paging test expects to get back.
        AuthContext.Settings.SearchResultsPageSize = 25;
    }

    [Fact]
    public void Filters_send_their_bounds_and_the_ends_of_a_slider_mean_no_limit()
    {
        // Bounds inside the sliders' ranges are copied to the criteria unchanged.
        var settings = new SearchCriteriaSettings(new PropertySearchCriteriaModel { PropertyMode = PropertyMode.Residential, PriceFrom = 200000, PriceTo = 450000, LivingAreaInSqFtFrom = 1250 });
        var criteria = new PropertySearchCriteriaModel();
        settings.CopyToCriteria(criteria);
        Assert.Equal((200000m, 450000m, 1250m), (criteria.PriceFrom.Value, criteria.PriceTo.Value, (decimal)criteria.LivingAreaInSqFtFrom.Value));

        // 1 as the price minimum and the residential maximum as the price maximum both come out as
        // null, which per the test's name means no limit at that end.
        settings.PriceFrom = 1;
        settings.PriceTo = PropertySearchCriteriaUtilities.MAX_PRICE_VALUE_RESIDENTIAL;
        settings.CopyToCriteria(criteria);
        Assert.Null(criteria.PriceFrom);
        Assert.Null(criteria.PriceTo);
    }

    [Fact]
    public void Filters_need_a_transaction_type_a_status_for_listings_and_closed_dates_in_order()
    {
        // The default Map settings are valid as they are.
        var settings = SearchCriteriaSettings.Default(SearchType.Map);
        Assert.True(settings.IsValid(out _));

        // A separate default object keeps the date check apart from the option changes below.
        var closed = SearchCriteriaSettings.Default(SearchType.Map);
        closed.ClosedDateFrom = DateTime.Today;
        closed.ClosedDateTo = DateTime.Today.AddDays(-1);
        Assert.False(closed.IsValid(out var order));
        Assert.Equal("The closed date range must start on or before its end date.", order);

        // Only the statuses that are on get switched off, leaving no listing status chosen.
        settings.GetListingStatusOptions().Where(o => o.GetSetting()).ToList().ForEach(o => o.SetSetting(false));
        Assert.False(settings.IsValid(out var status));
        Assert.Equal("Please select at least one listing status.", status);

        // Statuses are still all off here, so when both are missing the transaction type message
        // is the one reported.
        settings.GetTransactionTypeOptions().ForEach(o => o.SetSetting(false));
        Assert.False(settings.IsValid(out var type));
        Assert.Equal("Please select at least one of For Sale, For Lease or Public Records.", type);
    }

    [Fact]
    public void A_filtered_search_starts_again_from_the_first_page_of_the_users_size()
    {
        // Page 3 at size 5 comes back as page 0 at the configured size of 25.
        var criteria = new PropertySearchCriteriaModel { Paging = new PagingInputModel { CurrentPageIndex = 3, CurrentPageSize = 5 } };
        PropertySearchCriteriaUtilities.ForUpdatedFilters(criteria);
        Assert.Equal((0, 25), (criteria.Paging.CurrentPageIndex, criteria.Paging.CurrentPageSize));
    }

    [Fact]
    public void The_distance_circle_is_closed_and_every_point_lies_at_the_radius()
    {
        var center = new GeoPointModel { Latitude = 38.9m, Longitude = -104.8m };
        // A ring of points 2 miles around the center.
        var points = GeoHelper.GetPointsAroundCircle(center, 2m);

        // 361 points, so the last one repeats the first and closes the ring.
        Assert.Equal(361, points.Count);
        Assert.Equal((double)points[0].Latitude, (double)points[360].Latitude, 6);
        Assert.Equal((double)points[0].Longitude, (double)points[360].Longitude, 6);
        // due north first, then round by east
        Assert.True(points[0].Latitude > center.Latitude && Math.Abs((double)(points[0].Longitude - center.Longitude)) < 1e-6);
        Assert.True(points[90].Longitude > center.Longitude);
        // Each point is measured by great-circle distance and must be 2 miles to within a
        // thousandth of a mile.
        foreach (var p in points)
        {
            Assert.InRange(Miles(center, p), 1.999, 2.001);
        }
    }

    /// <summary>
    /// Haversine distance in miles on a sphere with a 3959-mile radius. One degree of latitude
    /// gives 2 × 3959 × asin(sin(0.5°)) ≈ 69.1 miles.
    /// </summary>
    static double Miles(GeoPointModel a, GeoPointModel b)
    {
        double Rad(decimal d) => (double)d * Math.PI / 180;
        var h = Math.Pow(Math.Sin((Rad(b.Latitude) - Rad(a.Latitude)) / 2), 2)
            + Math.Cos(Rad(a.Latitude)) * Math.Cos(Rad(b.Latitude)) * Math.Pow(Math.Sin((Rad(b.Longitude) - Rad(a.Longitude)) / 2), 2);
        return 2 * 3959 * Math.Asin(Math.Sqrt(h));
    }
}
