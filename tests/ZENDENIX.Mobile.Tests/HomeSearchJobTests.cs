/*
 * Runs whole home-screen jobs by starting the Device process with a command script, cutting its
 * printed output into one screen per command, and checking the text of those screens. Home puts
 * the sign-in, the skip of the welcome wizard and a wait in front of every script, so each test's
 * own commands start on the home screen. Screen and After find a screen by the command that opened
 * it, which works because the Device echoes each command after "\n> ". Tests that store something,
 * such as a default page, a market area or the property mode, start their own ApiFixture so the
 * shared one keeps its seed. Tests that run the Device twice reuse one data directory so the
 * second run finds what the first saved.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace ZENDENIX.Mobile.Tests;

/// <summary>The home screen's jobs and the property searches that start there, each run from the app's start on the Device against the API stand-in.</summary>
[Collection("Device")]
public class HomeSearchJobTests : IClassFixture<ApiFixture>
{
    // near the seeded Harrow Vale properties (ZIP 80911) and the Ostrander Flats ones (ZIP 80917)
    const string HarrowVale = "geo 38.905 -104.805";
    const string OstranderFlats = "geo 38.85 -104.63";

    readonly ApiFixture api;

    public HomeSearchJobTests(ApiFixture api) => this.api = api;

    /// <summary>
    /// Builds the full script: the four sign-in commands, then "tap skip_welcome_wizard" and
    /// "wait", then the given commands, so Home("wait") yields seven commands.
    /// </summary>
    static string[] Home(params string[] commands) =>
        Device.Signin("agent@example.com", "Agent#2024").Concat(new[] { "tap skip_welcome_wizard", "wait" }).Concat(commands).ToArray();

    /// <summary>The screen printed by the <paramref name="n"/>-th command that starts with <paramref name="command"/>.</summary>
    static string Screen(string output, string command, int n = 1) =>
        Regex.Split(output, "\n> ").Where(s => s.StartsWith(command)).ElementAt(n - 1);

    /// <summary>The screen printed by the command after it (its wait).</summary>
    static string After(string output, string command, int n = 1)
    {
        // Each piece starts with the echoed command, and the piece before the first echo is the
        // boot screen.
        var screens = Regex.Split(output, "\n> ").ToList();
        // The piece after the command's own screen is the one printed by the next command, usually
        // its wait. If the command is the last one, the index runs past the list and throws.
        return screens[screens.IndexOf(Screen(output, command, n)) + 1];
    }

    [Fact]
    public void Home_pages_turn_show_market_data_save_the_default_page_and_open_recent_saved_and_reports()
    {
        using var own = new ApiFixture();
        var data = Device.NewData();
        var first = Device.Run(own.Url, data, Home(HarrowVale, "wait", "swipe ambientViewPager left", "wait",
            "swipe ambientViewPager left", "wait", "longtap ambientDefaultPageButton", "wait", "tap recentTextView", "wait"));

        // The screen after the wizard's wait shows that the home pager opens on page 2 of 5.
        Assert.Contains("LoopViewPager #ambientViewPager page 2 of 5", After(first, "tap skip_welcome_wizard"));
        // The first left swipe lands on the market data page for the ZIP of the seeded location.
        var market = After(first, "swipe ambientViewPager left");
        Assert.Contains("#ambient_indicators_description \"MLS market activity in 80911, CO\"", market);
        // \s+ lets the label and its value sit on separate lines of the printed tree.
        Assert.Matches("#row_label \"Listing Listings Count\"\\s+TextView #value \"6\"", market);
        // n = 2 picks the second left swipe, after which the pager reads page 1 of 5, the page
        // then long-tapped as default.
        Assert.Contains("page 1 of 5", After(first, "swipe ambientViewPager left", 2));
        // The toast is printed on the long tap's own screen, not on the wait after it.
        Assert.Contains("toast: \"Default homepage set\"", Screen(first, "longtap ambientDefaultPageButton"));
        Assert.Contains("#actionbar_title \"Recent Activity\"", Device.Last(first));

        // This run has no sign-in commands and relies on the session kept in the same data
        // directory; back returns home before the Reports link is tapped.
        var second = Device.Run(own.Url, data, "wait", "tap savedTextView", "wait", "back", "tap createReportTextView", "wait");
        // The first wait of the new start shows page 1 of 5, the page saved as default in the
        // first run.
        Assert.Contains("page 1 of 5", Screen(second, "wait"));
        Assert.Contains("#actionbar_title \"Saved\"", After(second, "tap savedTextView"));
        Assert.Contains("#actionbar_title \"Reports\"", Device.Last(second));
        // Checks both outputs at once for a crash line.
        Assert.DoesNotContain("crash:", first + second);
    }

    [Fact]
    public void Search_box_suggests_places_then_opens_results_details_matches_or_says_nothing_matched()
    {
        // Types four queries in turn: an empty box, a partial street, nonsense, and a place name.
        // Only some taps are followed by a wait, so some results are read from the tap's own
        // screen.
        var places = Device.Run(api.Url, Device.NewData(), Home("swipe ambientViewPager right", "wait", "tap ambient_search_button", "wait",
            "type suggestion_list Fenwick", "wait", "tap ambient_search_button", "wait",
            "type suggestion_list zzqqxx", "tap ambient_search_button", "wait",
            "type suggestion_list Harrow Vale", "tap ambient_search_button", "wait"));
        // an empty box searches around the device, which has no location yet
        Assert.Contains("toast: \"Could not find your current location\"", Screen(places, "tap ambient_search_button", 1));
        // The suggestion list offers both a full address and the bare street for the partial text.
        var suggested = After(places, "type suggestion_list Fenwick");
        Assert.Contains("#item_text \"541 Fenwick Road, Harrow Vale, CO 80911\"", suggested);
        Assert.Contains("#item_text \"Fenwick Road, Harrow Vale, CO 80911\"", suggested);
        // n = 2 is the tap made with "Fenwick" in the box; an ambiguous query opens a matches page
        // instead of results.
        Assert.Contains("#search_matches_header_description \"Sorry, we found several matches.", After(places, "tap ambient_search_button", 2));
        // n = 3 is the tap after the nonsense query, and its toast is on that tap's own screen.
        Assert.Contains("toast: \"We were not able to find any matches. Please try another search.\"", Screen(places, "tap ambient_search_button", 3));
        Assert.Contains("#results_overlay_text \"Residential properties in Harrow Vale, CO\"", Device.Last(places));
        Assert.Contains("#results_overlay_pagination_text \"Showing 7 of 7\"", Device.Last(places));

        // Runs three searches that each lead somewhere else: an address opens the property itself,
        // the second query opens a property in 80915, and a bare ZIP opens results. Each back and
        // wait returns to the box.
        var properties = Device.Run(api.Url, Device.NewData(), Home("swipe ambientViewPager right", "wait",
            "type suggestion_list 541 Fenwick Road", "tap ambient_search_button", "wait", "back", "wait",
            "type suggestion_list HV25014", "tap ambient_search_button", "wait", "back", "wait",
            "type suggestion_list 80915", "tap ambient_search_button", "wait"));
        // The first search's next screen is a property page titled with the street address.
        Assert.Contains("#actionbar_title \"541 Fenwick Road\"", After(properties, "tap ambient_search_button"));
        Assert.Contains("#actionbar_subtitle \"Quillan Springs, CO 80915\"", After(properties, "tap ambient_search_button", 2));
        Assert.Contains("#results_overlay_text \"Residential properties in 80915, CO\"", Device.Last(properties));

        // a street picked from several matches searches that street, in its place
        var street = Device.Run(api.Url, Device.NewData(), Home("swipe ambientViewPager right", "wait",
            "type suggestion_list Larkspur", "tap ambient_search_button", "wait", "item search_matches_list_view 4", "wait", "tap BtnActionBarRight", "wait"));
        // The screen after picking a match shows results limited to that one street in Harrow
        // Vale.
        Assert.Contains("#results_overlay_text \"Residential properties in Larkspur Lane, Harrow Vale, CO 80911\"", After(street, "item search_matches_list_view 4"));
        // The regex captures the text before the first comma of each #Address line. Sequence
        // equality fixes both the count and the order of the two addresses.
        Assert.Equal(new[] { "1716 Larkspur Lane", "1425 Larkspur Lane" }, Regex.Matches(Device.Last(street), "#Address \"([^,]*),").Select(m => m.Groups[1].Value));
        Assert.DoesNotContain("crash:", places + properties + street);
    }

    [Fact]
    public void Nearby_button_and_indicators_search_the_radius_around_the_device_and_follow_its_moves()
    {
        // A fresh data directory and no geo command, so the device has no location yet.
        var noLocation = Device.Run(api.Url, Device.NewData(), Home("tap ambientNearbySearchButton", "wait"));
        Assert.Contains("toast: \"Could not find your current location\"", noLocation);

        // After one geo command, the nearby button searches a 1-mile radius around those exact
        // coordinates.
        var button = Device.Run(api.Url, Device.NewData(), Home(HarrowVale, "wait", "tap ambientNearbySearchButton", "wait"));
        Assert.Contains("#results_overlay_text \"Residential properties in 1 miles around 38.905, -104.805\"", Device.Last(button));

        // the location reaches the home page through the location service; a move refreshes it, then the indicators search there
        var moved = Device.Run(api.Url, Device.NewData(), Home(HarrowVale, "wait", OstranderFlats, "wait", "item search_list 4", "wait"));
        // The wait after the first geo command shows the neighborhood for ZIP 80911.
        Assert.Contains("#indicator_neighborhood \"80911, CO\"", After(moved, HarrowVale));
        // After the move, the same home page shows the new ZIP and an open-house count of 1.
        var ostrander = After(moved, OstranderFlats);
        Assert.Contains("#indicator_neighborhood \"80917, CO\"", ostrander);
        Assert.Matches("#row_label \"Open Houses\"\\s+TextView #value \"1\"", ostrander);
        // The indicator search is centred on the second location, not the first, so it uses the
        // refreshed location.
        Assert.Contains("#results_overlay_text \"Residential properties in 1 miles around 38.85, -104.63\"", Device.Last(moved));
        Assert.Contains("#results_overlay_pagination_text \"Showing 1 of 1\"", Device.Last(moved));

        // an indicator counts what its search shows: New For Sale (Active only) leaves out the Coming Soon 4458 Cobble Ridge Road
        var quillan = Device.Run(api.Url, Device.NewData(), Home("geo 38.95 -104.683", "wait", "item search_list 1", "wait"));
        Assert.Matches("#row_label \"New For Sale\"\\s+TextView #value \"1\"", After(quillan, "geo 38.95 -104.683"));
        // The result count matches the indicator's count of 1.
        Assert.Contains("#results_overlay_pagination_text \"Showing 1 of 1\"", Device.Last(quillan));
        Assert.DoesNotContain("crash:", noLocation + button + moved + quillan);
    }

    [Fact]
    public void Owner_name_and_keyword_searches_find_the_owners_and_the_features_properties()
    {
        // Item 3 of the advanced list opens a form where the area and owner name are typed;
        // footer_view_id runs the search.
        var owner = Device.Run(api.Url, Device.NewData(), Home("swipe ambientViewPager right", "wait", "item advanced_list 3", "wait",
            "type advancedSearchAddressSearchEditText Harrow Vale", "type advancedSearchOwnerNameEditText Lindholm", "wait", "tap footer_view_id", "wait"));
        Assert.Contains("#results_overlay_pagination_text \"Showing 1 of 1\"", Device.Last(owner));
        // The map camera moves to the single result's coordinates.
        Assert.Contains("map: camera 38.907101,-104.817153", Device.Last(owner));

        // The first tap on the zero-results container comes before any keyword is added, the
        // second after "fireplace" is added.
        var keyword = Device.Run(api.Url, Device.NewData(), Home("swipe ambientViewPager right", "wait", "item advanced_list 2", "wait",
            "type SearchAdvancedKeywordArea Harrow Vale", "tap SearchAdvancedKeywordZeroResultsContainer", "type value_edittext fireplace", "tap add_value_btn", "wait",
            "tap SearchAdvancedKeywordZeroResultsContainer", "wait"));
        // Screen with the default n = 1 is the first tap, so the error is shown while the keyword
        // list is still empty.
        Assert.Contains("EditText #SearchAdvancedKeywordKeyword error=\"Add at least one keyword\"", Screen(keyword, "tap SearchAdvancedKeywordZeroResultsContainer"));
        Assert.Contains("TextView #value \"fireplace\"", After(keyword, "tap add_value_btn"));
        Assert.Contains("#results_overlay_text \"Residential properties in Harrow Vale, CO\"", Device.Last(keyword));
        // The keyword leaves 5 results, fewer than the 7 that the plain place search for Harrow
        // Vale shows.
        Assert.Contains("#results_overlay_pagination_text \"Showing 5 of 5\"", Device.Last(keyword));
        Assert.DoesNotContain("crash:", owner + keyword);
    }

    [Fact]
    public void Market_area_is_added_from_place_suggestions_listed_searched_and_deleted()
    {
        using var own = new ApiFixture();
        var data = Device.NewData();
        // Adds 80915 through the suggestion search and picks match 1, saves, then opens list item
        // 1 to search the new area.
        var added = Device.Run(own.Url, data, Home("swipe ambientViewPager right", "wait", "item advanced_list 0", "wait", "item advanced_list 1", "wait",
            "type searchText 80915", "tap addButton", "wait", "item search_matches_list_view 1", "wait", "tap saveButton", "wait", "item advanced_list 1", "wait"));
        // After picking the match, the edit form names the area "80915, CO".
        Assert.Contains("#Name \"80915, CO\"", After(added, "item search_matches_list_view 1"));
        Assert.Contains("#item_text \"80915, CO\"", After(added, "tap saveButton"));
        Assert.Contains("#results_overlay_text \"Residential properties in 80915, CO\"", Device.Last(added));
        // The area's search returns all 6 properties seeded in that ZIP's results.
        Assert.Contains("#results_overlay_pagination_text \"Showing 6 of 6\"", Device.Last(added));

        // Second start without sign-in: this opens the same advanced list, picks item 2, removes
        // it and saves.
        var deleted = Device.Run(own.Url, data, "wait", "swipe ambientViewPager right", "item advanced_list 0", "wait", "item advanced_list 2", "wait",
            "tap RemoveButton", "tap saveButton", "wait");
        // Only the "add" entry remains and the area's name is gone from the screen.
        Assert.Contains("#item_text \"+ Add a new market area\"", Device.Last(deleted));
        Assert.DoesNotContain("80915, CO", Device.Last(deleted));
        Assert.DoesNotContain("crash:", added + deleted);
    }

    [Fact]
    public void Commercial_switch_in_the_drawer_saves_the_mode_and_home_and_searches_use_it()
    {
        using var own = new ApiFixture();
        var data = Device.NewData();
        var output = Device.Run(own.Url, data, Home(OstranderFlats, "wait", "tap ambientSettingsButton", "wait", "check switchPropertyMode", "back", "wait"));
        // Before the switch, the residential home shows For Lease 0 at Ostrander Flats.
        Assert.Matches("#row_label \"For Lease\"\\s+TextView #value \"0\"", After(output, OstranderFlats));
        // After the switch and back, the same location counts 1 commercial lease.
        Assert.Matches("#row_label \"For Lease\"\\s+TextView #value \"1\"", Device.Last(output));
        // right after the switch the home takes the commercial settings, as after a restart: 3 miles, the commercial pages
        Assert.Contains("#indicator_neighborhood_description \"Properties within 3 miles of me in:\"", Device.Last(output));
        // The commercial home has 4 pages, against 5 in residential mode.
        Assert.Contains("#ambientViewPager page 2 of 4", Device.Last(output));

        // A fresh start on the same data keeps commercial mode, and the nearby search uses its
        // 3-mile radius.
        var later = Device.Run(own.Url, data, OstranderFlats, "wait", "tap ambientNearbySearchButton", "wait");
        Assert.Contains("#results_overlay_text \"Commercial properties in 3 miles around 38.85, -104.63\"", Device.Last(later));
        Assert.DoesNotContain("crash:", output + later);
    }
}
