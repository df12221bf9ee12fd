/*
 * Drives the settings drawer end to end on the Device. Each test signs in through Home, which uses
 * a fresh data directory, and later Device.Run calls reuse that directory, so saved state carries
 * over the way it would after a restart. Section builds the steps that open the drawer, pick a
 * group by its row index, wait, and then run the test's own steps. Assertions read the printed
 * screens, mostly through Screens.After for the output after a named step and Device.Last for the
 * final screen, and each test ends by checking that no crash was printed. Being in the "Device"
 * collection, these tests run one at a time with the other tests in that xUnit collection.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace ZENDENIX.Mobile.Tests;

/// <summary>The settings drawer's jobs, each run from the app's start on the Device against the API stand-in.</summary>
[Collection("Device")]
public class SettingsJobTests : IClassFixture<ApiFixture>
{
    /// <summary>
    /// The class-wide fixture that xUnit builds once and passes to the constructor; it is used by
    /// the tests that don't create their own ApiFixture.
    /// </summary>
    readonly ApiFixture api;

    public SettingsJobTests(ApiFixture api) => this.api = api;

    /// <summary>
    /// Row indexes follow the drawer's group order: 0 Welcome Guide, 1 Profile, 2 User Settings, 3
    /// Access, 4 MLS sources, 5 FAQs, 6 Legal, and 7 Testing for a tester. So Section(2, "x")
    /// yields the settings tap, item 2, wait, then x.
    /// </summary>
    static string[] Section(int group, params string[] then) =>
        new[] { "tap ambientSettingsButton", "item cblegalFooterItems " + group, "wait" }.Concat(then).ToArray();

    /// <summary>
    /// Runs the sign-in steps from Screens.Home in a new data directory and returns that directory,
    /// so the caller's next Run starts already signed in at the home screen.
    /// </summary>
    static string Home(string url, string email, string password)
    {
        var data = Device.NewData();
        Device.Run(url, data, Screens.Home(email, password));
        return data;
    }

    [Fact]
    public void The_profile_is_edited_with_photo_and_logo_saved_kept_after_a_restart_and_shared_as_a_contact_card()
    {
        // A private fixture, disposed when the test ends, receives the saved profile and uploaded
        // images instead of the class's shared fixture.
        using var own = new ApiFixture();
        // The picker file is placed in a fresh directory, and its bytes come from the base64
        // string below; the same file answers both the photo pick and the logo pick.
        var photo = Path.Combine(Device.NewData(), "me.png");
        File.WriteAllBytes(photo, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg=="));
        var data = Home(own.Url, "agent@example.com", "Agent#2024");
        // The photo is chosen through the album option and the logo through the camera option,
        // each followed by a pick step with the file. Save comes after every field and upload
        // step.
        var output = Device.Run(own.Url, data, Section(1, "tap profile_edit_button", "type profile_first_name_text Averil",
            "type profile_mobile_number_text", "type profile_mobile_number_text 7195550199", "type profile_fax_number_text", "type profile_website_text https://lindqvist.example",
            "tap profile_image_upload_button", "tap BtnAlbum", "pick " + photo, "wait", "tap profile_logo_upload_button", "tap BtnCamera", "pick " + photo, "wait",
            "tap profile_save_button", "wait"));
        // The prefix ending in 7 picks out the step that typed digits rather than the earlier
        // empty type step. The ten typed digits come back formatted with the area code in
        // parentheses and a dash.
        Assert.Contains("#profile_mobile_number_text \"(719) 555-0199\"", Screens.After(output, "type profile_mobile_number_text 7"));
        // Between the album tap and the pick step, the screen shows the app waiting for a file.
        Assert.Contains("(waiting for pick FILE)", Screens.After(output, "tap BtnAlbum"));
        Assert.Contains("toast: \"Your profile has been updated\"", Screens.After(output, "tap profile_save_button"));

        // A second Run on the same data directory acts as the restart: the edited name and website
        // must come back from what was saved.
        var again = Device.Run(own.Url, data, Section(1, "tap profile_share_button"));
        Assert.Contains("#profile_realtor_name_text \"Averil Lindqvist\"", Screens.After(again, "wait"));
        Assert.Contains("#profile_website_text \"https://lindqvist.example\"", Screens.After(again, "wait"));
        // Sharing sends the contact card through an Android SEND intent with the vCard MIME type.
        Assert.Contains("act=android.intent.action.SEND typ=text/x-vcard", Device.Last(again));
        // The uploads are checked on the server side: the fixture's photo and logo paths for the
        // user must answer with a success status.
        using var http = new System.Net.Http.HttpClient();
        Assert.True(http.GetAsync(own.Url + "/v20190417/users/u-1001/photo").Result.IsSuccessStatusCode);
        Assert.True(http.GetAsync(own.Url + "/v20190417/users/u-1001/logo").Result.IsSuccessStatusCode);
        Assert.DoesNotContain("crash:", output + again);
    }

    [Fact]
    public void User_settings_are_saved_when_the_drawer_closes_read_back_on_the_next_start_and_the_home_follows_them()
    {
        using var own = new ApiFixture();
        var data = Home(own.Url, "agent@example.com", "Agent#2024");
        // No step presses a save button here; the user settings toast appears after the drawer is
        // swiped closed.
        var output = Device.Run(own.Url, data, Section(2, "tap userSettingsSetNearbyPageToDefaultButton", "tap okButton", "check userSettingsOverrideLocationEnabled", "type userSettingsAddress Harrow Vale", "wait", "item userSettingsAddressClear 0",
            "slide userSettingsNearbyBar 3", "slide userSettingsNewListingsBarResidential 2", "check userSettingsLocationDataEnabled", "swipe drawerLayout left", "wait"));
        // Making nearby the default page shows a message that the page can't be turned off, inside
        // the message frame and ahead of its title view; okButton dismisses it.
        Assert.Matches("FrameLayout #messageFrameContainer\n      TextView \"This page is your default home page, so it cannot be turned off.[^\n]*\n    TextView #messageHolTitle", Screens.After(output, "tap userSettingsSetNearbyPageToDefaultButton"));
        Assert.Contains("#userSettingsAddress \"Harrow Vale, CO\"", Screens.After(output, "item userSettingsAddressClear")); // the place search's suggestion
        // The nearby bar's label reads its position as miles: position 3 shows 3 miles.
        Assert.Contains("#userSettingsNearbyBarValue \"3 miles\"", Screens.After(output, "slide userSettingsNearbyBar"));
        Assert.Contains("toast: \"Your user settings have been updated\"", Screens.After(output, "swipe drawerLayout left"));
        Assert.Contains("LoopViewPager #ambientViewPager page 2 of 4", Device.Last(output)); // the local market data page is gone

        // Section(2) with no extra steps only reopens User Settings, so the last screen shows the
        // settings as read back after the restart.
        var again = Device.Run(own.Url, data, Section(2));
        var settings = Device.Last(again);
        Assert.Contains("#userSettingsAddress \"Harrow Vale, CO\"", settings);
        // The check step toggled location data, and it reads back unchecked after the restart.
        Assert.Contains("#userSettingsLocationDataEnabled [ ]", settings);
        Assert.Contains("SeekBar #userSettingsNearbyBar progress=3/5", settings);
        // The residential new-listings bar at position 2 reads back as 14 days.
        Assert.Contains("#userSettingsNewListingsBarValueResidential \"14 days\"", settings);
        Assert.Contains("#indicator_neighborhood \"80911, CO\"", settings);
        Assert.DoesNotContain("crash:", output + again);
    }

    [Fact]
    public void The_wrench_opens_the_drawer_whose_groups_open_their_sections_including_the_MLS_sources()
    {
        var data = Home(api.Url, "agent@example.com", "Agent#2024");
        // The three waits fall after Profile, Access and the MLS sources, in that order, and the
        // assertions below rely on that order.
        var output = Device.Run(api.Url, data, Section(1, "item cblegalFooterItems 1", "item cblegalFooterItems 3", "wait", "item cblegalFooterItems 3", "item cblegalFooterItems 4", "wait"));
        var drawer = Screens.After(output, "tap ambientSettingsButton");
        // Seven groups appear for an agent profile; Testing would add an eighth row at index 7.
        foreach (var group in new[] { "Welcome Guide", "Profile", "User Settings", "Access to ZENDENIX", "MLS / CIE Sources", "FAQs", "Legal" })
        {
            Assert.Contains("TextView #Title \"" + group + "\"", drawer);
        }
        Assert.DoesNotContain("\"Testing\"", drawer); // not for a profile without the testing permission
        Assert.Contains("Button #btnlogout \"Sign Out\"", drawer);
        // Screens.After with "wait" reads the first wait, the one after Profile opened.
        Assert.Contains("#profile_realtor_name_text \"Avery Lindqvist\"", Screens.After(output, "wait"));
        // Splitting on a newline followed by "> " gives one piece per step, each starting with its
        // step text. The second piece that starts with wait follows the Access section.
        Assert.Contains("#accessDevicesList \"Zendenix Console Device (this device)\"", Regex.Split(output, "\n> ").Where(s => s.StartsWith("wait")).ElementAt(1));
        // The last screen follows the third wait, so it shows the MLS sources.
        var sources = Device.Last(output);
        Assert.Contains("#item_label \"Harrow Vale Regional MLS\"", sources);
        Assert.Contains("#item_text \"Agent ID: HV1001", sources);
        Assert.Contains("#item_label \"Kestrel County Commercial Exchange\"", sources);
        Assert.DoesNotContain("crash:", output);
    }

    [Fact]
    public void The_FAQs_and_each_legal_document_open_with_their_text()
    {
        var data = Home(api.Url, "agent@example.com", "Agent#2024");
        // The steps are given directly rather than through Section: row 5 opens FAQs, back returns
        // to the drawer, row 6 opens Legal, and the two buttons switch the document shown.
        var output = Device.Run(api.Url, data, "tap ambientSettingsButton", "item cblegalFooterItems 5", "wait", "back", "item cblegalFooterItems 6", "wait",
            "tap legalPrivacyButton", "tap legalCaPolicyButton");
        // FAQs and Legal open as separate activities, which are named on the == line of the screen
        // dump.
        Assert.Contains("== SettingsTextActivity", Screens.After(output, "item cblegalFooterItems 5"));
        Assert.Contains("#textViewText \"Frequently asked questions", Screens.After(output, "item cblegalFooterItems 5"));
        Assert.Contains("== SettingsLegalActivity", Screens.After(output, "item cblegalFooterItems 6"));
        Assert.Contains("text=\"1. Introduction Welcome to the Brightfield Data", Screens.After(output, "item cblegalFooterItems 6"));
        Assert.Contains("We at ZENDENIX recognize and respect the privacy expectations", Screens.After(output, "tap legalPrivacyButton"));
        // The last step leaves the California notice on screen.
        Assert.Contains("text=\"PRIVACY NOTICE FOR CALIFORNIA RESIDENTS", Device.Last(output));
        Assert.DoesNotContain("crash:", output);
    }

    [Fact]
    public void Testing_settings_show_for_a_tester_are_saved_read_back_and_a_new_environment_signs_out()
    {
        using var own = new ApiFixture();
        // A tester account gets the Testing group, which Section reaches at row 7.
        var data = Home(own.Url, "tester@example.com", "Tester#2024");
        // Slider position 4 reads as 5 mins, and swiping the drawer closed saves the test
        // settings.
        var output = Device.Run(own.Url, data, Section(7, "slide testSettingSliderCheckReportsEvery 4", "swipe drawerLayout left", "wait"));
        Assert.Contains("TextView #Title \"Testing\"", Screens.After(output, "tap ambientSettingsButton"));
        Assert.Contains("#testSettingSliderCheckReportsEveryValue \"5 mins\"", Screens.After(output, "slide"));
        Assert.Contains("toast: \"Your test settings have been updated\"", Screens.After(output, "swipe"));

        // After the restart, the slider still stands at 4 of 59; choosing the stage environment
        // and closing the drawer then ends at the login screen.
        var again = Device.Run(own.Url, data, Section(7, "tap settingEnvironmentStageButton", "swipe drawerLayout left", "wait"));
        Assert.Contains("SeekBar #testSettingSliderCheckReportsEvery progress=4/59", Screens.After(again, "wait"));
        // The second line of the final dump names its activity.
        Assert.StartsWith("== LoginActivity", Device.Last(again).Split('\n')[1]);
        Assert.DoesNotContain("crash:", output + again);
    }

    [Fact]
    public void Support_is_called_from_login_and_the_settings_and_the_help_desk_added_to_the_contacts()
    {
        // A fresh data directory starts signed out, so the support link is on the login screen,
        // where it opens a DIAL intent.
        var login = Device.Run(api.Url, Device.NewData(), "tap contact_customer_support_link");
        Assert.Contains("intent: android.intent.action.DIAL tel:5550100123", Device.Last(login));

        var data = Home(api.Url, "agent@example.com", "Agent#2024");
        // From the drawer, add puts the help desk into the contacts, and call dials the same
        // number as the login link.
        var output = Device.Run(api.Url, data, "tap ambientSettingsButton", "tap contactAddButton", "tap contactCallButton");
        Assert.Contains("toast: \"ZENDENIX Help Desk has been added to your contacts.\"", Screens.After(output, "tap contactAddButton"));
        Assert.Contains("intent: android.intent.action.DIAL tel:5550100123", Device.Last(output));
        Assert.DoesNotContain("crash:", login + output);
    }
}
