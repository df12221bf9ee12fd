/*
 * Drives the mobile app end to end through scripted Device runs against an in-process API server,
 * then reads back over HTTP what the server kept. The tests split each run's output on "\n> ", so
 * each screen begins with the command that produced it, and Device.Last gives the final screen.
 * AgentReports signs in with a password grant and lists recent reports. It turns a report's PDF
 * into text by taking each "(...) Tj" string from the Latin-1 bytes and removing backslash
 * escapes. Tests that submit reports start their own ApiFixture, so the Single lookups afterwards
 * see only that run's reports; the other runs use the shared class fixture.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;
using Xunit;
using ZendenixApi;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Tests;

/// <summary>The API stand-in whose reports complete at the first poll (the polling service's interval is 15 s at least).</summary>
public sealed class OnePollApiFixture : IDisposable
{
    /// <summary>
    /// The running server, started in the constructor and stopped in Dispose.
    /// </summary>
    readonly WebApplication app;

    public OnePollApiFixture()
    {
        // A free port per fixture lets this server run beside servers started by other fixtures.
        Url = "http://127.0.0.1:" + ApiFixture.FreePort();
        // ReportPollsUntilComplete=1 makes each report complete on its first status poll, and the
        // seed file supplies the accounts and properties the scripts use.
        app = ApiServer.Create(new[] { "--urls=" + Url, "--ReportPollsUntilComplete=1", "--SeedFile=" + Path.Combine(Device.Root, "stubs", "ZendenixApi", "data", "seed.json") });
        // Blocks until the server is listening, since a constructor cannot await and the tests use
        // the server straight away.
        app.StartAsync().GetAwaiter().GetResult();
    }

    public string Url { get; }

    public void Dispose() => app.StopAsync().GetAwaiter().GetResult();
}

/// <summary>What the API stand-in keeps of an agent's reports, read as the app would (signed in).</summary>
static class AgentReports
{
    /// <summary>
    /// Returns a client whose default header carries a bearer token for the given account, so every
    /// later call is made as that signed-in agent.
    /// </summary>
    public static HttpClient Client(string apiUrl, string email = "agent@example.com", string password = "Agent#2024")
    {
        var client = new HttpClient { BaseAddress = new Uri(apiUrl) };
        // Password-grant form, with device_id sent alongside the credentials as a form field.
        var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["grant_type"] = "password", ["username"] = email, ["password"] = password, ["device_id"] = "test" });
        // Blocks on the token request and reads access_token from the JSON; a response without
        // that field makes this line throw.
        var token = JObject.Parse(client.PostAsync("/connect/token", form).Result.Content.ReadAsStringAsync().Result)["access_token"].ToString();
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        return client;
    }

    /// <summary>
    /// Returns the Reports array of the recent-reports response; the tests look reports up in it by
    /// id, name or type.
    /// </summary>
    public static JArray Recent(HttpClient client) => (JArray)JObject.Parse(client.GetStringAsync("/v20190417/reports/recent").Result)["Reports"];

    /// <summary>The text lines of a report's PDF.</summary>
    public static string Document(HttpClient client, string url) =>
        string.Join("\n", Regex.Matches(Encoding.Latin1.GetString(client.GetByteArrayAsync(url).Result), @"\((.*)\) Tj").Select(m => Regex.Replace(m.Groups[1].Value, @"\\(.)", "$1")));
}

/// <summary>The report jobs, each run from the app's start on the Device against the API stand-in.</summary>
[Collection("Device")]
public class ReportJobTests : IClassFixture<ApiFixture>
{
    /// <summary>
    /// The shared server from the class fixture, used by the runs that don't need a fresh one.
    /// </summary>
    readonly ApiFixture api;

    public ReportJobTests(ApiFixture api) => this.api = api;

    /// <summary>
    /// Signs in the default agent and skips the welcome wizard; most scripts start from here.
    /// </summary>
    static readonly string[] ToHome = Device.Signin("agent@example.com", "Agent#2024").Concat(new[] { "tap skip_welcome_wizard", "wait" }).ToArray();

    /// <summary>The property's details, from the home's search box.</summary>
    static string[] Details(string address, string[] home = null) => (home ?? ToHome).Concat(new[] { "swipe ambientViewPager right", "type suggestion_list " + address, "tap ambient_search_button", "wait" }).ToArray();

    /// <summary>
    /// Opens report creation from home, searches 541 Fenwick Road and picks the first report type,
    /// ending on that report's options.
    /// </summary>
    static readonly string[] ToConfig = ToHome.Concat(new[]
    {
        "tap createReportTextView", "wait", "type search_panel 541 Fenwick Road", "tap search_box", "wait", "item report_types_list 0", "wait"
    }).ToArray();

    [Fact]
    public void Create_report_from_home_checks_the_title_then_submits_the_configured_request()
    {
        using var own = new ApiFixture();
        // "type input:7" with no text empties the title, so the first Next fails validation before
        // the title is typed.
        var output = Device.Run(own.Url, Device.NewData(), ToConfig.Concat(new[]
        {
            "type input:7", "tap right_nav_button",
            "type input:7 Fenwick Road home", "check input:5", "item input:9 0", "type secondInput 5", "tap right_nav_button", "wait",
            "check delivery_method", "type to client@example.com", "tap right_nav_button", "wait"
        }).ToArray());

        // Each chunk after the split starts with its command text, which is why the lookups below
        // use StartsWith.
        var screens = Regex.Split(output, "\n> ");
        Assert.Contains("TextView #label \"Seller's Report\"", screens.First(s => s.StartsWith("wait") && s.Contains("#report_types_list")));
        // The first Next is the one tapped while the title was empty.
        var invalid = screens.First(s => s.StartsWith("tap right_nav_button"));
        Assert.Contains("toast: \"Report title is required\"", invalid);
        // The elements list is still on screen, so the invalid request did not leave the step.
        Assert.Contains("#reportElementsListView1", invalid);
        Assert.Contains("#delivery_method [x]", screens.First(s => s.StartsWith("type to")));
        // Checks the delivery step's action bar layout line by line, including the "Get Report"
        // label on the right button.
        Assert.Contains("DeliveryFragment\nLinearLayout\n  Button #left_nav_button \"Back\"\n  TextView #actionbar_title \"Reports\"\n  Button #right_nav_button \"Get Report\"\nLinearLayout\n", screens.First(s => s.StartsWith("type to")));
        Assert.Contains("#title \"Your report has been created.\"", Device.Last(output));
        Assert.DoesNotContain("crash:", output);

        using var client = AgentReports.Client(own.Url);
        // DisplayName is the full address; Single also requires that this run made exactly one
        // such report.
        var report = AgentReports.Recent(client).Single(r => (string)r["DisplayName"] == "541 Fenwick Road, Harrow Vale, CO 80911");
        // The status is read twice before the report is listed again, and the ReportUrl is taken
        // from that later listing, not the first one.
        client.GetStringAsync($"/v20190417/reports/{report["ReportId"]}/status").Wait();
        client.GetStringAsync($"/v20190417/reports/{report["ReportId"]}/status").Wait();
        var pdf = AgentReports.Document(client, (string)AgentReports.Recent(client).Single(r => (long)r["ReportId"] == (long)report["ReportId"])["ReportUrl"]);
        // The PDF starts with the title typed in the wizard, followed by the report heading.
        Assert.StartsWith("Fenwick Road home\nProperty Report - 541 Fenwick Road", pdf);
        Assert.Contains("Contents: Cover page, Cover page elements, Agent photo, Company logo, Property facts, Home facts, Tax records, Sales history, Neighborhood", pdf);
        // The option choices made in the wizard reach the PDF as these lines.
        Assert.Contains("Cover photo: 1\nSchools to show: 1\nSales history (years): 1,5", pdf);
    }

    [Fact]
    public void A_propertys_reports_list_opens_a_ready_pdf_and_resubmits_one_whose_file_is_gone()
    {
        using var own = new ApiFixture();
        // A second seeded account whose property already has reports.
        var reporter = Device.Signin("reporter@example.com", "Reporter#2024").Concat(new[] { "tap skip_welcome_wizard", "wait" }).ToArray();
        var output = Device.Run(own.Url, Device.NewData(), Details("4613 Fenwick Road", reporter).Concat(new[]
        {
            "tap scroll_footer_reports_button", "wait", "tap report_view_button", "tap retryButton:1", "tap okButton", "wait"
        }).ToArray());

        var screens = Regex.Split(output, "\n> ");
        var list = screens.First(s => s.StartsWith("tap report_view_button"));
        Assert.Contains("#action_bar_home_txt \"Reports | 4613 Fenwick Road, Harrow Vale, CO 80911\"", list);
        Assert.Matches("#report_description \"Property Report\"\\s+TextView #report_created \"[^\"]+\"\\s+Button #report_view_button \"View\" \\(disabled\\)", list);
        // View on the ready report hands the seller's report PDF to a chooser through the app's
        // file provider.
        Assert.Contains("intent: android.intent.action.CHOOSER android.intent.extra.INTENT=Intent { act=android.intent.action.VIEW dat=content://com.zendenix.mobile.droid.fileprovider/report-ResidentialSellersReport-", list);
        // Tapping retryButton:1 shows the missing-file message; okButton then confirms the
        // resubmit that is checked below.
        Assert.Contains("TextView #message \"This report file no longer exists. Please resubmit.\"", screens.First(s => s.StartsWith("tap retryButton:1")));
        Assert.DoesNotContain("crash:", output);

        using var client = AgentReports.Client(own.Url, "reporter@example.com", "Reporter#2024");
        // 70001: the seeded Property Report whose file is gone, requested again
        Assert.Equal((int)ReportStatus.Pending, (int)AgentReports.Recent(client).Single(r => (long)r["ReportId"] == 70001)["ReportStatus"]);
    }

    [Fact]
    public void From_property_details_the_reports_button_offers_the_report_types_for_the_property()
    {
        // Runs on the shared server, since the script stops at the title screen without
        // submitting.
        var output = Device.Run(api.Url, Device.NewData(), Details("541 Fenwick Road").Concat(new[] { "tap scroll_footer_reports_button", "wait", "item report_types_list 0", "wait" }).ToArray());

        var types = Regex.Split(output, "\n> ").First(s => s.StartsWith("tap scroll_footer_reports_button"));
        Assert.Contains("#property_address_view \"541 Fenwick Road\"", types);
        Assert.Contains("TextView #label \"Property Report\"", types);
        // When starting from a property, the types screen has no search box.
        Assert.DoesNotContain("#search_panel", types);
        Assert.Contains("TextView #label \"Report title\"", Device.Last(output));
        // The title defaults to the property's full address.
        Assert.Contains("CustomEditText #input \"541 Fenwick Road, Harrow Vale, CO 80911\"", Device.Last(output));
        Assert.DoesNotContain("crash:", output);
    }

    [Fact]
    public void A_buyer_tour_picks_properties_on_the_map_is_saved_then_updated_and_submitted()
    {
        using var own = new ApiFixture();
        // Report type 3 is the buyer tour; the script adds a map marker's property, steps forward
        // twice, goes back once, adds a note and steps forward to submit.
        var output = Device.Run(own.Url, Device.NewData(), Details("541 Fenwick Road").Concat(new[]
        {
            "tap scroll_footer_reports_button", "wait", "item report_types_list 3", "wait", "map marker 0", "wait", "tap CompsButton", "wait",
            "tap right_nav_button", "wait", "tap right_nav_button", "wait", "tap left_nav_button", "wait",
            "type comp_text_view Near the park", "tap right_nav_button", "wait", "tap right_nav_button", "wait", "tap right_nav_button", "wait"
        }).ToArray());

        var screens = Regex.Split(output, "\n> ");
        Assert.Contains("TextView #label \"Create Buyer Tour\"", screens.First(s => s.StartsWith("tap scroll_footer_reports_button")));
        Assert.Contains("TouchMapView #mapView", screens.First(s => s.StartsWith("item report_types_list 3")));
        Assert.Contains("TextView #report_selected_text \"1 Properties Added\"", screens.First(s => s.StartsWith("tap CompsButton")));
        // The first Next after adding opens the confirm step, which lists the picked property.
        var confirm = screens.Where(s => s.StartsWith("tap right_nav_button")).First();
        Assert.Contains("#wizard_wiz_step_active_text_view \"Confirm Properties\"", confirm);
        Assert.Contains("TextView #Address1 \"541 Fenwick Road\"", confirm);
        Assert.Contains("#title \"Your report is being prepared.", Device.Last(output));
        Assert.DoesNotContain("crash:", output);

        using var client = AgentReports.Client(own.Url);
        // Exactly one tour is saved for the account, holding the one property and the note typed
        // after stepping back.
        var tour = JArray.Parse(client.GetStringAsync("/v20190417/properties/buyerTours").Result).Single();
        Assert.Equal("1001: Near the park", $"{tour["Properties"].Single()["PropertyId"]}: {tour["Properties"].Single()["Note"]}");
        // Found by report type rather than name, since the tour is the only report of that type
        // here.
        var report = AgentReports.Recent(client).Single(r => (int)r["ReportType"] == (int)ReportType.ResidentialBuyerTourReport);
        client.GetStringAsync($"/v20190417/reports/{report["ReportId"]}/status").Wait();
        client.GetStringAsync($"/v20190417/reports/{report["ReportId"]}/status").Wait();
        var pdf = AgentReports.Document(client, (string)AgentReports.Recent(client).Single(r => (long)r["ReportId"] == (long)report["ReportId"])["ReportUrl"]);
        // The stop line joins the full address and the note.
        Assert.Contains("Stop 1: 541 Fenwick Road, Harrow Vale, CO 80911 - Near the park", pdf);
    }

    [Fact]
    public void A_comp_analysis_confirms_home_facts_picks_comps_prices_them_and_submits()
    {
        using var own = new ApiFixture();
        // Report type 1 is the comp analysis; the comp is priced once with a value and a range,
        // then opened and saved again unchanged.
        var output = Device.Run(own.Url, Device.NewData(), Details("541 Fenwick Road").Concat(new[]
        {
            "tap scroll_footer_reports_button", "wait", "item report_types_list 1", "wait", "tap right_nav_button", "wait",
            "tap buttonActionBarNext", "wait", "tap right_nav_button", "wait", "tap right_nav_button", "wait",
            "tap comp_container", "wait", "type pricing_value 600000", "type pricing_range_from 580000", "type pricing_range_to 620000", "tap pricing_btn_save", "wait",
            "tap comp_container", "wait", "tap pricing_btn_save", "wait", // saved again as shown ("600,000"), the prices stay
            "tap right_nav_button", "wait"
        }).ToArray());

        var screens = Regex.Split(output, "\n> ");
        Assert.Contains("TextView #key \"Living Area (sq ft)\"", screens.First(s => s.StartsWith("item report_types_list 1")));
        // The first Next follows the home facts step and shows five comps already added.
        Assert.Contains("TextView #report_selected_text \"5 Comps Added\"", screens.First(s => s.StartsWith("tap right_nav_button")));
        // The comp opened from the comps step can be removed.
        Assert.Contains("Button #CompsButton \"Remove Comp\"", screens.First(s => s.StartsWith("tap buttonActionBarNext")));
        Assert.Contains("TextView #comp_count_label \"Average of 5 Comps\"", screens.First(s => s.Contains("#comp_count_label")));
        // The last screen showing the comp has the range as first saved, so the second save kept
        // it.
        Assert.Contains("TextView #comp_range_price \"Range: $580,000 - $620,000\"", screens.Last(s => s.StartsWith("wait") && s.Contains("#comp_container")));
        Assert.Contains("#title \"Your report is being prepared.", Device.Last(output));
        Assert.DoesNotContain("crash:", output);

        using var client = AgentReports.Client(own.Url);
        var report = AgentReports.Recent(client).Single(r => (string)r["DisplayName"] == "541 Fenwick Road, Harrow Vale, CO 80911");
        client.GetStringAsync($"/v20190417/reports/{report["ReportId"]}/status").Wait();
        client.GetStringAsync($"/v20190417/reports/{report["ReportId"]}/status").Wait();
        var pdf = AgentReports.Document(client, (string)AgentReports.Recent(client).Single(r => (long)r["ReportId"] == (long)report["ReportId"])["ReportUrl"]);
        // Expects one "Comps:" line with five entries joined by "; ", matching the five comps.
        Assert.Matches("Comps: [^;]+(; [^;]+){4}\n", pdf);
        // The prices typed in the wizard reach the PDF with dollar formatting.
        Assert.Contains("Suggested price: $600,000 ($580,000 - $620,000)", pdf);

        // sorting the comps map searches again: the subject property keeps one marker beside the one comp found
        var sorted = Device.Last(Device.Run(api.Url, Device.NewData(), Details("541 Fenwick Road").Concat(new[]
        {
            "tap scroll_footer_reports_button", "wait", "item report_types_list 1", "wait", "tap right_nav_button", "wait", "tap button", "wait", "item modalList 1", "wait"
        }).ToArray()));
        // Both the pagination text and the marker count are read from the last screen of this
        // second run, which uses the shared server and never submits.
        Assert.Contains("#results_overlay_pagination_text \"Showing 2 of 2\"", sorted);
        Assert.Contains(", 2 markers,", sorted);
    }

    [Fact]
    public void From_search_results_the_report_button_offers_the_reports_of_the_searched_place()
    {
        using var own = new ApiFixture();
        // "geo" sets the device location before the nearby search; report type 2 is then submitted
        // with two Next taps.
        var output = Device.Run(own.Url, Device.NewData(), ToHome.Concat(new[]
        {
            "geo 38.9 -104.8", "tap ambientNearbySearchButton", "wait", "tap reportButton", "wait", "item report_types_list 2", "wait", "tap right_nav_button", "wait", "tap right_nav_button", "wait"
        }).ToArray());

        var types = Regex.Split(output, "\n> ").First(s => s.StartsWith("wait") && s.Contains("#report_types_list"));
        // The search box describes the searched circle: 1 mile around the set point.
        Assert.Contains("EditText #search_panel \"Residential properties in 1 miles around 38.9, -104.8\"", types);
        Assert.Contains("TextView #label \"Neighborhood Report\"", types);
        // This report's title defaults to the report's name rather than an address.
        Assert.Contains("CustomEditText #input \"Neighborhood Report\"", Regex.Split(output, "\n> ").First(s => s.StartsWith("item report_types_list 2")));
        Assert.Contains("#title \"Your report is being prepared.", Device.Last(output));
        Assert.DoesNotContain("crash:", output);

        using var client = AgentReports.Client(own.Url);
        // the ZIP the searched circle's centre lies in
        Assert.Contains(AgentReports.Recent(client), r => (string)r["ReportTypeName"] == "Neighborhood Report" && (string)r["DisplayName"] == "80911, CO");
    }

    [Fact]
    public void Requesting_the_tenant_report_from_homeowner_facts_queues_it()
    {
        using var own = new ApiFixture();
        // Request Report is tapped twice, the second time while the first report is still
        // generating.
        var output = Device.Run(own.Url, Device.NewData(), Details("922 Brookhollow Drive").Concat(new[] { "tap buttonRequestReport", "wait", "tap buttonRequestReport", "wait" }).ToArray());

        // The property's homeowner facts show it as not owner occupied.
        Assert.Contains("TextView #text1 \"Owner Occupied: No\"", output);
        // On the first tap the request is accepted and reported as generating.
        Assert.Contains("toast: \"Your report is generating.\"", Regex.Split(output, "\n> ").First(s => s.StartsWith("tap buttonRequestReport")));
        // asked again before it is ready: the app warns of the similar report
        Assert.Contains("You are running a similar report which will be delivered shortly.", Regex.Split(output, "\n> ").Last(s => s.StartsWith("tap buttonRequestReport")));
        Assert.DoesNotContain("crash:", output);

        using var client = AgentReports.Client(own.Url);
        // The recent list filtered with reportMode=2 should hold only the queued tenant report.
        var queued = (JArray)JObject.Parse(client.GetStringAsync("/v20190417/reports/recent?reportMode=2").Result)["Reports"];
        // Exactly one queued report, named with its type and the full address.
        Assert.Equal("Tenant Data Report: 922 Brookhollow Drive, Harrow Vale, CO 80911", $"{queued.Single()["ReportTypeName"]}: {queued.Single()["DisplayName"]}");
    }
}

/// <summary>Polling: the service polls the requested report until it is complete and offers it.</summary>
[Collection("Device")]
public class ReportPollingJobTests : IClassFixture<OnePollApiFixture>
{
    /// <summary>
    /// Fixture whose reports complete at the first poll.
    /// </summary>
    readonly OnePollApiFixture api;

    public ReportPollingJobTests(OnePollApiFixture api) => this.api = api;

    [Fact]
    public void A_requested_report_is_polled_until_ready_and_its_dialog_opens_the_pdf()
    {
        var data = Device.NewData();
        // Submits the first report type with two Next taps, then waits 17 s, longer than the 15 s
        // minimum poll interval, so at least one poll has run.
        var output = Device.Run(api.Url, data, Device.Signin("agent@example.com", "Agent#2024").Concat(new[]
        {
            "tap skip_welcome_wizard", "wait",
            "tap createReportTextView", "wait", "type search_panel 541 Fenwick Road", "tap search_box", "wait", "item report_types_list 0", "wait",
            "tap right_nav_button", "wait", "tap right_nav_button", "wait", "wait 17", "tap okButton"
        }).ToArray());

        // The screen after the wait shows the Report Ready dialog for the address.
        var ready = Regex.Split(output, "\n> ").First(s => s.StartsWith("wait 17"));
        Assert.Contains("#messageHolTitle \"Report Ready\"", ready);
        Assert.Contains("\"541 Fenwick Road, Harrow Vale, CO 80911\"", ready);
        // okButton opens the downloaded PDF through a chooser.
        Assert.Contains("intent: android.intent.action.CHOOSER android.intent.extra.INTENT=Intent { act=android.intent.action.VIEW dat=content://com.zendenix.mobile.droid.fileprovider/report-ResidentialPropertyReport-", Device.Last(output));
        // The PDF was saved under this run's data directory, and Single requires exactly one such
        // file.
        var pdf = Directory.GetFiles(data, "report-ResidentialPropertyReport-*.pdf", SearchOption.AllDirectories).Single();
        // "%PDF" is the header that a PDF file starts with.
        Assert.StartsWith("%PDF", File.ReadAllText(pdf));
        Assert.DoesNotContain("crash:", output);
    }
}
