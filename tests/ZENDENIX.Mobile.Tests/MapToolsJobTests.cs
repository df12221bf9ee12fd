using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static ZENDENIX.Mobile.Tests.ResultsJobTests;

namespace ZENDENIX.Mobile.Tests;

/// <summary>The jobs of the results map's tools (re-search, settings, distance, drive time, traffic counts), each run from the app's start on the Device.</summary>
[Collection("Device")]
public class MapToolsJobTests : IClassFixture<ApiFixture>
{
    readonly ApiFixture api;

    public MapToolsJobTests(ApiFixture api) => this.api = api;

    [Fact]
    public void Panning_the_map_offers_to_redo_the_search_there()
    {
        var output = Device.Run(api.Url, Device.NewData(), ResultsJobTests.NearbyResults("broker@example.com", "Broker#2024",
            "map move 38.95 -104.70 14", "wait", "tap redoSearchButton", "wait"));

        Assert.Contains("#redoSearchButton \"Redo search in this area\"", Settled(output, "map move"));
        var last = Device.Last(output);
        Assert.Contains("#results_overlay_text \"Residential properties in Map area\"", last);
        Assert.Contains("#results_overlay_pagination_text \"Showing 5 of 6\"", last);
        Assert.DoesNotContain("#redoSearchButton", last);
        Assert.DoesNotContain("crash:", output);
    }

    [Fact]
    public void Compass_mode_turns_the_map_to_the_heading_and_a_device_with_no_compass_says_so()
    {
        var output = Device.Run(api.Url, Device.NewData(), ResultsJobTests.NearbyResults("agent@example.com", "Agent#2024",
            "tap map_overlay_my_location", "wait", "tap map_overlay_my_location", "wait", "heading 90", "tap map_overlay_my_location", "wait"));

        Assert.Contains("toast: \"Unable to find compass hardware\"", output.Substring(0, output.IndexOf("> heading 90")));
        Assert.DoesNotContain(" bearing ", output.Substring(0, output.IndexOf("> heading 90")));
        Assert.Contains(" bearing 90, ", Device.Last(output));
        Assert.DoesNotContain("crash:", output);
    }

    [Fact]
    public void Zoomed_in_the_map_shows_the_surrounding_property_with_no_listing_and_its_row()
    {
        var output = Device.Run(api.Url, Device.NewData(), ResultsJobTests.NearbyResults("broker@example.com", "Broker#2024",
            "map move 38.8806 -104.8192 17.5", "wait", "tap redoSearchButton", "wait", "map marker 1", "wait"));

        var surrounding = Settled(output, "tap redoSearchButton");
        Assert.Contains("#results_overlay_pagination_text \"Showing 1 off market properties\"", surrounding);
        Assert.Contains("marker 1 38.880557,-104.819174", surrounding);
        var row = Device.Last(output);
        Assert.Contains("#Address \"4613 Fenwick Road, Harrow Vale, CO 80911\"", row);
        Assert.Contains("#StatusAndType \"Public Record\"", row);
        Assert.DoesNotContain("crash:", output);
    }

    [Fact]
    public void Map_type_traffic_and_parcels_are_kept_for_the_next_start_and_the_legend_shows()
    {
        using var own = new ApiFixture();
        var data = Device.NewData();
        var first = Device.Run(own.Url, data, ResultsJobTests.NearbyResults("agent@example.com", "Agent#2024",
            "tap btn_map_actions", "wait", "tap btn_map_view", "wait", "tap btn_map_type_satellite", "wait",
            "tap btn_map_actions", "wait", "tap btn_parcels", "wait", "tap settingsButton", "wait", "tap fragment_map_settings_traffic_button", "wait"));
        Assert.Contains("toast: \"Parcel Boundaries\\nare now ON\"", After(first, "tap btn_parcels") + Settled(first, "tap btn_parcels"));
        Assert.Contains("#fragment_map_settings_legend_title_text_view \"Legend\"", Device.Last(first));

        var second = Device.Run(own.Url, data, "wait", "geo 38.9 -104.8", "tap ambientNearbySearchButton", "wait",
            "tap btn_map_actions", "wait", "tap btn_map_view", "wait", "tap btn_map_type_cancel", "wait", "tap btn_map_actions", "wait", "tap btn_parcels", "wait");
        Assert.Contains("polylines, satellite, traffic", Settled(second, "tap ambientNearbySearchButton"));
        Assert.Contains("ImageView #checkMapTypeSatellite\n", Settled(second, "tap btn_map_view"));
        // parcel boundaries were on: the next tap turns them off
        Assert.Contains("toast: \"Parcel Boundaries\\nare now OFF\"", After(second, "tap btn_parcels") + Settled(second, "tap btn_parcels"));
        Assert.DoesNotContain("crash:", first + second);
    }

