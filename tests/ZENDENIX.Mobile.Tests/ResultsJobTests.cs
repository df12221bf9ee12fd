/*
 * Runs scripted UI commands through Device against the server of an ApiFixture and checks the text
 * screens printed in the output. Each command is echoed after a "\n> " prompt and followed by the
 * screen it produced, so After and Settled split the output there and pick a screen by its
 * command, while Values and RowPrices pull quoted values by widget id. NearbyResults prefixes each
 * script with sign-in, skipping the guide and a nearby search. The "Device" collection runs these
 * tests one at a time, and IClassFixture shares one server across the class. The broker vote test
 * starts its own server so that its vote stays out of the shared one.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace ZENDENIX.Mobile.Tests;

/// <summary>The jobs of the property results screens (list, map, sort, broker vote), each run from the app's start on the Device.</summary>
[Collection("Device")]
public class ResultsJobTests : IClassFixture<ApiFixture>
{
    /// <summary>
    /// One instance per class, built by xUnit through IClassFixture and passed to each test's
    /// constructor.
    /// </summary>
    readonly ApiFixture api;

    public ResultsJobTests(ApiFixture api) => this.api = api;

    /// <summary>Signs in, skips the guide and searches around a spot in Harrow Vale: the results open on the map.</summary>
    public static string[] NearbyResults(string email, string password, params string[] then) =>
        Device.Signin(email, password).Concat(new[] { "tap skip_welcome_wizard", "wait", "geo 38.9 -104.8", "tap ambientNearbySearchButton", "wait" }).Concat(then).ToArray();

    /// <summary>The screen printed after the first run of the command, and the one after the wait that follows it.</summary>
    internal static string After(string output, string command) => Regex.Split(output, "\n> ").First(s => s.StartsWith(command));

    /// <summary>
    /// Returns the chunk after the first chunk that starts with the command, i.e. the screen
    /// printed by the command that follows it, usually its "wait", so the command must not be the
    /// script's last.
    /// </summary>
    internal static string Settled(string output, string command)
    {
        // Each chunk begins with its command's text, then the screen that command printed.
        var screens = Regex.Split(output, "\n> ").ToList();
        return screens[screens.FindIndex(s => s.StartsWith(command)) + 1];
    }

    /// <summary>
    /// Captures the quoted text after "#id " in screen order; e.g. `#Price "$686,000"` yields
    /// "$686,000". The leading "#" keeps "Address" from matching "#MoreAddress".
    /// </summary>
    static string[] Values(string screen, string id) => Regex.Matches(screen, "#" + id + " \"([^\"]*)\"").Select(m => m.Groups[1].Value).ToArray();

    /// <summary>The first price of each row (the current one; a second is the original or the sold price).</summary>
    static decimal[] RowPrices(string screen) => Regex.Split(screen, "\n +row \\d+:").Where(r => r.Contains("#Address "))
        .Select(r => decimal.Parse(Regex.Match(r, "#Price \"\\$([0-9,]+)\"").Groups[1].Value.Replace(",", ""))).ToArray();

    /// <summary>
    /// The broker's search finds seven results, and the list has to fetch a second page to reach
    /// all seven.
    /// </summary>
    [Fact]
    public void The_list_shows_the_count_and_each_result_pages_on_and_a_row_opens_its_details()
    {
        // the broker's page holds five: the list asks for the next page as it reaches its end (7 of 7)
        var output = Device.Run(api.Url, Device.NewData(), NearbyResults("broker@example.com", "Broker#2024", "tap BtnActionBarRight", "wait", "tap Photo:1", "wait"));

        // The list as it stood after the wait that followed opening it.
        var list = Settled(output, "tap BtnActionBarRight");
        Assert.Contains("#ResultCount \"Showing 7 of 7\"", list);
        Assert.Equal(7, Values(list, "Address").Length);
        Assert.Equal("541 Fenwick Road, Harrow Vale, CO 80911", Values(list, "Address")[0]);
        Assert.Equal(new[] { "For Sale", "For Lease", "For Sale" }, Values(list, "StatusAndType").Take(3));
        // The second row is a lease, so its price is monthly, as the "/mo" suffix below shows.
        Assert.Equal(new[] { "$686,000", "$2,750", "$641,000" }, Values(list, "Price").Take(3));
        Assert.Contains("#PriceSuffix \"/mo\"", list);
        Assert.Contains("#Stats \"4 beds • 3 baths • 2,379 sq ft • 8,635 sq ft\"", list);
        // the second row's details
        Assert.Contains("922 Brookhollow Drive", Device.Last(output));
        // Each test ends by checking that no "crash:" line appears anywhere in the run.
        Assert.DoesNotContain("crash:", output);
    }

    [Fact]
    public void The_map_shows_a_marker_per_result_pages_on_and_a_marker_shows_its_row()
    {
        // Loads the remaining results from the map overlay, then taps the first marker and opens
        // and closes the More side of its card.
        var output = Device.Run(api.Url, Device.NewData(), NearbyResults("broker@example.com", "Broker#2024",
            "tap map_overlay_load_more", "wait", "map marker 0", "wait", "tap MoreOpen", "tap MoreClose", "back", "wait"));

        var first = Settled(output, "tap ambientNearbySearchButton");
        Assert.Contains("#results_overlay_pagination_text \"Showing 5 of 7\"", first);
        // five results and the user's own spot, then the other two
        Assert.Contains("6 markers", first);
        // After load more, 8 markers: the 7 results plus the user's own spot.
        var last = Settled(output, "map marker 0");
        Assert.Contains("#results_overlay_pagination_text \"Showing 7 of 7\"", last);
        Assert.Contains("8 markers", last);
        Assert.Contains("marker 0 38.907101,-104.817153", last);
        Assert.Contains("#mapPropertyDetailsView", last);
        Assert.Contains("#Address \"541 Fenwick Road, Harrow Vale, CO 80911\"", last);
        // the card's More side, closed, shows the card again
        Assert.Contains("#MoreAddress \"541 Fenwick Road, Harrow Vale, CO 80911\"", After(output, "tap MoreOpen"));
        // The card shows the price before the address again once More is closed.
        Assert.Matches("#Price \"\\$686,000\"[\\s\\S]*#Address \"541 Fenwick Road", After(output, "tap MoreClose"));
        // back leaves the map for home, where the search started
        Assert.Contains("fragments: AmbientFragment", Device.Last(output));
        Assert.DoesNotContain("crash:", output);
    }

    [Fact]
    public void Results_at_one_spot_show_as_a_group_marker_whose_list_opens_a_row_details()
    {
        // the three units of 1450 Heron Quay (Corvid Ridge) stand at one spot
        var output = Device.Run(api.Url, Device.NewData(), Device.Signin("broker@example.com", "Broker#2024").Concat(new[] {
            "tap skip_welcome_wizard", "wait", "geo 39.25 -104.85", "tap ambientNearbySearchButton", "wait", "map marker 0", "wait", "tap Photo:1", "wait" }).ToArray());

        var map = Settled(output, "tap ambientNearbySearchButton");
        Assert.Contains("#results_overlay_pagination_text \"Showing 3 of 3\"", map);
        // one marker for the three, and the user's own spot
        Assert.Contains("2 markers", map);
        // Tapping the group marker lists its three rows in unit order.
        var group = Settled(output, "map marker 0");
        Assert.Contains("#mapGroupListView_textView \"3 properties at this location\"", group);
        Assert.Equal(new[] { "101", "204", "305" }.Select(u => $"1450 Heron Quay Unit {u}, Corvid Ridge, CO 80921"), Values(group, "Address"));
        // "tap Photo:1" opened the second unit, 204, not the first.
        Assert.Contains("fragments: PropertyDetailsFragment", Device.Last(output));
        Assert.Contains("#actionbar_title \"1450 Heron Quay Unit 204\"", Device.Last(output));
        // Corvid Ridge's ZIP has no place the AARP Livability™ Index scores: its chart is not found
        Assert.Contains("#action_bar_title \"The AARP Livability™ Index is not available for this ZIP Code.\"", Device.Last(output));
        Assert.DoesNotContain("crash:", output);
    }

    [Fact]
    public void Sorting_by_price_brings_the_results_back_dearest_first()
    {
        // "tap button:0" opens the sort choices and "item modalList 1" picks the second, which the
        // test name gives as price.
        var output = Device.Run(api.Url, Device.NewData(), NearbyResults("broker@example.com", "Broker#2024",
            "tap BtnActionBarRight", "wait", "tap button:0", "wait", "item modalList 1", "wait"));

        Assert.Contains("ListView #modalList", Settled(output, "tap button:0"));
        // The unsorted list is not already dearest first, so the ordering below comes from the
        // sort.
        Assert.NotEqual(RowPrices(Settled(output, "tap BtnActionBarRight")).OrderByDescending(p => p), RowPrices(Settled(output, "tap BtnActionBarRight")));
        var prices = RowPrices(Device.Last(output));
        Assert.Equal(7, prices.Length);
        Assert.Equal(prices.OrderByDescending(p => p), prices);
        // The dearest is $688,000, above the $686,000 row that headed the unsorted list.
        Assert.Equal(688000m, prices[0]);
        Assert.DoesNotContain("crash:", output);
    }

    [Fact]
    public void Filters_narrow_the_search_reset_restores_the_defaults_and_a_minimum_stops_at_the_maximum()
    {
        // The first pass sets the filters and resets them; the second sets them again, drags the
        // minimum up to the maximum and back, and then applies.
        var output = Device.Run(api.Url, Device.NewData(), NearbyResults("broker@example.com", "Broker#2024", "tap button:1", "wait",
            // for sale only, under $450K, at least 1,250 sq ft; then reset
            "item transaction_type_list 1", "drag range_bar:0 100 55", "drag range_bar:1 0 20", "tap fragment_property_filter_reset_button", "wait",
            "item transaction_type_list 1", "drag range_bar:0 100 55", "drag range_bar:0 0 90", "drag range_bar:0 0 0", "drag range_bar:1 0 20",
            "tap fragment_property_filter_apply_filters_button", "wait", "tap BtnActionBarRight", "wait",
            // then only the residential Multi Family type (row 2)
            "tap button:1", "wait", "tap fragment_property_filter_reset_button", "wait", "check all_property_types_switch",
            "item property_type_list 0", "item property_type_list 1", "item property_type_list 3", "item property_type_list 4",
            "item property_type_list 5", "item property_type_list 6", "item property_type_list 7", "tap fragment_property_filter_apply_filters_button", "wait"));

        Assert.Contains("#actionbar_title \"Search Filters\"", Settled(output, "tap button:1"));
        var reset = Settled(output, "tap fragment_property_filter_reset_button");
        // After reset, the For Lease switch is on again.
        Assert.Matches("#item_label \"For Lease\"\n +CustomToggleSwitch #switch_view \\[x\\]", reset);
        // The negative lookahead fails on any value range that does not read "Any", so every range
        // is back to its default.
        Assert.DoesNotMatch("#value_range \"(?!Any\")", reset);
        // After takes the first occurrence of the drag, the one made before the reset.
        Assert.Contains("#value_range \"< $450K\"", After(output, "drag range_bar:0 100 55"));
        // the minimum dragged past the maximum stops there
        Assert.Contains("#value_range \"$450K\"", After(output, "drag range_bar:0 0 90"));
        Assert.Contains("#value_range \"1,250+ sqft\"", After(output, "drag range_bar:1 0 20"));
        // Settled also takes the first apply, the one with the price and size filters.
        Assert.Contains("#results_overlay_pagination_text \"Showing 1 of 1\"", Settled(output, "tap fragment_property_filter_apply_filters_button"));
        var list = Settled(output, "tap BtnActionBarRight");
        Assert.Equal(new[] { "7867 Brookhollow Drive, Harrow Vale, CO 80911" }, Values(list, "Address"));
        Assert.Contains("#Stats \"3 beds • 2 baths • 1,918 sq ft • 0.29 acres\"", list);
        // The last screen follows the second apply, so it lists only the residential type that was
        // left selected.
        Assert.Equal(new[] { "8075 Brookhollow Drive, Harrow Vale, CO 80911" }, Values(Device.Last(output), "Address"));
        Assert.DoesNotContain("crash:", output);
    }

    [Fact]
    public void Switching_the_filters_to_commercial_and_back_shows_the_open_house_filter_as_the_search_has_it()
    {
        // Turns the open house switch on, then switches the filter mode to commercial and back
        // without applying.
        var output = Device.Run(api.Url, Device.NewData(), NearbyResults("broker@example.com", "Broker#2024", "tap button:1", "wait",
            "tap filter_openhouse_switch", "tap fragment_property_filter_mode_toggle", "wait", "tap fragment_property_filter_mode_toggle", "wait"));

        Assert.Contains("CustomToggleSwitch #filter_openhouse_switch [x]", After(output, "tap filter_openhouse_switch"));
        // After the round trip the switch reads off again, as in the search, not as tapped.
        Assert.Contains("CustomToggleSwitch #filter_openhouse_switch [ ]", Device.Last(output));
        Assert.DoesNotContain("crash:", output);
    }

    [Fact]
    public void The_search_is_saved_by_name_an_empty_name_keeps_its_description_and_a_report_starts_from_it()
    {
        // The same data folder goes to the second run below, so the saved search survives the
        // restart.
        var data = Device.NewData();
        // sorted again, the search is still not saved: the heart asks for its name
        var output = Device.Run(api.Url, data, NearbyResults("broker@example.com", "Broker#2024", "tap button:0", "wait", "item modalList 1", "wait",
            "tap savedButton", "wait", "type bodyText Harrow homes", "tap confirmButton", "wait",
            "tap map_object_searchEdit", "wait", "tap removeButton", "wait", "tap reportButton", "wait"));

        Assert.Contains("#messageHolTitle \"Save this Search\"", Settled(output, "tap savedButton"));
        // The toast shows right after confirm and the new name after the wait, so both screens are
        // joined.
        var saved = After(output, "tap confirmButton") + Settled(output, "tap confirmButton");
        Assert.Contains("toast: \"Added to Saved searches\"", saved);
        Assert.Contains("#results_overlay_text \"Harrow homes\"", saved);
        Assert.Contains("#messageHolTitle \"Edit custom name\"", Settled(output, "tap map_object_searchEdit"));
        // Removing the custom name brings back the generated description of the search.
        var unnamed = Settled(output, "tap removeButton");
        Assert.Contains("#results_overlay_text \"Residential properties in 3 miles around 38.9, -104.8\"", unnamed);
        Assert.Contains("ImageButton #results_overlay_remove", unnamed);
        var wizard = Device.Last(output);
        Assert.Contains("#wizard_wiz_step_active_text_view \"Pick a Report...\"", wizard);
        Assert.Contains("#search_panel \"Residential properties in 3 miles around 38.9, -104.8\"", wizard);

        // A fresh run on the saved data: the searches tab lists the search by its description.
        var again = Device.Run(api.Url, data, "wait", "tap savedTextView", "wait", "tap tab_button_searches", "wait");
        Assert.Contains("#list_item_description \"3 miles around 38.9, -104.8\"", Device.Last(again));
        Assert.DoesNotContain("crash:", output + again);
    }

    [Fact]
    public void A_broker_with_a_pending_vote_sees_the_banner_votes_and_the_banner_goes()
    {
        // Disposed when the test ends, taking the recorded vote with it.
        using var own = new ApiFixture();
        var data = Device.NewData();
        var first = Device.Run(own.Url, data, NearbyResults("broker@example.com", "Broker#2024",
            "tap BtnActionBarRight", "wait", "tap brokerOptOutMoreInfoButton", "wait", "tap yesText", "wait"));

        // The banner appears on the list before the vote.
        Assert.Contains("#brokerOptOutMessageTextView \"Your brokerage has chosen not to share listings with ZENDENIX in the Harrow Vale Regional MLS market.\"",
            Settled(first, "tap BtnActionBarRight"));
        Assert.Contains("#youCanAlwaysText \"You can always change your vote later.\"", Device.Last(first));

        // Restarts on the same data and searches again, without signing in.
        var second = Device.Run(own.Url, data, "wait", "geo 38.9 -104.8", "tap ambientNearbySearchButton", "wait", "tap BtnActionBarRight", "wait");
        Assert.Contains("#ResultCount", Device.Last(second));
        // After the vote the list still shows its count, but the banner is gone.
        Assert.DoesNotContain("brokerOptOutContainer", Device.Last(second));
        Assert.DoesNotContain("crash:", first + second);
    }
}
