/*
 * Covers the school search screens end to end against the shared class fixture. SchoolSearch signs
 * in as the agent, skips the guide, swipes the home pager right and picks item 1 of the advanced
 * list to open School Search, then appends the test's commands. Screen returns the last piece of
 * output that starts with an exact command. Names reads the school names of a screen in the order
 * they are printed.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace ZENDENIX.Mobile.Tests;

/// <summary>School search and school results: each job from the app's start on the Device against the API stand-in.</summary>
[Collection("Device")]
public class SchoolJobTests : IClassFixture<ApiFixture>
{
    readonly ApiFixture api;

    public SchoolJobTests(ApiFixture api) => this.api = api;

    static string[] SchoolSearch(params string[] commands) => Device.Signin("agent@example.com", "Agent#2024")
        .Concat(new[] { "tap skip_welcome_wizard", "wait", "swipe ambientViewPager right", "item advanced_list 1", "wait" }).Concat(commands).ToArray();

    static string Screen(string output, string command) => Regex.Split(output, "\n> ").Last(s => s.StartsWith(command + "\n"));

    /// <summary>
    /// Unlike Values in the results tests, this regex takes only non-empty names.
    /// </summary>
    static string[] Names(string screen) => Regex.Matches(screen, "#school_tv_name \"([^\"]+)\"").Select(m => m.Groups[1].Value).ToArray();

    [Fact]
    public void Nearby_search_finds_the_schools_around_the_device_and_far_away_finds_none()
    {
        // The first search is from a far-off spot with only high schools checked; cancel closes
        // the empty-result message. The second search is from a spot near the schools with
        // elementary and middle checked.
        var output = Device.Run(api.Url, Device.NewData(), SchoolSearch(
            "geo 40.5 -108.5", "check high", "tap geographySearch", "wait", "tap cancelButton",
            "geo 38.9058 -104.8095", "check elementary", "check middle", "tap geographySearch", "wait"));

        // First is used because geographySearch runs twice, and the first run is the far-off one.
        var none = Regex.Split(output, "\n> ").First(s => s.StartsWith("tap geographySearch\n"));
        Assert.Contains("#actionbar_title \"School Search\"", Screen(output, "item advanced_list 1"));
        Assert.Contains("#messageHolTitle \"No schools found\"", none);
        Assert.Contains("#message \"Please try a different area\"", none);
        // The last screen is the nearby map with four schools.
        var map = Device.Last(output);
        Assert.Contains("#txt_header \"Schools in Map area\"", map);
        Assert.Contains("#txt_scope \"Showing 4 of 4\"", map);
        Assert.DoesNotContain("crash:", output);
    }

    [Fact]
    public void District_search_lists_the_districts_of_a_place_and_searches_the_one_picked()
    {
        var output = Device.Run(api.Url, Device.NewData(), SchoolSearch(
            "tap schoolDistrictButton", "check high", "type schoolDistrictGeography Kestrel", "tap geographySearch", "wait", "tap school_district_search:1", "wait"));

        var districts = Screen(output, "tap geographySearch");
        // The district list is found by its count text instead of by command, and Last picks the
        // final screen that shows it.
        Assert.Contains("#header \"School Districts in Kestrel\"", Regex.Split(output, "\n> ").Last(s => s.Contains("#count \"2 found\"")));
        Assert.Contains("#school_district_name \"Quillan-Ostrander Unified\"", Regex.Split(output, "\n> ").Last(s => s.Contains("#count \"2 found\"")));
        var map = Device.Last(output);
        Assert.Contains("#txt_header \"Schools in Quillan-Ostrander Unified\"", map);
        Assert.Contains("#txt_scope \"Showing 2 of 2\"", map);
        Assert.DoesNotContain("crash:", output + districts);
    }

    [Fact]
    public void School_results_show_on_the_map_and_in_the_list_sort_by_name_and_a_marker_shows_the_school()
    {
        // The script picks the first place match, taps marker 1, switches to the list, sorts it
        // through modalList item 1, and returns to the map.
        var output = Device.Run(api.Url, Device.NewData(), SchoolSearch(
            "tap geographyButton", "check elementary", "check middle", "type geography Harrow Vale", "tap geographySearch", "wait", "item search_matches_list_view 0", "wait",
            "map marker 1", "tap BUTTON_GOTO_LISTVIEW", "wait", "tap button", "item modalList 1", "wait", "tap BUTTON_GOTO_MAPVIEW", "wait"));

        // The marker's details are read right after the tap, with no wait.
        var details = Screen(output, "map marker 1");
        Assert.Contains("#txt_header \"Schools in Harrow Vale, CO\"", details);
        Assert.Contains("#school_tv_name \"Fenwick Middle School\"", details);
        Assert.Contains("#school_tv_level \"Level: Middle\"", details);
        // The order before sorting is the order the schools arrived in.
        Assert.Equal(new[] { "Larkspur Elementary School", "Fenwick Middle School", "Fenwick Elementary School" }, Names(Screen(output, "tap BUTTON_GOTO_LISTVIEW")));
        Assert.Contains("#android:Text1 \"School name\"", Screen(output, "tap button"));
        // Item 1 sorts by school name, giving alphabetical order.
        var sorted = Screen(output, "item modalList 1");
        Assert.Equal(new[] { "Fenwick Elementary School", "Fenwick Middle School", "Larkspur Elementary School" }, Names(sorted));
        Assert.Contains("#BUTTON_GOTO_MAPVIEW \"Map\"", sorted);
        // Back on the map after sorting, the three results still show as markers.
        Assert.Contains("3 markers", Device.Last(output));
        Assert.DoesNotContain("crash:", output);
    }
}
