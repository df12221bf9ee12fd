using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Xunit;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Tests;

/// <summary>The property details jobs, each run from the app's start on the Device against the API stand-in: a search by address opens the details.</summary>
[Collection("Device")]
public class PropertyDetailsJobTests : IClassFixture<ApiFixture>
{
    readonly ApiFixture api;

    public PropertyDetailsJobTests(ApiFixture api) => this.api = api;

    static string[] Open(string address, params string[] then) => Device.Signin("agent@example.com", "Agent#2024")
        .Concat(new[] { "tap skip_welcome_wizard", "wait", "swipe ambientViewPager right", "type suggestion_list " + address, "tap ambient_search_button", "wait", "wait" })
        .Concat(then).ToArray();

    static string After(string output, string command) => Regex.Split(output, "\n> ").Last(s => s.StartsWith(command));

    /// <summary>The agent's recent properties, as the API stand-in keeps them.</summary>
    static List<int> RecentPropertyIds(string apiUrl)
    {
        using var http = new HttpClient();
        var token = http.PostAsync(apiUrl + "/connect/token", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["grant_type"] = "password", ["username"] = "agent@example.com", ["password"] = "Agent#2024", ["device_id"] = "tests"
        })).Result.Content.ReadAsStringAsync().Result;
        http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", JsonConvert.DeserializeObject<TokenAuthorizationResponse>(token).AccessToken);
        var recent = http.GetStringAsync(apiUrl + "/v20190417/recent/properties?propertyMode=1&pageIndex=0&pageSize=10").Result;
        return JsonConvert.DeserializeObject<RecentPropertiesViewModel>(recent).Properties.Select(p => p.PropertyId).ToList();
    }

    [Fact]
    public void A_listed_property_shows_its_header_photos_sections_and_price_history_is_logged_to_recent_and_its_map_shows_traffic_counts()
    {
        using var own = new ApiFixture();
        var output = Device.Run(own.Url, Device.NewData(), Open("6026 Sable Avenue", "tap buttonAvmDetails", "tap toggle_overhead_view_button", "tap legend_link", "tap action_bar_dropdown",
            "tap txtVisitMap", "wait", "map marker 1", "wait", "tap showHistoryButton"));

        var details = After(output, "tap toggle_overhead_view_button");
        Assert.Contains("#actionbar_title \"6026 Sable Avenue\"", details);
        Assert.Contains("#propertyDetailsStatus \"For Sale\"", details);
        Assert.Contains("#propertyDetailsPrice \"$440,000\"", details);
        Assert.Contains("#photo_pager_counter \"1/2\"", After(output, "tap buttonAvmDetails"));
        Assert.Contains("#primaryAttributes \"4 beds • 3 baths\"", details);
        Assert.Contains("#avm \"$425,000\"", details);
        Assert.Contains("#avmRange \"$399,500 - $450,500\"", details);
        Assert.Matches("TouchMapView #PropertyOverheadMap\\s+map: camera 38.949404,-104.682895 zoom 19, 1 markers", details);
        Assert.Matches("TouchMapView #mapProperty\\s+map: camera 38.949404,-104.682895 zoom 16, 1 markers", details);
        foreach (var section in new[] { "Open Houses", "Listing Details", "Description", "Location Details", "Home Facts", "Median Estimated Home Value", "Price Change History", "Prior Sales Transactions", "Schools", "AARP Livability™ Index for 80915", "Mortgage Records", "Tax Info" })
        {
            Assert.Contains($"#Title \"{section}\"", details);
        }
        Assert.Contains("#listingAgentName \"Agent: Ife Okonkwo\"", details);
        // the charts the API stand-in draws, and the legend / about links that show their text
        Assert.Matches("CachedImageView #value_image image=540x432[\\s\\S]*CachedImageView #action_bar_dropdown_text image=1080x1420", details);
        Assert.DoesNotContain("#legend_description", details);
        Assert.Contains("#legend_description \"This chart shows", After(output, "tap legend_link"));
        Assert.Contains("#action_bar_dropdown_about \"This score rates", After(output, "tap action_bar_dropdown"));
        Assert.Matches("#school_tv_name \"[^\"]+ Elementary School\"\\s+TextView #school_tv_level \"Level: Elementary\"", details);
        Assert.Matches("#text_description \"Price reduced\"\\s+TextView #text_listing_change \"-4.1 ?%\"\\s+TextView #text_listing_price \"\\$440,000\"", details);
        Assert.Matches("#text_description \"Listed\"\\s+TextView #text_listing_change \"—\"\\s+TextView #text_listing_price \"\\$459,000\"", details);
        Assert.Equal(new[] { 1022 }, RecentPropertyIds(own.Url));
        // the property's map, with traffic counts on: a point's details, its history hidden by the button
        Assert.Matches("#MapView\\s+map: camera 38.949404,-104.682895 zoom 16, 2 markers[\\s\\S]*#streetName \"Juniper Row\"[\\s\\S]*#countDetails \"10,976\"", After(output, "map marker 1"));
        Assert.Contains("#text \"Show Historical Counts\"", Device.Last(output));
        Assert.DoesNotContain("crash:", output);
    }

    [Fact]
    public void A_public_record_multi_unit_property_shows_its_records_and_units_without_listing_sections()
    {
        var output = Device.Run(api.Url, Device.NewData(), Open("8889 Cobble Ridge Road"));

        var details = Device.Last(output);
        Assert.Contains("#propertyDetailsStatus \"Public Record\"", details);
        Assert.Contains("#propertyDetailsSuffix \"sold 2/2016\"", details);
        Assert.Contains("#Title \"Tax Info\"", details);
        Assert.Equal(3, Regex.Matches(details, "TextView #unitNumber \"\\d\"\\s+TextView #textViewValue2 \"2 bd / 1 ba\"\\s+TextView #textViewValue3 \"700 - 900 sqft\"").Count);
        Assert.DoesNotContain("#Title \"Listing Details\"", details);
        Assert.DoesNotContain("#Title \"Price Change History\"", details);
        Assert.DoesNotContain("#buttonShowingTime", details);
        Assert.DoesNotContain("crash:", output);
    }

    [Fact]
    public void Calling_the_listing_agent_offers_the_numbers_and_dials_and_directions_navigate_to_the_property()
    {
        var output = Device.Run(api.Url, Device.NewData(), Open("541 Fenwick Road",
            "tap scroll_footer_call_button", "item listview 1", "wait", "geo 38.9 -104.8", "tap txtDirections", "wait"));

        var chooser = After(output, "tap scroll_footer_call_button");
        Assert.Contains("Pick the number to call", chooser);
        Assert.Contains("#message_text_view \"(719) 555-0177\"", chooser);
        Assert.Contains("intent: android.intent.action.DIAL tel:(719) 555-0190", After(output, "item listview 1"));
        Assert.Contains("intent: android.intent.action.VIEW google.navigation:q=38.907101,-104.817153", After(output, "tap txtDirections"));
        Assert.DoesNotContain("crash:", output);
    }

    [Fact]
    public void The_plat_map_row_downloads_the_properties_plat_map_through_the_device_network_and_opens_it()
    {
        var data = Device.NewData();
        var output = Device.Run(api.Url, data, Open("6026 Sable Avenue", "tap downloadButton:5", "wait"));

        Assert.Contains("TextView #text1 \"Parcel Number: 61-654-51-022\"", output);
        Assert.Contains("act=android.intent.action.VIEW dat=content://com.zendenix.mobile.droid.fileprovider/plat-6026%20Sable%20Avenue.pdf typ=application/pdf", After(output, "tap downloadButton"));
        var pdf = System.Text.Encoding.Latin1.GetString(System.IO.File.ReadAllBytes(System.IO.Path.Combine(data, "files", "file-cache", "plat-6026 Sable Avenue.pdf")));
        Assert.StartsWith("%PDF", pdf);
        Assert.Contains("(LOT 23 BLK 1 QUILLAN SPRINGS SUB)", pdf);
        Assert.DoesNotContain("crash:", output);
    }

    [Fact]
    public void Home_facts_changed_under_your_changes_are_checked_saved_and_shown_on_reopening()
    {
        using var own = new ApiFixture();
        var data = Device.NewData();
        var output = Device.Run(own.Url, data, Open("541 Fenwick Road",
            "tap edit_button", "type homefact_value_edittext:1 four", "tap save_button", "wait", "type homefact_value_edittext:1 5", "tap save_button", "wait", "back", "wait",
            "type suggestion_list 541 Fenwick Road", "tap ambient_search_button", "wait"));

        // each row of "Your changes" beside its own public and listing values (Zoning is no row of it)
        Assert.Matches("#homefact_key \"Living Area \\(sq ft\\)\"\\s+TextView #homefact_value \"2379 sqft\"\\s+TextView #homefact_value_2 \"2379 sqft\"", After(output, "tap edit_button"));
        var saves = Regex.Split(output, "\n> ").Where(x => x.StartsWith("tap save_button")).ToList();
        Assert.Contains("toast: \"Error saving home facts\"", saves[0]);
        Assert.Contains("Your home facts changes have been saved", saves[1]);
        var reopened = Device.Last(output);
        Assert.Matches("#homefact_key \"Bedrooms\"\\s+TextView #homefact_value \"4\"\\s+TextView #homefact_value_2 \"4\"\\s+EditText #homefact_value_edittext \"5\"", reopened);
        Assert.DoesNotContain("crash:", output);
    }

    [Fact]
    public void The_star_saves_the_property_which_shows_saved_on_reopening_and_a_second_tap_unsaves_it()
    {
        using var own = new ApiFixture();
        var output = Device.Run(own.Url, Device.NewData(), Open("541 Fenwick Road",
            "tap scroll_footer_saved_button", "wait", "tap confirmButton", "wait", "back", "wait",
            "type suggestion_list 541 Fenwick Road", "tap ambient_search_button", "wait", "tap scroll_footer_saved_button", "wait"));

        Assert.Contains("toast: \"Added to Saved\"", After(output, "tap confirmButton"));
        var reopened = After(output, "tap ambient_search_button");
        Assert.Contains("ImageButton #saveButton", reopened.Substring(0, reopened.IndexOf("DrawerLayout")));
        var unsaved = Device.Last(output);
        Assert.Contains("toast: \"Removed from Saved\"", After(output, "tap scroll_footer_saved_button"));
        Assert.DoesNotContain("ImageButton #saveButton", unsaved.Substring(0, unsaved.IndexOf("DrawerLayout")));
        Assert.DoesNotContain("crash:", output);
    }

    [Fact]
    public void ShowingTime_valuation_and_virtual_tour_open_the_web_page_for_the_property()
    {
        var output = Device.Run(api.Url, Device.NewData(), Open("6026 Sable Avenue",
            "tap buttonShowingTime", "wait", "back", "wait", "tap virtual_tour", "wait", "back", "wait", "tap buttonAvm", "wait"));

        Assert.Contains("WebView #WebView url=https://showings.service.example/schedule?mls=HVMLS&listing=HV25022&agent=agent%40example.com", After(output, "tap buttonShowingTime"));
        Assert.Contains("WebView #WebView url=https://tours.service.example/HVMLS/HV25022", After(output, "tap virtual_tour"));
        Assert.Contains("WebView #WebView url=https://valuate.service.example/property/1022?mode=1&listing=HV25022", Device.Last(output));
        Assert.DoesNotContain("crash:", output);
    }
}
