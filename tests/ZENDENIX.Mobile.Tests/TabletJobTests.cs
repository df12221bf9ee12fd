/*
 * Runs the tablet layouts end to end through TabletDevice, each test starting from a fresh data
 * directory. The steps open with Device.Signin's sign-in and a tap that skips the welcome wizard;
 * most tests then set a location with a geo step before their own steps. The output is split on a
 * newline followed by "> " into one piece per step, each starting with its step text. Assertions
 * pick pieces by that prefix, by first or last occurrence, or by position next to another piece,
 * and they check fragment lists, view trees and map state for the multi-column layouts. Tests that
 * create reports use their own ApiFixture, the others share the class fixture, and each checks
 * that no crash was printed.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace ZENDENIX.Mobile.Tests;

/// <summary>The tablet screens, run from the app's start on the Device with a large screen (--tablet).</summary>
[Collection("Device")]
public class TabletJobTests : IClassFixture<ApiFixture>
{
    /// <summary>
    /// The shared fixture from xUnit, used by the tests that don't create their own.
    /// </summary>
    readonly ApiFixture api;

    public TabletJobTests(ApiFixture api) => this.api = api;

    /// <summary>
    /// Prefix for the app-shortcut deep links; appending a section name gives the link that an open
    /// step hands to the app.
    /// </summary>
    const string Links = "zendenix://www.propertydata.example/appshortcut/settings/";

    [Fact]
    public void Signing_in_on_a_tablet_shows_the_vertical_home_beside_the_map_of_the_users_area_and_a_nearby_row_runs_its_search_there()
    {
        // The geo step puts the device at the coordinates where the home map's marker is expected
        // below.
        var output = TabletDevice.Run(api.Url, Device.NewData(), Device.Signin("agent@example.com", "Agent#2024")
            .Concat(new[] { "tap skip_welcome_wizard", "wait", "geo 38.907101 -104.817153", "wait", "item search_list 1", "wait", "tap header", "wait" }).ToArray());

        // a row's search (New For Sale) runs in the map column and the arrow shows beside the row; the header runs the nearby search again
        var screens = Regex.Split(output, "\n> ");
        // FindIndex locates the piece for the row's step, and +1 takes the piece after it, the
        // wait in which the row's search result loaded.
        Assert.Matches("CachedImageView #searchArrow[\\s\\S]*\"Showing 1 of 1\"", screens[Array.FindIndex(screens, s => s.StartsWith("item search_list")) + 1]);
        // The final screen follows the header tap and its wait.
        var home = Device.Last(output);
        Assert.Contains("fragments: TabletAmbientCompositeFragment, TabletAmbientVerticalFragment, TabletPropertyMapFragment", home);
        Assert.Matches("#indicator_neighborhood \"80911, CO\"", home);
        Assert.Matches("#row_label \"For Sale\"\\s+TextView #value \"2\"", home);
        Assert.Contains("#ambient_indicators_description \"MLS market activity in 80911, CO\"", home);
        // The camera centre and the device marker are checked separately because they are at
        // different coordinates.
        Assert.Contains("map: camera 38.910181,-104.818494", home);
        Assert.Contains("marker 0 38.907101,-104.817153", home);
        Assert.DoesNotContain("crash:", output);
    }

    [Fact]
    public void Settings_on_a_tablet_list_the_sections_beside_the_chosen_one_and_sign_out_from_there()
    {
        // Each deep link is opened from home and closed with back before the settings action.
        // Title:6 picks the Legal section by index, and logout then ends at the login screen.
        var output = TabletDevice.Run(api.Url, Device.NewData(), Device.Signin("agent@example.com", "Agent#2024")
            .Concat(new[] { "tap skip_welcome_wizard", "wait", "open " + Links + "privacypolicy", "wait", "back", "open " + Links + "welcomeguide", "wait", "back",
                "tap action_settings", "wait", "tap Title:6", "wait", "tap settings_logout", "wait" }).ToArray());

        var screens = Regex.Split(output, "\n> ");
        // First takes the piece for the settings action; its scroll view starts with the profile
        // form.
        var settings = screens.First(s => s.StartsWith("tap action_settings"));
        Assert.Contains("fragments: SettingsFragment", settings);
        Assert.Contains("#actionbar_title \"Settings\"", settings);
        Assert.Matches("#settingsScrollView\\s+LinearLayout\\s+CustomEditText #profile_address_line2_text", settings);
        // Legal shows its document from an HTML data URL in a web view, with Terms of Use when
        // nothing else was named.
        Assert.Matches("#legalWebView url=data:text/html[^\n]*Terms of Use", screens.First(s => s.StartsWith("tap Title:6")));
        // a settings link opens its own section: Legal on the named document, the welcome guide (the list's first row)
        Assert.Matches("#Title \"Legal\"\\s+CachedImageView #imgRowIndicator \\(invisible\\)[\\s\\S]*#legalWebView[^\n]*privacy expectations", screens.Last(s => s.StartsWith("open " + Links + "privacypolicy")));
        // The welcome guide opens on the first of eleven pages.
        Assert.Contains("ViewPager #pager page 0 of 11", screens.Last(s => s.StartsWith("open " + Links + "welcomeguide")));
        Assert.StartsWith("== LoginActivity", Device.Last(output).Split('\n')[1]);
        // Signing out from the settings screen must not print a profile save error.
        Assert.DoesNotContain("Error saving profile", output);
        Assert.DoesNotContain("crash:", output);
    }

    [Fact]
    public void Traffic_counts_on_the_tablet_map_open_a_points_details_in_their_column()
    {
        // The map is moved and searched again, traffic counts are switched on from the map
        // actions, and the marker at index 7 is tapped to open its details.
        var output = TabletDevice.Run(api.Url, Device.NewData(), Device.Signin("agent@example.com", "Agent#2024").Concat(new[]
        {
            "tap skip_welcome_wizard", "wait", "geo 38.907101 -104.817153", "wait", "map move 38.9 -104.8 14", "wait", "tap redoSearchButton", "wait",
            "tap btn_map_actions", "wait", "tap btn_traffic_counts", "wait", "map marker 7", "wait"
        }).ToArray());

        var details = Device.Last(output);
        // The third line of the last dump lists the fragments, where the traffic details fragment
        // must appear.
        Assert.Contains("TabletTrafficCountDetailsFragment", details.Split('\n')[2]);
        // The details land in the right-hand column, and the count is shown with a thousands
        // separator.
        Assert.Matches("#tablet_right_hand_side_traffic_details[\\s\\S]*#streetName \"Larkspur Lane\"[\\s\\S]*#countDetails \"4,704\"", details);
        Assert.DoesNotContain("crash:", output);
    }

    [Fact]
    public void Searching_from_the_tablet_search_screen_shows_map_and_list_side_by_side_and_a_row_opens_its_summary_then_the_details()
    {
        // The first viewDetailsBtn tap comes before anything is chosen and is expected to fail.
        // The second, after a Photo tap, opens the details, and the two back steps then unwind to
        // the search screen.
        var output = TabletDevice.Run(api.Url, Device.NewData(), Device.Signin("agent@example.com", "Agent#2024").Concat(new[]
        {
            "tap skip_welcome_wizard", "wait", "geo 38.907101 -104.817153", "wait", "tap actionbar_search", "wait",
            "type searchText Harrow Vale", "tap searchButton", "wait", "tap viewDetailsBtn", "tap savedButton", "wait", "tap cancelButton:1",
            "tap settingsButton", "wait", "tap fragment_map_settings_traffic_button", "tap fragment_map_settings_back_image_btn", "wait", "tap CustomActionBar_NavigationButton", "wait",
            "tap Photo", "wait", "tap viewDetailsBtn", "wait", "back", "wait", "back", "wait"
        }).ToArray());

        var screens = Regex.Split(output, "\n> ");
        Assert.Contains("fragments: SearchFragment", screens.First(s => s.StartsWith("tap actionbar_search")));
        // nothing chosen yet: the details column has no View Details to tap; the action bar's toggle shows the list beside the map
        Assert.Contains("error: #viewDetailsBtn is not visible", screens.First(s => s.StartsWith("tap viewDetailsBtn")));
        // the search is not saved yet: the heart asks for its name; the map settings' own Traffic shows the traffic and their back closes them
        Assert.Contains("#messageHolTitle \"Save this Search\"", screens.First(s => s.StartsWith("tap savedButton")));
        // With traffic on, the map state line ends with no polylines and traffic.
        Assert.Contains("0 polylines, traffic\n", screens.First(s => s.StartsWith("tap fragment_map_settings_traffic_button")));
        Assert.DoesNotContain("MapSettingsFragment", screens.First(s => s.StartsWith("tap fragment_map_settings_back_image_btn")));
        // The piece just before the Photo tap is the wait after the action bar toggle, where the
        // results show side by side.
        var results = screens[Array.FindIndex(screens, s => s.StartsWith("tap Photo")) - 1];
        Assert.Contains("fragments: TabletPropertyResultsCompositeFragment, TabletPropertyMapFragment, TabletPropertyListFragment", results);
        // The map in the first frame holds eight markers, and the list in the second frame shows
        // the searched address.
        Assert.Matches("#fragmentFrame1[\\s\\S]*#mapView\\s+map: camera [^\\n]*8 markers[\\s\\S]*#fragmentFrame2[\\s\\S]*#Address \"541 Fenwick Road, Harrow Vale, CO 80911\"", results);
        Assert.Matches("#tabletSnapstLine1 \"541 Fenwick Road\"[\\s\\S]*#propertyDetailsPrice \"\\$686,000\"", screens.First(s => s.StartsWith("tap Photo")));
        // Last skips the failed first tap and takes the one that opened the details.
        var details = screens.Last(s => s.StartsWith("tap viewDetailsBtn"));
        Assert.Contains("fragments: PropertyDetailsFragment", details);
        Assert.Contains("#actionbar_title \"541 Fenwick Road, Harrow Vale, CO 80911\"", details);
        // back from the details to the results, then to the search screen the search started from
        Assert.Contains("fragments: SearchFragment", Device.Last(output));
        Assert.DoesNotContain("crash:", output);
    }

    [Fact]
    public void A_school_search_on_a_tablet_shows_the_school_results_composite_and_a_school_opens_its_details_beside_them()
    {
        // Row 1 of the advanced list leads to the school search. Elementary and middle are
        // checked, the geography search runs, and marker 0 opens a school beside the results.
        var output = TabletDevice.Run(api.Url, Device.NewData(), Device.Signin("agent@example.com", "Agent#2024").Concat(new[]
        {
            "tap skip_welcome_wizard", "wait", "geo 38.9058 -104.8095", "wait", "tap actionbar_search", "wait", "item advanced_list 1", "wait",
            "check elementary", "check middle", "tap geographySearch", "wait", "map marker 0", "wait", "tap ActionBarBtnLeft", "wait", "item RESULTS_LIST 2", "wait",
            "tap school_db_search", "wait"
        }).ToArray());

        var screens = Regex.Split(output, "\n> ");
        // After marker 0, all four school fragments are present, with four markers and the
        // elementary school shown in the details column.
        var marker = screens.First(s => s.StartsWith("map marker 0"));
        Assert.Contains("fragments: TabletSchoolResultsCompositeFragment, TabletSchoolMapFragment, TabletSchoolListFragment, TabletSchoolDetailsFragment", marker);
        Assert.Matches("#ScrollableColumnMap[\\s\\S]*4 markers[\\s\\S]*#ScrollableColumnDetails[\\s\\S]*#school_tv_level \"Level: Elementary\"[\\s\\S]*#tabletSnapstLine1 \"Larkspur Elementary School\"", marker);
        // Choosing row 2 of the results moves the details column to the middle school.
        Assert.Matches("#ScrollableColumnSearchResults[\\s\\S]*#school_tv_name \"Fenwick Middle School\"[\\s\\S]*#ScrollableColumnDetails[\\s\\S]*#school_tv_gradesServed \"Grades Served: 6-8\"[\\s\\S]*#tabletSnapstLine1 \"Fenwick Middle School\"", screens.Last(s => s.StartsWith("item RESULTS_LIST 2")));
        // the school's Search looks around the school, not the device
        Assert.Contains("#results_overlay_text \"Residential properties in 1 miles around 38.9093, -104.7979\"", Device.Last(output));
        Assert.DoesNotContain("crash:", output);
    }

    [Fact]
    public void A_comp_report_on_a_tablet_adds_comps_on_the_add_properties_composite_and_goes_through_the_rest_of_the_wizard()
    {
        // This test creates a report, so it uses its own fixture rather than the shared one.
        using var own = new ApiFixture();
        // The action bar's navigation button is tapped between the second and third Next taps to
        // show the list beside the map. Email delivery gets a recipient typed in before the last
        // Next.
        var output = TabletDevice.Run(own.Url, Device.NewData(), Device.Signin("agent@example.com", "Agent#2024").Concat(new[]
        {
            "tap skip_welcome_wizard", "wait", "geo 38.907101 -104.817153", "wait", "tap actionbar_search", "wait", "type searchText 541 Fenwick Road", "tap searchButton", "wait",
            "tap scroll_footer_reports_button", "wait", "item report_types_list 1", "wait", "tap right_nav_button", "wait", "tap right_nav_button", "wait",
            "tap CustomActionBar_NavigationButton", "wait", "tap right_nav_button", "wait", "tap right_nav_button", "wait",
            "check delivery_email", "type to client@example.com", "tap right_nav_button", "wait"
        }).ToArray());

        // Keeps only the pieces for the five Next taps, in order: home facts, the add-properties
        // composite, confirm properties, the averaged comps, and finally the created report.
        var screens = Regex.Split(output, "\n> ").Where(s => s.StartsWith("tap right_nav_button")).ToArray();
        Assert.Contains("fragments: ConfirmHomeFactsFragment", screens[0]);
        Assert.Matches("#custom_list[\\s\\S]*#homefact_key \"Bedrooms\"", screens[0]);
        Assert.Contains("fragments: TabletAddPropertiesCompositeFragment, TabletPropertyMapFragment, TabletPropertyListFragment", screens[1]);
        // Five comps are already counted as added while the map shows seven markers.
        Assert.Matches("#report_selected_text_tablet \"5 Comps Added\"[\\s\\S]*#CompositeFragment_MapColumn[\\s\\S]*#mapView\\s+map: [^\\n]*7 markers[\\s\\S]*#bottom_navigation", screens[1]);
        // The pattern's escaped \n matches a newline just as the literal newline used elsewhere
        // does, so this split gives the same pieces.
        Assert.Matches("#CompositeFragment_MapColumn[\\s\\S]*#CompositeFragment_ListColumn[\\s\\S]*#Address \"7867 Brookhollow Drive, Harrow Vale, CO 80911\"",
            Regex.Split(output, "\\n> ").First(s => s.StartsWith("tap CustomActionBar_NavigationButton")));
        Assert.Contains("fragments: ConfirmPropertiesFragment", screens[2]);
        Assert.Contains("#report_selected_text_tablet \"5 Comps Added\"", screens[2]);
        Assert.Contains("TextView #comp_count_label \"Average of 5 Comps\"", screens[3]);
        // Right after the report type is chosen, Back is disabled on the first wizard step.
        Assert.Contains("Button #left_nav_button \"Back\" (disabled)\n            Button #right_nav_button \"Next Step\"\n", Screens.After(output, "item report_types_list 1"));
        Assert.Contains("Button #right_nav_button \"Get Report\"", screens[3]);
        // SkipLast drops the created-report screen; each other Next screen has exactly one left
        // and then one right nav button.
        Assert.All(screens.SkipLast(1), s => Assert.Equal(new[] { "left", "right" }, Regex.Matches(s, "#(\\w+)_nav_button").Select(m => m.Groups[1].Value))); // one Back, one Next
        // the tablet's own delivery choice: Email shows the To field and the report goes by email
        Assert.Matches("#delivery_email \"Email\" \\[x\\]\\s+CustomRadio #delivery_view_now \"View now\" \\[ \\]\\s+LinearLayout #email_container\\s+EditText #to", Screens.After(output, "check delivery_email"));
        Assert.Contains("#title \"Your report has been created.\"", Device.Last(output));
        Assert.DoesNotContain("crash:", output);
    }

    [Fact]
    public void A_buyer_tour_on_a_tablet_adds_two_properties_on_its_composite_and_is_submitted()
    {
        using var own = new ApiFixture();
        // The first property comes from marker 0 near the searched address; the map is then moved
        // and searched again, and marker 5 adds the second.
        var output = TabletDevice.Run(own.Url, Device.NewData(), Device.Signin("agent@example.com", "Agent#2024").Concat(new[]
        {
            "tap skip_welcome_wizard", "wait", "geo 38.9641 -104.7046", "wait", "tap actionbar_search", "wait", "type searchText 9768 Marlow Street", "tap searchButton", "wait",
            "tap scroll_footer_reports_button", "wait", "item report_types_list 3", "wait", "tap right_nav_button", "wait", "map marker 0", "wait", "tap btnComps", "wait",
            "map move 38.96 -104.71 13", "wait", "tap redoSearchButton", "wait", "map marker 5", "wait", "tap btnComps", "wait",
            "tap right_nav_button", "wait", "tap right_nav_button", "wait", "tap right_nav_button", "wait", "tap right_nav_button", "wait"
        }).ToArray());

        // Keeps the pieces for the five Next taps; the first shows the composite with none added,
        // and the second shows both properties added.
        var screens = Regex.Split(output, "\n> ").Where(s => s.StartsWith("tap right_nav_button")).ToArray();
        Assert.Matches("#property_address_view \"9768 Marlow Street\"[\\s\\S]*#report_selected_text_buyer_tour \"0 Properties Added\"[\\s\\S]*#CompositeFragment_MapColumn", screens[0]);
        Assert.Matches("#report_selected_text_tablet \"2 Properties Added\"[\\s\\S]*#Address1 \"9768 Marlow Street\"[\\s\\S]*#Address1 \"1960 Cobble Ridge Road\"", screens[1]);
        Assert.Contains("#title \"Your report is being prepared.", Device.Last(output));
        Assert.DoesNotContain("crash:", output);
    }
}
