/*
 * Sets up an agent's saved and recent items on the server before the app starts, then checks what
 * the app shows and what it changes. AgentElsewhere gets a password-grant token and sends plain
 * HTTP calls under the versioned path. Each test makes its own ApiFixture, so these items exist
 * only for that test. Device.Run then drives the app, and Screen picks the last screen printed
 * after an exact command. Some tests read the server list back through Send to confirm that a
 * removal from the app reached it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace ZENDENIX.Mobile.Tests;

/// <summary>What the agent did on another device (the web app): saved, viewed, searched, noted; sent to the API stand-in as its clients send it.</summary>
sealed class AgentElsewhere
{
    /// <summary>
    /// The base address ends in a slash, so the relative paths given to Send are added after the
    /// version segment instead of replacing it.
    /// </summary>
    readonly HttpClient http;

    public AgentElsewhere(string apiUrl)
    {
        http = new HttpClient { BaseAddress = new System.Uri(apiUrl + "/v20190417/") };
        // The token request uses a separate client with no base address and blocks on .Result.
        var token = new HttpClient().PostAsync(apiUrl + "/connect/token", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["grant_type"] = "password", ["username"] = "agent@example.com", ["password"] = "Agent#2024", ["device_id"] = "web-browser"
        })).Result.Content.ReadAsStringAsync().Result;
        // The access token is cut out of the JSON reply with a regex and then sent as a Bearer
        // header on every call.
        http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Regex.Match(token, "\"access_token\":\"([^\"]+)\"").Groups[1].Value);
    }

    /// <summary>
    /// Sends synchronously, always with a JSON body (empty when none is given), fails the test on
    /// any non-success status, and returns the reply text.
    /// </summary>
    public string Send(HttpMethod method, string path, string json = null)
    {
        var response = http.Send(new HttpRequestMessage(method, path) { Content = new StringContent(json ?? "", Encoding.UTF8, "application/json") });
        Assert.True(response.IsSuccessStatusCode, path + ": " + response.StatusCode);
        return response.Content.ReadAsStringAsync().Result;
    }

    public void SaveProperty(int propertyId) => Send(HttpMethod.Post, $"saved/properties/{propertyId}?propertyMode=1");

    public void ViewProperty(int propertyId) => Send(HttpMethod.Post, $"recent/properties?propertyId={propertyId}&propertyMode=1");

    /// <summary>
    /// The description is placed into the JSON text as is, so it must not contain quotes or
    /// backslashes. The reply body is returned so it can be passed to SaveSearch as the criteria
    /// id.
    /// </summary>
    public string SearchPlace(int placeId, string description) =>
        Send(HttpMethod.Post, "recent/searches/by-location?propertyMode=1&searchType=2", $"{{\"PlaceId\":{placeId},\"Description\":\"{description}\"}}");

    /// <summary>
    /// The name is URI-escaped, so "Harrow homes" is sent as "Harrow%20homes".
    /// </summary>
    public void SaveSearch(string criteriaId, string name) => Send(HttpMethod.Post, $"saved/searches/{criteriaId}?displayName={System.Uri.EscapeDataString(name)}");

    public void RequestReport(int propertyId) => Send(HttpMethod.Post, "reports/request", $"{{\"ReportType\":1,\"SearchArea\":{{\"PropertyId\":{propertyId}}},\"DeliveryMethod\":1}}");

    /// <summary>
    /// The note text, like a search description, goes into the JSON unescaped.
    /// </summary>
    public void AddNote(int propertyId, string text) => Send(HttpMethod.Put, $"properties/{propertyId}/notes", $"{{\"NoteType\":2,\"NoteText\":\"{text}\"}}");
}

/// <summary>Saved and recent items: each job from the app's start on the Device against the API stand-in.</summary>
[Collection("Device")]
public class SavedRecentJobTests
{
    /// <summary>
    /// Signs in as the agent and skips the guide, leaving the app on home.
    /// </summary>
    static string[] Home => Device.Signin("agent@example.com", "Agent#2024").Append("tap skip_welcome_wizard").Append("wait").ToArray();

    /// <summary>
    /// Adding "\n" makes the match exact, so "tap Photo" does not match "tap Photo:1". Last picks
    /// the final time the command ran.
    /// </summary>
    static string Screen(string output, string command) => Regex.Split(output, "\n> ").Last(s => s.StartsWith(command + "\n"));

    [Fact]
    public void Saved_lists_favorites_and_searches_and_removing_a_favorite_removes_it_from_the_stand_in()
    {
        using var api = new ApiFixture();
        var web = new AgentElsewhere(api.Url);
        web.SaveProperty(1001);
        // The reply to the place search is used directly as the criteria id of the saved search.
        web.SaveSearch(web.SearchPlace(11, "Harrow Vale, CO"), "Harrow homes");

        var output = Device.Run(api.Url, Device.NewData(), Home.Concat(new[]
        {
            "tap savedTextView", "wait", "tap tab_button_searches", "tap tab_button_properties", "tap Photo", "wait", "back",
            "tap MoreOpen", "tap Save", "wait", "back", "tap savedTextView", "wait", "tap tab_button_searches", "item searches_list 0", "wait", "tap savedButton", "wait"
        }).ToArray());

        // The first Saved screen after a wait is the favorites tab as it first loads.
        var saved = Regex.Split(output, "\n> ").First(s => s.StartsWith("wait\n") && s.Contains("#tab_button_properties \"Favorites\""));
        Assert.Contains("#actionbar_title \"Saved\"", saved);
        Assert.Contains("#Address \"541 Fenwick Road\"", saved);
        // The second visit to the searches tab, because Screen takes the last one.
        var searches = Screen(output, "tap tab_button_searches");
        Assert.Contains("#list_item_description \"Harrow homes\"", searches);
        // The first details screen after a wait is the saved property opened from its photo.
        Assert.Contains("#actionbar_title \"541 Fenwick Road\"", Regex.Split(output, "\n> ").First(s => s.StartsWith("wait\n") && s.Contains("#propertyDetailsStatus")));
        Assert.Contains("#results_overlay_text \"Harrow homes\"", Regex.Split(output, "\n> ").First(s => s.StartsWith("wait\n") && s.Contains("#results_overlay_text")));
        Assert.DoesNotContain("#properties_list", searches);
        // Save on the card's More side removes a property that is already saved.
        Assert.Contains("toast: \"Removed from Saved\"", Screen(output, "tap Save"));
        // The assert looks for a backslash followed by n, which is how the printed screen shows
        // the message's line break.
        Assert.Contains("You haven't saved\\nany properties", Regex.Split(output, "\n> ").Last(s => s.StartsWith("wait\n") && s.Contains("#actionbar_title \"Saved\"")));
        // The server's favorites list is empty after the removal in the app.
        Assert.Equal("[]", web.Send(HttpMethod.Get, "saved/properties?propertyMode=1"));
        // the saved search's heart removes it
        Assert.Contains("toast: \"Removed from Saved searches\"", Screen(output, "tap savedButton"));
        Assert.DoesNotContain("crash:", output);
    }

    [Fact]
    public void Deleting_a_saved_search_from_its_rows_swipe_menu_removes_it_from_the_list_and_the_stand_in()
    {
        using var api = new ApiFixture();
        var web = new AgentElsewhere(api.Url);
        web.SaveSearch(web.SearchPlace(11, "Harrow Vale, CO"), "Harrow homes");
        // Two saved searches; the swipe below at index 1 hits Harrow homes.
        web.SaveSearch(web.SearchPlace(12, "Quillan Springs, CO"), "Quillan homes");

        var output = Device.Run(api.Url, Device.NewData(), Home.Concat(new[]
        {
            "tap savedTextView", "wait", "tap tab_button_searches", "swipe list_item_description:1 left", "tap SwipeMenuItemView", "wait",
            "swipe list_item_description left", "tap SwipeMenuItemView", "wait"
        }).ToArray());

        Assert.Contains("#list_item_description \"Harrow homes\"", Screen(output, "swipe list_item_description:1 left"));
        // the swiped row's menu takes the tap, not row 0's hidden one
        var first = Regex.Split(output, "\n> ").First(s => s.StartsWith("tap SwipeMenuItemView\n"));
        Assert.Contains("#list_item_description \"Quillan homes\"", first);
        Assert.DoesNotContain("Harrow homes", first);
        // Screen takes the second deletion's screen.
        Assert.Contains("toast: \"Removed from Saved searches\"", Screen(output, "tap SwipeMenuItemView"));
        Assert.DoesNotContain("Harrow homes", Device.Last(output));
        Assert.Contains("You haven't saved\\nany searches", Device.Last(output));
        // Both deletions reached the server.
        Assert.Equal("[]", web.Send(HttpMethod.Get, "saved/searches?propertyMode=1"));
        Assert.DoesNotContain("crash:", output);
    }

    [Fact]
    public void Recent_activity_lists_what_the_agent_viewed_searched_and_noted_newest_first()
    {
        using var api = new ApiFixture();
        var web = new AgentElsewhere(api.Url);
        web.ViewProperty(1002);
        web.ViewProperty(1003);
        web.SearchPlace(12, "Quillan Springs, CO");
        web.AddNote(1005, "Ask about the roof");
        // A property report on 1002 shows in the reports tab.
        web.RequestReport(1002);

        var output = Device.Run(api.Url, Device.NewData(), Home.Concat(new[]
        {
            "tap recentTextView", "wait", "tap tab_button_searches", "tap tab_button_reports", "tap tab_button_notes", "item notes_list 0", "wait", "back", "tap tab_button_properties", "tap Photo:1", "wait",
            "back", "tap tab_button_searches", "item searches_list 0", "wait"
        }).ToArray());

        // The first Recent Activity screen after a wait is the properties tab.
        var properties = Regex.Split(output, "\n> ").First(s => s.StartsWith("wait\n") && s.Contains("#actionbar_title \"Recent Activity\""));
        var addresses = Regex.Matches(properties, "#Address \"([^\"]+)\"").Select(m => m.Groups[1].Value).ToList();
        Assert.Equal(2, addresses.Count);
        Assert.StartsWith("4613 Fenwick Road", addresses[0]);
        Assert.StartsWith("7867 Brookhollow Drive", addresses[1]);
        Assert.Contains("#list_item_description \"Quillan Springs, CO\"", Screen(output, "tap tab_button_searches"));
        var reports = Screen(output, "tap tab_button_reports");
        Assert.Contains("#button8 \"7867 Brookhollow Drive, Harrow Vale, CO 80911\"", reports);
        Assert.Contains("#report_description \"Property Report\"", reports);
        var notes = Screen(output, "tap tab_button_notes");
        // The notes tab counts the one note added on 1005.
        Assert.Contains("#show_details_recent_notes \"1\"", notes);
        Assert.Contains("#show_details_title \"922 Brookhollow Drive\"", notes);
        Assert.Contains("Notes | 922 Brookhollow Drive", Screen(output, "item notes_list 0"));
        // Photo:1 opens the second recent property, the one with id 1002.
        Assert.Contains("#actionbar_title \"7867 Brookhollow Drive\"", Regex.Split(output, "\n> ").First(s => s.StartsWith("wait\n") && s.Contains("#propertyDetailsStatus")));
        // Reopening the recent search prefixes its description with "Residential properties in".
        Assert.Contains("#results_overlay_text \"Residential properties in Quillan Springs, CO\"", Device.Last(output));
        Assert.DoesNotContain("crash:", output);
    }

    [Fact]
    public void My_listings_from_the_home_search_page_show_the_agents_own_listings()
    {
        using var api = new ApiFixture();
        // Item 4 of the advanced list on the swiped-to home page opens My Listings; from the first
        // listing's details the script goes on to school search.
        var output = Device.Run(api.Url, Device.NewData(), Home.Concat(new[] { "swipe ambientViewPager right", "item advanced_list 4", "wait", "tap Photo", "wait", "tap goToAdvancedSearch", "wait" }).ToArray());

        Assert.Contains("#item_text \"My Listings\"", Screen(output, "swipe ambientViewPager right"));
        var listings = Regex.Split(output, "\n> ").First(s => s.StartsWith("wait\n") && s.Contains("#actionbar_title \"My Listings\""));
        Assert.Contains("#actionbar_title \"My Listings\"", listings);
        var addresses = Regex.Matches(listings, "#Address \"([^\"]+)\"").Select(m => m.Groups[1].Value).ToList();
        // Only the street part, before the first comma, is compared, in the order listed.
        Assert.Equal(new[] { "7862 Larkspur Lane", "9768 Marlow Street", "1729 Marlow Street", "5370 Brookhollow Drive", "6163 Foundry Street" }, addresses.Select(a => a.Split(',')[0]).ToArray());
        var details = Screen(output, "tap Photo");
        Assert.Contains("#actionbar_title \"7862 Larkspur Lane\"", details);
        // the property's schools read as in the school results, and lead to the school search
        Assert.Contains("#school_tv_name \"Larkspur Elementary School\"", details);
        // goToAdvancedSearch on the details screen lands on School Search.
        Assert.Contains("#actionbar_title \"School Search\"", Device.Last(output));
        Assert.DoesNotContain("crash:", output);
    }
}
