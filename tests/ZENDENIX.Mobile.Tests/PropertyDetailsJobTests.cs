using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace ZENDENIX.Mobile.Tests;

/// <summary>The property details jobs, each run from the app's start on the Device against the API stand-in: a search by address opens the details.</summary>
[Collection("Device")]
public class PropertyDetailsJobTests : IClassFixture<ApiFixture>
{
    readonly ApiFixture api;

    public PropertyDetailsJobTests(ApiFixture api) => this.api = api;

    static string[] Open(string address, params string[] then) => Device.Signin("agent@example.com", "Agent#2024")
        .Concat(new[] { "tap skip_welcome_wizard", "wait", "swipe ambientViewPager right", "type suggestion_list " + address, "tap ambient_search_button", "wait" })
        .Concat(then).ToArray();

    static string After(string output, string command) => Regex.Split(output, "\n> ").Last(s => s.StartsWith(command));

    [Fact]
    public void A_listed_property_shows_its_header_photos_sections_and_price_history()
    {
        var output = Device.Run(api.Url, Device.NewData(), Open("6026 Sable Avenue"));

        var details = Device.Last(output);
        Assert.Contains("#actionbar_title \"6026 Sable Avenue\"", details);
        Assert.Contains("#propertyDetailsStatus \"For Sale\"", details);
        Assert.Contains("#propertyDetailsPrice \"$440,000\"", details);
        Assert.Contains("#photo_pager_counter \"1/2\"", details);
        Assert.Contains("#primaryAttributes \"4 beds • 3 baths\"", details);
        Assert.Contains("#avm \"$425,000\"", details);
        foreach (var section in new[] { "Open Houses", "Listing Details", "Description", "Location Details", "Home Facts", "Price Change History", "Prior Sales Transactions", "Schools", "Mortgage Records", "Tax Info" })
        {
            Assert.Contains($"#Title \"{section}\"", details);
        }
        Assert.Contains("#listingAgentName \"Agent: Ife Okonkwo\"", details);
        Assert.Matches("#text_description \"Price reduced\"\\s+TextView #text_listing_change \"-4.1 ?%\"\\s+TextView #text_listing_price \"\\$440,000\"", details);
        Assert.Matches("#text_description \"Listed\"\\s+TextView #text_listing_change \"—\"\\s+TextView #text_listing_price \"\\$459,000\"", details);
        Assert.DoesNotContain("crash:", output);
    }

    [Fact]
    public void A_public_record_property_shows_its_records_without_listing_sections()
    {
        var output = Device.Run(api.Url, Device.NewData(), Open("4613 Fenwick Road"));

        var details = Device.Last(output);
        Assert.Contains("#propertyDetailsStatus \"Public Record\"", details);
        Assert.Contains("sold 8/2011", details);
        Assert.Contains("#Title \"Tax Info\"", details);
        Assert.DoesNotContain("#Title \"Listing Details\"", details);
        Assert.DoesNotContain("#Title \"Price Change History\"", details);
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
    public void Home_facts_changed_under_your_changes_are_saved_and_shown_on_reopening()
    {
        using var own = new ApiFixture();
        var data = Device.NewData();
        var output = Device.Run(own.Url, data, Open("541 Fenwick Road",
            "tap edit_button", "type homefact_value_edittext:1 5", "tap save_button", "wait", "back", "wait",
            "type suggestion_list 541 Fenwick Road", "tap ambient_search_button", "wait"));

        Assert.Contains("Your home facts changes have been saved", output);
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
    public void ShowingTime_and_valuation_open_the_web_page_the_api_builds_for_the_property()
    {
        var output = Device.Run(api.Url, Device.NewData(), Open("541 Fenwick Road", "tap buttonShowingTime", "wait", "back", "wait", "tap buttonAvm", "wait"));

        Assert.Contains("WebView #WebView url=https://showings.service.example/schedule?mls=HVMLS&listing=HV25001&agent=agent%40example.com", After(output, "tap buttonShowingTime"));
        Assert.Contains("WebView #WebView url=https://valuate.service.example/property/1001?mode=1&listing=HV25001", Device.Last(output));
        Assert.DoesNotContain("crash:", output);
    }
}
