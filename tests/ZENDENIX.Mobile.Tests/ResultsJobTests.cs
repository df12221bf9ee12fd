using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace ZENDENIX.Mobile.Tests;

/// <summary>The jobs of the property results screens (list, map, sort, broker vote), each run from the app's start on the Device.</summary>
[Collection("Device")]
public class ResultsJobTests : IClassFixture<ApiFixture>
{
    readonly ApiFixture api;

    public ResultsJobTests(ApiFixture api) => this.api = api;

    /// <summary>Signs in, skips the guide and searches around a spot in Harrow Vale: the results open on the map.</summary>
    public static string[] NearbyResults(string email, string password, params string[] then) =>
        Device.Signin(email, password).Concat(new[] { "tap skip_welcome_wizard", "wait", "geo 38.9 -104.8", "tap ambientNearbySearchButton", "wait" }).Concat(then).ToArray();

    /// <summary>The screen printed after the first run of the command, and the one after the wait that follows it.</summary>
    static string After(string output, string command) => Regex.Split(output, "\n> ").First(s => s.StartsWith(command));

    static string Settled(string output, string command)
    {
        var screens = Regex.Split(output, "\n> ").ToList();
        return screens[screens.FindIndex(s => s.StartsWith(command)) + 1];
    }

    static string[] Values(string screen, string id) => Regex.Matches(screen, "#" + id + " \"([^\"]*)\"").Select(m => m.Groups[1].Value).ToArray();

    [Fact]
    public void The_list_shows_the_count_and_each_result_pages_on_and_a_row_opens_its_details()
    {
        // the broker's page size is one: the list asks for the next page as it reaches its end
        var output = Device.Run(api.Url, Device.NewData(), NearbyResults("broker@example.com", "Broker#2024", "tap BtnActionBarRight", "wait", "tap Photo:1", "wait"));

        var list = Settled(output, "tap BtnActionBarRight");
        Assert.Contains("#ResultCount \"Showing 2 of 2\"", list);
        Assert.Equal(new[] { "9472 Fenwick Road, Harrow Vale, CO 80911", "5370 Brookhollow Drive, Harrow Vale, CO 80911" }, Values(list, "Address"));
        Assert.Equal(new[] { "$613,000", "$544,000" }, Values(list, "Price"));
        Assert.Equal(new[] { "For Sale", "Sold 7/13/2026" }, Values(list, "StatusAndType"));
        Assert.Contains("#Stats \"3 beds • 3 baths • 1,946 sq ft • 0.27 acres\"", list);
        Assert.DoesNotContain("crash:", output.Substring(0, output.IndexOf("\n> tap Photo:1")));
        // the details screen of the second row (its sections are the details' own job)
        Assert.Contains("#smallMapView", Device.Last(output));
    }

    [Fact]
    public void The_map_shows_a_marker_per_result_pages_on_and_a_marker_shows_its_row()
    {
        var output = Device.Run(api.Url, Device.NewData(), NearbyResults("broker@example.com", "Broker#2024",
            "tap map_overlay_load_more", "wait", "map marker 1", "wait"));

        Assert.Contains("#results_overlay_pagination_text \"Showing 1 of 2\"", Settled(output, "tap ambientNearbySearchButton"));
        var last = Device.Last(output);
        Assert.Contains("#results_overlay_pagination_text \"Showing 2 of 2\"", last);
        // two results and the user's own spot
        Assert.Contains("3 markers", last);
        Assert.Contains("marker 0 38.883641,-104.799787", last);
        Assert.Contains("marker 1 38.912233,-104.803211", last);
        Assert.Contains("#mapPropertyDetailsView", last);
        Assert.Contains("#Address \"5370 Brookhollow Drive, Harrow Vale, CO 80911\"", last);
        Assert.DoesNotContain("crash:", output);
    }

    [Fact]
    public void Sorting_by_price_brings_the_results_back_dearest_first()
    {
        var output = Device.Run(api.Url, Device.NewData(), NearbyResults("broker@example.com", "Broker#2024",
            "tap BtnActionBarRight", "wait", "tap button:0", "wait", "item modalList 1", "wait"));

        Assert.Contains("ListView #modalList", After(output, "tap button:0"));
        var prices = Values(Device.Last(output), "Price").Select(p => decimal.Parse(p.Trim('$').Replace(",", ""))).ToArray();
        Assert.True(prices.Length >= 2);
        Assert.Equal(prices.OrderByDescending(p => p), prices);
        Assert.Equal(686000m, prices[0]);
        Assert.DoesNotContain("crash:", output);
    }

    [Fact]
    public void A_broker_with_a_pending_vote_sees_the_banner_votes_and_the_banner_goes()
    {
        using var own = new ApiFixture();
        var data = Device.NewData();
        var first = Device.Run(own.Url, data, NearbyResults("broker@example.com", "Broker#2024",
            "tap BtnActionBarRight", "wait", "tap brokerOptOutMoreInfoButton", "wait", "tap yesText", "wait"));

        Assert.Contains("#brokerOptOutMessageTextView \"Your brokerage has chosen not to share listings with ZENDENIX in the Harrow Vale Regional MLS market.\"",
            Settled(first, "tap BtnActionBarRight"));
        Assert.Contains("#youCanAlwaysText \"You can always change your vote later.\"", Device.Last(first));

        var second = Device.Run(own.Url, data, "wait", "geo 38.9 -104.8", "tap ambientNearbySearchButton", "wait", "tap BtnActionBarRight", "wait");
        Assert.Contains("#ResultCount", Device.Last(second));
        Assert.DoesNotContain("brokerOptOutContainer", Device.Last(second));
        Assert.DoesNotContain("crash:", first + second);
    }
}
