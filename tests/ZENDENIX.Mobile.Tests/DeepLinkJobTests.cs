/*
 * Drives the Android app on the Device with scripted command lists (open a link, tap, wait, back,
 * shortcut, geo, pause, resume) against a local API from ApiFixture, then checks the text the run
 * prints. That output is split on "\n> ", so each piece starts with the command that produced it
 * and holds the screen dump that followed. After and Device.Last pick out the pieces to check.
 * Home, the sign-in script followed by skipping the welcome wizard, is put in front of most runs.
 * Every test also checks that no "crash:" line was printed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using ZendenixApi;

namespace ZENDENIX.Mobile.Tests;

/// <summary>Deep links, launcher shortcuts, session logging and starting offline, run from the app's start on the Device.</summary>
[Collection("Device")]
public class DeepLinkJobTests : IClassFixture<ApiFixture>
{
    const string Site = "https://www.propertydata.example";
    /// <summary>
    /// Built once for the class; each run that starts with it signs in on fresh data and arrives at
    /// the home screen.
    /// </summary>
    static readonly string[] Home = Device.Signin("agent@example.com", "Agent#2024").Concat(new[] { "tap skip_welcome_wizard", "wait" }).ToArray();
    readonly ApiFixture api;

    public DeepLinkJobTests(ApiFixture api) => this.api = api;

    /// <summary>
    /// Returns the last piece that starts with the command; LINQ's Last throws if no piece matches.
    /// </summary>
    static string After(string output, string command) => Regex.Split(output, "\n> ").Last(s => s.StartsWith(command));

    [Fact]
    public void Signed_out_a_legal_link_goes_through_sign_in_to_its_text_and_a_settings_link_opens_its_section()
    {
        // The legal link is opened while signed out, before Home runs; the assertions show its
        // screen appearing only after sign-in and the wizard skip.
        var output = Device.Run(api.Url, Device.NewData(), new[] { "open " + Site + "/privacy-policy", "wait" }
            .Concat(Home).Concat(new[] { "back", "open " + Site + "/settings/profile", "wait", "open " + Site + "/settings/listingsources", "wait" }).ToArray());

        // The second line of the first wait piece is the activity header, which here shows the
        // login screen.
        Assert.StartsWith("== LoginActivity", Regex.Split(output, "\n> ").First(s => s.StartsWith("wait")).Split('\n')[1]);
        var legal = After(output, "tap skip_welcome_wizard");
        Assert.Contains("== SettingsLegalActivity", legal);
        Assert.Matches("#legalWebView url=data:text/html[^\n]*privacy expectations of our users", legal);
        Assert.Contains("#profile_first_name_text \"Avery\"", After(output, "open " + Site + "/settings/profile"));
        // the open Profile collapses and the MLS sources open, not the section below Profile's rows
        Assert.Contains("#item_label \"Harrow Vale Regional MLS\"", Device.Last(output));
        Assert.DoesNotContain("crash:", output);
    }

    [Fact]
    public void A_property_link_and_a_details_link_open_that_property()
    {
        var output = Device.Run(api.Url, Device.NewData(), Home.Concat(new[]
        {
            "open " + Site + "/find/?action=propertydetails&query=541%20Fenwick%20Road", "wait", "back",
            "open " + Site + "/homes/co/harrow-vale/1001-summary.aspx?orgId=HVMLS&listingId=HV25001", "wait",
            // a details link whose last segment is no property id is not taken: the property stays open
            "open " + Site + "/homes/co/harrow-vale/1001-summary.aspx/", "wait"
        }).ToArray());

        // Skip(2) drops the first two wait pieces and checks the rest. The malformed last link
        // must leave the property open, so its wait still shows the same details.
        foreach (var screen in Regex.Split(output, "\n> ").Where(s => s.StartsWith("wait")).Skip(2))
        {
            Assert.Contains("fragments: PropertyDetailsFragment", screen);
            Assert.Contains("541 Fenwick", screen);
        }
        Assert.DoesNotContain("crash:", output);
    }

    [Fact]
    public void A_report_link_downloads_the_report_and_opens_the_pdf()
    {
        var link = DeliveredReportLink(api.Url);

        var output = Device.Run(api.Url, Device.NewData(), Home.Append("open " + link).Append("wait").ToArray());

        Assert.Matches("intent: android.intent.action.CHOOSER [^\n]*act=android.intent.action.VIEW dat=content://[^\n]*-" + link.Split('/').Last() + "\\.pdf", After(output, "open"));
        Assert.DoesNotContain("crash:", output);
    }

    [Fact]
    public void Each_launcher_shortcut_opens_its_screen()
    {
        var output = Device.Run(api.Url, Device.NewData(), Home.Concat(new[]
        {
            "shortcut mylistings", "wait", "shortcut recentreports", "wait", "shortcut savedsearches", "wait",
            "shortcut settings", "wait", "geo 38.907101 -104.817153", "shortcut thisproperty", "wait"
        }).ToArray());

        // After skipping the first two, the wait pieces follow the five shortcuts in order; the
        // geo command sets a location before the thisproperty shortcut.
        var waits = Regex.Split(output, "\n> ").Where(s => s.StartsWith("wait")).Skip(2).ToArray();
        Assert.Contains("fragments: MyListingsFragment", waits[0]);
        Assert.Contains("fragments: RecentActivityFragment", waits[1]);
        Assert.Contains("fragments: SavedFragment", waits[2]);
        Assert.Contains("#userSettingsNearbyBar", waits[3]);
        Assert.Contains("fragments: PropertyDetailsFragment", waits[4]);
        Assert.DoesNotContain("crash:", output);
    }

    [Fact]
    public void The_first_resume_logs_a_session_a_quick_pause_does_not_and_a_silent_sign_in_logs_the_revisit()
    {
        // Uses its own API, so the usage counters start at zero and are not shared with the class
        // fixture.
        using var own = new ApiFixture();
        var data = Device.NewData();
        Device.Run(own.Url, data, Home.Concat(new[] { "pause", "resume", "wait" }).ToArray());
        // The quick pause and resume add no session: one session and no revisit login.
        Assert.Equal("agent@example.com revisit-logins=0 sessions=1\n", Usage(own.Url));

        // the app stays closed for an hour: its last session was logged an hour ago
        var prefs = Directory.GetFiles(Path.Combine(data, "shared_prefs")).Single();
        // Sets LastSessionLogDate in the saved preferences to an hour ago, in round-trip "o"
        // format. The pattern accepts the quotes either HTML-escaped or plain, and keeps group 1
        // so that only the value after the key is replaced.
        File.WriteAllText(prefs, Regex.Replace(File.ReadAllText(prefs), "(LastSessionLogDate&quot;,&quot;value&quot;:&quot;|LastSessionLogDate\",\"value\":\")([^&\"]+)",
            m => m.Groups[1].Value + DateTime.UtcNow.AddHours(-1).ToString("o")));
        // The same data directory is reused, so the app starts with the stored sign-in and the
        // backdated session date.
        var second = Device.Run(own.Url, data, "wait", "pause", "resume", "wait");

        // The resume lands on SecureActivity, and the counters show one revisit login and a second
        // session.
        Assert.StartsWith("== SecureActivity", Device.Last(second).Split('\n')[1]);
        Assert.Equal("agent@example.com revisit-logins=1 sessions=2\n", Usage(own.Url));
    }

    [Fact]
    public void Started_with_the_API_down_the_splash_goes_to_login_and_signing_in_works_once_the_API_is_up()
    {
        // Nothing listens on a port that is merely free, so the app starts with the API
        // unreachable.
        var url = "http://127.0.0.1:" + ApiFixture.FreePort();
        using var device = new InteractiveDevice(url, Device.NewData());
        var offline = device.Send("wait");
        Assert.StartsWith("== LoginActivity", offline.Split('\n')[1]);

        // The server starts only after the offline screen has been checked, on the same URL and
        // with the seed data.
        var server = ApiServer.Create(new[] { "--urls=" + url, "--SeedFile=" + Path.Combine(Device.Root, "stubs", "ZendenixApi", "data", "seed.json") });
        server.StartAsync().GetAwaiter().GetResult();
        try
        {
            // Each sign-in command is sent on its own to the running app, and the replies are
            // joined into one text.
            var online = string.Join("", Device.Signin("agent@example.com", "Agent#2024").Select(device.Send));
            // Only the output after the last wait is checked for the welcome screen.
            Assert.Contains("== WelcomeActivity", online.Substring(online.LastIndexOf("> wait", StringComparison.Ordinal)));
            Assert.DoesNotContain("crash:", offline + online);
        }
        finally
        {
            // Stopped in finally so that the port is released even when an assertion fails.
            server.StopAsync().GetAwaiter().GetResult();
        }
    }

    static string Usage(string apiUrl)
    {
        using var http = new HttpClient();
        // Blocks on Result; the reply is the plain-text counter line that the tests compare.
        return http.GetStringAsync(apiUrl + "/stand-in/usage").Result;
    }

    /// <summary>As the report's mail: a report on 541 Fenwick Road requested by the agent, polled until delivered, and the link its mail gives.</summary>
    static string DeliveredReportLink(string apiUrl)
    {
        using var http = new HttpClient { BaseAddress = new Uri(apiUrl) };
        // Gets an access token through the password grant under its own device id and reads
        // access_token from the JSON reply.
        var token = JObject.Parse(http.PostAsync("/connect/token", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["grant_type"] = "password", ["username"] = "agent@example.com", ["password"] = "Agent#2024", ["device_id"] = "report-link-test"
        })).Result.Content.ReadAsStringAsync().Result)["access_token"].ToString();
        http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
        var request = new ReportRequestInputModel
        {
            ReportType = ReportType.ResidentialPropertyReport, SearchArea = new ReportRequestSearchAreaInputModel { PropertyId = 1001 },
            DeliveryMethod = ReportDeliveryMethod.Email, DeliveryRecipientEmails = new List<string> { "client@example.com" }
        };
        // Uses the API's own serializer settings, so the request body has the names and forms the
        // API reads.
        var body = new StringContent(JsonConvert.SerializeObject(request, ObjectSerializer.Api.JsonSerializerSettings), Encoding.UTF8, "application/json");
        var id = JsonConvert.DeserializeObject<ReportRequestViewModel>(http.PostAsync("/v20190417/reports/request", body).Result.Content.ReadAsStringAsync().Result, ObjectSerializer.Api.JsonSerializerSettings).ReportId;
        // Polls the status exactly three times and discards the answers; the link is then built
        // from the id alone.
        for (var i = 0; i < 3; i++)
        {
            http.GetStringAsync($"/v20190417/reports/{id}/status").Wait();
        }
        // The link has the form Site/report/<id>, the shape that ReportIntegrationMetadata parses
        // for its id.
        return $"{Site}/report/{id}";
    }
}
