/*
 * Checks, in process, the rules behind the home screen and the searches it starts: how advanced
 * criteria change a search, which pager pages are shown, and how the ambient data is gathered.
 * Each test first calls Services.Start with a FakeHandler that answers from canned JSON. Network
 * also rebuilds the service locator so that the data SDK runs over that fake network and its calls
 * can be inspected. The "AuthContext" collection keeps these tests from running alongside others
 * that share the static AuthContext settings.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using ZENDENIX.Mobile.Droid;
using ZENDENIX.Mobile.Droid.Adapters;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using static ZENDENIX.Mobile.Shared.AmbientEnums;

namespace ZENDENIX.Mobile.Tests;

/// <summary>The rules the home screen and the searches started there rest on: advanced criteria, the pages shown, the home's data.</summary>
[Collection("AuthContext")]
public class HomeSearchRulesTests
{
    /// <summary>
    /// Fixed point passed to GetAmbientDataAsync. The fake network answers by path only, so the
    /// results depend on the canned replies alone.
    /// </summary>
    private static readonly GeoPointModel Here = new() { Latitude = 38.905m, Longitude = -104.805m };

    [Fact]
    public void AdvancedCriteria_OwnerNamesAndApnsSearchPublicRecords_KeywordsOnlyFilter()
    {
        // Every request gets 200 with "{}", enough for building criteria with applyUserDefaults
        // off.
        Services.Start(new FakeHandler(_ => FakeHandler.Json(HttpStatusCode.OK, "{}")));
        var owner = PropertySearchCriteriaBuilder.BuildForUserQuery("Harrow Vale", applyUserDefaults: false);
        // An owner or tenant name keeps the typed area and turns on public record transactions.
        owner.UpdateWithAdvancedCriteria(ownerOrCommercialTenantNames: "Lindholm");
        Assert.Equal("Harrow Vale", owner.SearchArea.UserQuery);
        Assert.Equal(new[] { "Lindholm" }, owner.OwnerOrCommercialTenantNames);
        Assert.True(owner.IncludeTransactionTypePublicRecord);

        var apns = PropertySearchCriteriaBuilder.BuildForUserQuery("Harrow Vale", applyUserDefaults: false);
        // Entries are split on ';', blanks are dropped, and dashes and spaces are stripped, so
        // "60-800-61-001" becomes "6080061001".
        apns.UpdateWithAdvancedCriteria(apnsOrTaxIds: "60-800-61-001; 60 800 61 002;;");
        Assert.Equal(new[] { "6080061001", "6080061002" }, apns.SearchArea.AddressDetails.Single().ApnsOrTaxIds);
        // APNs turn the query into an ad hoc area holding one address detail.
        Assert.Equal(SearchAreaType.AdHocArea, apns.SearchArea.SearchAreaType);
        Assert.True(apns.IncludeTransactionTypePublicRecord);

        var keywords = PropertySearchCriteriaBuilder.BuildForUserQuery("Harrow Vale", applyUserDefaults: false);
        // Saves the flag first, to show that keywords leave it as it was.
        var publicRecords = keywords.IncludeTransactionTypePublicRecord;
        keywords.UpdateWithAdvancedCriteria(keywords: new List<string> { "fireplace", "pantry" });
        Assert.Equal(new[] { "fireplace", "pantry" }, keywords.Keywords);
        Assert.Equal(publicRecords, keywords.IncludeTransactionTypePublicRecord);
        Assert.Null(keywords.OwnerOrCommercialTenantNames);
    }

    [Fact]
    public void HomePages_ShowTheVisibleOnesInOrder_AndTheSearchPageWhenNoneIs()
    {
        Services.Start(new FakeHandler(_ => FakeHandler.Json(HttpStatusCode.OK, "{}")));
        var settings = AuthContext.Settings;
        (settings.AmbientSearchPageVisible, settings.AmbientNearbyPropertiesPageVisible, settings.AmbientLocalMarketDataPageVisible) = (true, false, true);
        // The hidden page is dropped and the rest keep their order.
        Assert.Equal(new[] { AmbientPage.Search, AmbientPage.MarketData }, AmbientPagerAdapter.GetVisiblePages());

        (settings.AmbientSearchPageVisible, settings.AmbientNearbyPropertiesPageVisible, settings.AmbientLocalMarketDataPageVisible) = (false, false, false);
        // With every page hidden, the search page is still returned alone, so the pager is never
        // empty.
        Assert.Equal(new[] { AmbientPage.Search }, AmbientPagerAdapter.GetVisiblePages());
    }

    /// <summary>The app's services with the data services, over a fake network.</summary>
    private static FakeHandler Network(System.Func<string, string> answer)
    {
        // Answers each request with 200 and the JSON that answer gives for its path.
        var network = new FakeHandler(r => FakeHandler.Json(HttpStatusCode.OK, answer(r.RequestUri.AbsolutePath)));
        Services.Start(network);
        // The existing singletons are taken from the current locator before Initialize replaces
        // it, so this order matters.
        var services = new ServiceCollection();
        services.AddSingleton(ServiceLocator.Get<IWebApiHttpClientFactory>());
        services.AddSingleton(ServiceLocator.Get<ILoggingService>());
        services.AddSingleton(ServiceLocator.Get<ICacheService>());
        services.AddSingleton(ServiceLocator.Get<ISettingsService>());
        services.AddSingleton(ServiceLocator.Get<IAuthorizationDataService>());
        DataSdk.Register(services);
        ServiceLocator.Initialize(services.BuildServiceProvider());
        // The 14-day and 90-day windows are checked later in the counts query, where they appear
        // as listedWithinDays and closedWithinDays.
        AuthContext.ResidentialPropertyStatusDurationSettings = new PropertyStatusDurationSettingsViewModel
        {
            DefaultActiveNewWithinDurationInDays = 14, RecentlyClosedWithinDurationInDays = 90, DefaultRecentlyClosedWithinDays = 180
        };
        return network;
    }

    [Fact]
    public async Task AmbientData_CountsTheGivenIndicators_AndMarketDataOfTheFirstPlace()
    {
        // Three canned replies chosen by path ending: locations, counts, and anything else, which
        // is the market data.
        var network = Network(path => path.EndsWith("/locations")
                ? "[{\"Description\":\"Fenwick Road\"},{\"Description\":\"80911, CO\",\"PlaceId\":21},{\"Description\":\"Harrow Vale, CO\",\"PlaceId\":11}]"
            : path.EndsWith("/counts") ? "{\"ForSaleCount\":2,\"NewForSaleCount\":1,\"OpenHouseCount\":0,\"DistressedCount\":1}"
            : "{\"Indicators\":[{\"Description\":\"Listings\",\"FormattedValue\":\"6\"}]}");

        var data = await AmbientUtilities.GetAmbientDataAsync(PropertyMode.Residential, Here, 1.5m, CancellationToken.None);

        // The nearby location is the first entry, even though it has no PlaceId.
        Assert.Equal("Fenwick Road", data.NearbyLocation.Description);
        // Market data uses the first entry that has a PlaceId, 21, not the later 11.
        Assert.Equal(21, data.MarketDataLocation.PlaceId);
        // The four indicators come back in this order with the counts from the reply.
        Assert.Equal(new[] { (AmbientSearchIndicatorType.ForSale, 2), (AmbientSearchIndicatorType.NewForSale, 1), (AmbientSearchIndicatorType.OpenHouse, 0), (AmbientSearchIndicatorType.Distressed, 1) },
            data.Searches.Select(s => (s.SearchId, s.Count)));
        Assert.Equal("6", data.MarketActivityIndicators.Single().FormattedValue);
        var counts = network.Calls.Single(c => c.Request.RequestUri.AbsolutePath.EndsWith("/counts")).Request.RequestUri.Query;
        // The radius passed in, 1.5, goes into the counts query unchanged.
        Assert.Contains("radiusInMiles=1.5", counts);
        Assert.Contains("listedWithinDays=14", counts);
        Assert.Contains("closedWithinDays=90", counts);
        Assert.Contains(network.Paths, p => p.EndsWith("/places/21/marketData"));
    }

    [Fact]
    public async Task AmbientData_WithoutAPlace_AsksNoMarketData()
    {
        // No location carries a PlaceId, and every other path gets "{}".
        var network = Network(path => path.EndsWith("/locations") ? "[{\"Description\":\"Open country\"}]" : "{}");

        var data = await AmbientUtilities.GetAmbientDataAsync(PropertyMode.Residential, Here, 1m, CancellationToken.None);

        Assert.Null(data.MarketDataLocation);
        Assert.Empty(data.MarketActivityIndicators);
        Assert.Empty(data.Searches);
        // Fails if any path contains "/marketData" without a slash after it.
        Assert.DoesNotContain(network.Paths, p => p.Contains("/marketData") && !p.Contains("/marketData/"));
    }
}
