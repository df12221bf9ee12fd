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
    readonly WebApplication app;

    public OnePollApiFixture()
    {
        Url = "http://127.0.0.1:" + ApiFixture.FreePort();
        app = ApiServer.Create(new[] { "--urls=" + Url, "--ReportPollsUntilComplete=1", "--SeedFile=" + Path.Combine(Device.Root, "stubs", "ZendenixApi", "data", "seed.json") });
        app.StartAsync().GetAwaiter().GetResult();
    }

    public string Url { get; }

    public void Dispose() => app.StopAsync().GetAwaiter().GetResult();
}

/// <summary>What the API stand-in keeps of the agent's reports, read as the app would (signed in).</summary>
static class AgentReports
{
    public static HttpClient Client(string apiUrl)
    {
        var client = new HttpClient { BaseAddress = new Uri(apiUrl) };
        var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["grant_type"] = "password", ["username"] = "agent@example.com", ["password"] = "Agent#2024", ["device_id"] = "test" });
        var token = JObject.Parse(client.PostAsync("/connect/token", form).Result.Content.ReadAsStringAsync().Result)["access_token"].ToString();
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        return client;
    }

    public static JArray Recent(HttpClient client) => (JArray)JObject.Parse(client.GetStringAsync("/v20190417/reports/recent").Result)["Reports"];

    /// <summary>The text lines of a report's PDF.</summary>
    public static string Document(HttpClient client, string url) =>
        string.Join("\n", Regex.Matches(Encoding.Latin1.GetString(client.GetByteArrayAsync(url).Result), @"\((.*)\) Tj").Select(m => m.Groups[1].Value));
}

/// <summary>The report jobs, each run from the app's start on the Device against the API stand-in.</summary>
[Collection("Device")]
public class ReportJobTests : IClassFixture<ApiFixture>
{
    readonly ApiFixture api;

    public ReportJobTests(ApiFixture api) => this.api = api;

    static readonly string[] ToHome = Device.Signin("agent@example.com", "Agent#2024").Concat(new[] { "tap skip_welcome_wizard", "wait" }).ToArray();

    static readonly string[] ToConfig = ToHome.Concat(new[]
    {
        "tap createReportTextView", "wait", "type search_panel 541 Fenwick Road", "tap search_box", "wait", "item report_types_list 0", "wait"
    }).ToArray();

    [Fact]
    public void Create_report_from_home_checks_the_title_then_submits_the_configured_request()
    {
        using var own = new ApiFixture();
        var output = Device.Run(own.Url, Device.NewData(), ToConfig.Concat(new[]
        {
            "type input:7", "tap right_nav_button",
            "type input:7 Fenwick Road home", "check input:5", "tap right_nav_button", "wait",
            "check delivery_method", "type to client@example.com", "tap right_nav_button", "wait"
        }).ToArray());

        var screens = Regex.Split(output, "\n> ");
        Assert.Contains("TextView #label \"Seller's Report\"", screens.First(s => s.StartsWith("wait") && s.Contains("#report_types_list")));
        var invalid = screens.First(s => s.StartsWith("tap right_nav_button"));
        Assert.Contains("toast: \"Report title is required\"", invalid);
        Assert.Contains("#reportElementsListView1", invalid);
        Assert.Contains("#delivery_method [x]", screens.First(s => s.StartsWith("type to")));
        Assert.Contains("#title \"Your report has been created.\"", Device.Last(output));
        Assert.DoesNotContain("crash:", output);

        using var client = AgentReports.Client(own.Url);
        var report = AgentReports.Recent(client).Single(r => (string)r["DisplayName"] == "541 Fenwick Road, Harrow Vale, CO 80911");
        client.GetStringAsync($"/v20190417/reports/{report["ReportId"]}/status").Wait();
        client.GetStringAsync($"/v20190417/reports/{report["ReportId"]}/status").Wait();
        var pdf = AgentReports.Document(client, (string)AgentReports.Recent(client).Single(r => (long)r["ReportId"] == (long)report["ReportId"])["ReportUrl"]);
        Assert.StartsWith("Fenwick Road home\nProperty Report - 541 Fenwick Road", pdf);
        Assert.Contains("Contents: Cover page, Cover page elements, Agent photo, Company logo, Property facts, Home facts, Tax records, Sales history, Neighborhood", pdf);
        Assert.Contains("Cover photo: 1", pdf);
    }