    [Fact]
    public void A_distance_circle_and_a_drive_time_area_are_searched_in()
    {
        var output = Device.Run(api.Url, Device.NewData(), ResultsJobTests.NearbyResults("broker@example.com", "Broker#2024",
            "tap btn_map_actions", "wait", "tap btn_distance", "wait", "slide seekBar 3", "wait", "tap btnApply", "wait",
            "tap btn_map_actions", "wait", "tap btn_travel_time", "wait", "tap dialogOkButton", "wait", "tap drivingButton", "wait", "slide seekBar 3", "wait",
            "tap dayAndTime", "wait", "slide dayPicker 4", "slide hourPicker 6", "slide ampmPicker 1", "tap btnOk", "wait",
            "tap dayAndTime", "wait", "slide dayPicker 1", "slide hourPicker 8", "slide ampmPicker 0", "tap btnOk", "wait", "tap buttonApply", "wait"));

        Assert.Contains("1 circles", Settled(output, "tap btn_distance"));
        Assert.Contains("#seekBarText \"10 miles\"", Settled(output, "slide seekBar 3"));
        Assert.Contains("#results_overlay_text \"Residential properties in 10 miles around", Settled(output, "tap btnApply"));
        // the drive-time area comes from the server, smaller at Monday's rush hour than on a Thursday evening
        var screens = Regex.Split(output, "\n> ").ToList();
        var evening = Regex.Match(Settled(output, "tap btnOk"), "zoom ([0-9.]+), 1 markers, 1 polygons");
        var rush = Regex.Match(screens[screens.FindLastIndex(s => s.StartsWith("tap btnOk")) + 1], "zoom ([0-9.]+), 1 markers, 1 polygons");
        Assert.True(evening.Success && rush.Success);
        Assert.Contains("#dayAndTime \"Thursday, 6pm\"", Settled(output, "tap btnOk"));
        Assert.Contains("#dayAndTime \"Monday, 8am\"", screens[screens.FindLastIndex(s => s.StartsWith("tap btnOk")) + 1]);
        Assert.True(double.Parse(rush.Groups[1].Value) > double.Parse(evening.Groups[1].Value));
        Assert.Contains("#results_overlay_text \"Residential properties in Map area\"", Device.Last(output));
        Assert.DoesNotContain("crash:", output);
    }

    [Fact]
    public void Traffic_points_in_view_show_and_one_shows_its_count_history()
    {
        var output = Device.Run(api.Url, Device.NewData(), ResultsJobTests.NearbyResults("broker@example.com", "Broker#2024",
            "map move 38.9 -104.8 14", "wait", "tap redoSearchButton", "wait", "tap btn_map_actions", "wait", "tap btn_traffic_counts", "wait", "map marker 7", "wait"));

        var points = Settled(output, "tap btn_traffic_counts");
        // the two seeded traffic points in view, after the user's spot and the results
        Assert.Contains("marker 6 38.890771,-104.795476", points);
        Assert.Contains("marker 7 38.903823,-104.804534", points);
        Assert.Contains("LinearLayout #llLegend", points);
        var details = Device.Last(output);
        Assert.Contains("#streetName \"Fenwick Road\"", details);
        Assert.Contains("#crossStreet \"Alder Court\"", details);
        Assert.Contains("#countDetails \"85,120\"", details);
        Assert.Contains("#countYear \"2023*\"", details);
        Assert.Equal(new[] { "2022", "2021", "2020", "2019" }, Regex.Matches(details, "#year \"(\\d+)\"").Select(m => m.Groups[1].Value));
        Assert.DoesNotContain("crash:", output);
    }
}