    [Fact]
    public void A_propertys_reports_list_opens_a_ready_pdf_and_resubmits_one_whose_file_is_gone()
    {
        using var own = new ApiFixture();
        var output = Device.Run(own.Url, Device.NewData(), ToHome.Concat(new[]
        {
            "tap createReportTextView", "wait", "type search_panel 4613 Fenwick Road", "tap search_box", "wait", "item report_types_list 0", "wait",
            "tap right_nav_button", "wait", "tap right_nav_button", "wait", "tap btn_view", "wait",
            "tap report_view_button", "tap retryButton:2", "tap okButton", "wait"
        }).ToArray());

        var screens = Regex.Split(output, "\n> ");
        var list = screens.First(s => s.StartsWith("tap report_view_button"));
        Assert.Contains("#action_bar_home_txt \"Reports | 4613 Fenwick Road, Harrow Vale, CO 80911\"", list);
        Assert.Matches("#report_description \"Property Report\"\\s+TextView #report_created \"[^\"]+\"\\s+TextView #report_status \"Processing...\"", list);
        Assert.Matches("#report_description \"Property Report\"\\s+TextView #report_created \"[^\"]+\"\\s+Button #report_view_button \"View\" \\(disabled\\)", list);
        Assert.Contains("intent: android.intent.action.CHOOSER android.intent.extra.INTENT=Intent { act=android.intent.action.VIEW dat=content://com.zendenix.mobile.droid.fileprovider/report-ResidentialSellersReport-", list);
        Assert.Contains("TextView #message \"This report file no longer exists. Please resubmit.\"", screens.First(s => s.StartsWith("tap retryButton:2")));
        Assert.DoesNotContain("crash:", output);

        using var client = AgentReports.Client(own.Url);
        // 70001: the seeded Property Report whose file is gone, requested again
        Assert.Equal((int)ReportStatus.Pending, (int)AgentReports.Recent(client).Single(r => (long)r["ReportId"] == 70001)["ReportStatus"]);
    }
}

/// <summary>Polling: the service polls the requested report until it is complete and offers it.</summary>
[Collection("Device")]
public class ReportPollingJobTests : IClassFixture<OnePollApiFixture>
{
    readonly OnePollApiFixture api;

    public ReportPollingJobTests(OnePollApiFixture api) => this.api = api;

    [Fact]
    public void A_requested_report_is_polled_until_ready_and_its_dialog_opens_the_pdf()
    {
        var data = Device.NewData();
        var output = Device.Run(api.Url, data, Device.Signin("agent@example.com", "Agent#2024").Concat(new[]
        {
            "tap skip_welcome_wizard", "wait",
            "tap createReportTextView", "wait", "type search_panel 541 Fenwick Road", "tap search_box", "wait", "item report_types_list 0", "wait",
            "tap right_nav_button", "wait", "tap right_nav_button", "wait", "wait 17", "tap okButton"
        }).ToArray());

        var ready = Regex.Split(output, "\n> ").First(s => s.StartsWith("wait 17"));
        Assert.Contains("#messageHolTitle \"Report Ready\"", ready);
        Assert.Contains("\"541 Fenwick Road, Harrow Vale, CO 80911\"", ready);
        Assert.Contains("intent: android.intent.action.CHOOSER android.intent.extra.INTENT=Intent { act=android.intent.action.VIEW dat=content://com.zendenix.mobile.droid.fileprovider/report-ResidentialPropertyReport-", Device.Last(output));
        var pdf = Directory.GetFiles(data, "report-ResidentialPropertyReport-*.pdf", SearchOption.AllDirectories).Single();
        Assert.StartsWith("%PDF", File.ReadAllText(pdf));
        Assert.DoesNotContain("crash:", output);
    }
}
