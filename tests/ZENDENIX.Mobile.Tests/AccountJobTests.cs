using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace ZENDENIX.Mobile.Tests;

/// <summary>The links the API stand-in mails (its "[mail]" lines on the console of the process it runs in).</summary>
static class Mail
{
    /// <summary>
    /// Holds every complete console line written since the tee was installed, and is guarded by its
    /// own lock because Tee.Write adds to it while Link reads it.
    /// </summary>
    static readonly List<string> lines = new();

    /// <summary>
    /// Keeps writing to the old console through Tee, so output still shows while each line is also
    /// collected.
    /// </summary>
    static Mail() => Console.SetOut(new Tee(Console.Out));

    /// <summary>The link of the last mail whose line holds the text.</summary>
    public static string Link(string about)
    {
        // Searches from the end, so a second mail about the same text wins over the first. The
        // assert fails the test with the searched text rather than a null reference.
        lock (lines)
        {
            var line = lines.LastOrDefault(l => l.Contains(about));
            Assert.True(line != null, "no mail about " + about);
            return line.Split(' ').Last();
        }
    }

    /// <summary>
    /// Has no body; calling it only makes C# run the static constructor first, which puts the tee
    /// in place before any run prints a mail line.
    /// </summary>
    public static void Listen() { }

    /// <summary>
    /// Overrides only Write(char). The base TextWriter sends its string and array writes through
    /// that method, so every write passes here one character at a time.
    /// </summary>
    sealed class Tee : TextWriter
    {
        readonly TextWriter inner;
        readonly StringBuilder line = new();

        public Tee(TextWriter inner) => this.inner = inner;

        public override Encoding Encoding => inner.Encoding;

        /// <summary>
        /// Text after the last '\n' waits in the builder and is not searchable until its newline
        /// arrives.
        /// </summary>
        public override void Write(char value)
        {
            inner.Write(value);
            if (value == '\n')
            {
                // TrimEnd('\r') drops the carriage return of a CRLF ending, so Contains and Split
                // see the same text on either kind of line end.
                lock (lines) lines.Add(line.ToString().TrimEnd('\r'));
                line.Clear();
            }
            else
            {
                line.Append(value);
            }
        }
    }
}

static class Screens
{
    /// <summary>The screen printed after the first command that starts with the text.</summary>
    public static string After(string output, string command) => Regex.Split(output, "\n> ").First(s => s.StartsWith(command));

    /// <summary>
    /// Signs in, then skips the welcome wizard, ending on the home screen.
    /// </summary>
    public static string[] Home(string email, string password) =>
        Device.Signin(email, password).Concat(new[] { "tap skip_welcome_wizard", "wait" }).ToArray();

    public static readonly string[] SignOut = { "tap ambientSettingsButton", "tap btnlogout", "wait" };
}

/// <summary>The account jobs beyond signing in, each run from the app's start on the Device against the API stand-in.</summary>
[Collection("Device")]
public class AccountJobTests : IClassFixture<ApiFixture>
{
    readonly ApiFixture api;

    public AccountJobTests(ApiFixture api)
    {
        this.api = api;
        // Must run before the first Device.Run, or the mail lines printed before the tee exists
        // are never captured.
        Mail.Listen();
    }

    [Fact]
    public void Fingerprint_enrolled_at_sign_in_signs_in_on_the_next_start()
    {
        var data = Device.NewData();
        // Ticking UseFingerprint before submitting makes the first wait show the fingerprint
        // dialog; the touch that follows leads to WelcomeActivity. The run then signs out, so the
        // second start begins logged out.
        var first = Device.Run(api.Url, data, new[] { "type login_email agent@example.com", "type login_password Agent#2024", "check UseFingerprint", "tap login_submit", "wait", "finger", "wait" }
            .Concat(new[] { "tap skip_welcome_wizard", "wait" }).Concat(Screens.SignOut).ToArray());
        Assert.Contains("-- dialog FingerprintAuthenticationDialog", Screens.After(first, "wait"));
        Assert.Contains("== WelcomeActivity", Screens.After(first, "finger"));

        // Reuses data, so this start sees what the first run left. Piece 0 is the start screen
        // before any command, which must offer the fingerprint button.
        var second = Device.Run(api.Url, data, "tap RequestFingerprintButton", "finger wrong", "finger", "wait");
        Assert.Contains("ImageButton #RequestFingerprintButton", second.Split("\n> ")[0]);
        Assert.Contains("toast: \"Fingerprint not recognized. Try again.\"", Screens.After(second, "finger wrong"));
        // The activity header is expected on the second line of the last screen, after the line of
        // the command itself.
        Assert.StartsWith("== SecureActivity", Device.Last(second).Split('\n')[1]);
        Assert.DoesNotContain("crash:", first + second);
    }

    [Fact]
    public void Signing_out_goes_to_login_and_the_next_start_stays_there()
    {
        var data = Device.NewData();
        var output = Device.Run(api.Url, data, Screens.Home("agent@example.com", "Agent#2024").Concat(Screens.SignOut).ToArray());
        Assert.Contains("Button #btnlogout \"Sign Out\"", Screens.After(output, "tap ambientSettingsButton"));
        Assert.StartsWith("== LoginActivity", Device.Last(output).Split('\n')[1]);

        // A run of only "wait" on the same data checks that the sign-out was kept across a
        // restart.
        var next = Device.Run(api.Url, data, "wait");
        Assert.StartsWith("== LoginActivity", Device.Last(next).Split('\n')[1]);
        Assert.DoesNotContain("crash:", output + next);
    }

    [Fact]
    public void A_forgotten_password_is_reset_from_the_mailed_link_once()
    {
        using var own = new ApiFixture();
        var data = Device.NewData();
        var sent = Device.Run(own.Url, data, "tap login_forgot_password_link", "type emailText agent@example.com", "tap nextButton", "wait");
        Assert.Contains("== ResetPasswordEmailSentActivity", Device.Last(sent));
        var link = Mail.Link("password reset for agent@example.com");

        // The same link is opened twice: first to set a password, then again at the end to check
        // it no longer works.
        var output = Device.Run(own.Url, data, "open " + link, "wait",
            "type resetPasswordNewPasswordText password1", "type resetPasswordNewPasswordConfirmText password1", "tap resetPasswordSaveButton",
            "tap resetPasswordNewPasswordGenerateButton", "wait", "tap resetPasswordSaveButton", "wait", "open " + link, "wait");
        // The first "wait" is the one after the link opens, so it shows the new-password screen
        // and its rules.
        Assert.Contains("== ResetPasswordNewPasswordActivity", Screens.After(output, "wait"));
        Assert.Contains("TextView #text1 \"At least 8 characters\"", Screens.After(output, "wait"));
        // The first save tries "password1" and must fail; the generated password is saved on the
        // second tap.
        Assert.Contains("error=\"Your new password is too weak.\"", Screens.After(output, "tap resetPasswordSaveButton"));
        Assert.Matches("EditText #resetPasswordNewPasswordText \"[A-Za-z]+[0-9]+", Screens.After(output, "tap resetPasswordNewPasswordGenerateButton"));
        // Counting the "wait" pieces from 0 gives: after opening the link (0), after Generate (1),
        // after the second save (2), and after the reopened link (3). So element 2 is the screen
        // after the successful save.
        Assert.Contains("== WelcomeActivity", Regex.Split(output, "\n> ").Where(s => s.StartsWith("wait")).ElementAt(2));
        Assert.Contains("== ResetPasswordInvalidTokenActivity", Device.Last(output));
        Assert.DoesNotContain("crash:", sent + output);
    }

    [Fact]
    public void Changing_the_password_from_the_access_settings_needs_the_current_one_and_holds_for_the_next_sign_in()
    {
        using var own = new ApiFixture();
        // A wrong current password is tried first, then the right one. Signing out and in with the
        // old password must then fail.
        var output = Device.Run(own.Url, Device.NewData(), Screens.Home("agent@example.com", "Agent#2024").Concat(new[]
        {
            "tap ambientSettingsButton", "item cblegalFooterItems 3", "wait", "screen", "tap accessChangePasswordButton",
            "type currentPasswordText wrong", "type newPasswordText Brandnew#2025", "type newPasswordConfirmText Brandnew#2025", "tap updateButton", "wait",
            "type currentPasswordText Agent#2024", "tap updateButton", "wait"
        }).Concat(Screens.SignOut).Concat(Device.Signin("agent@example.com", "Agent#2024")).ToArray());

        // "screen" prints the current screen again without acting; it comes after legal footer
        // item 3 has been chosen and waited on.
        Assert.Contains("(this device)", Screens.After(output, "screen"));
        Assert.DoesNotContain("Fetching devices...", Screens.After(output, "screen")); // printing the screen does not load the devices again
        Assert.Contains("error=\"Your current password is invalid.\"", Screens.After(output, "tap updateButton"));
        var changed = output.LastIndexOf("> tap updateButton", StringComparison.Ordinal); // the toast shows when the home resumes, once the answer has come: after the tap or its wait
        // The span runs from the last "> tap updateButton" up to the next "> tap
        // ambientSettingsButton", the first step of SignOut. It covers that tap and its wait,
        // wherever the toast lands.
        Assert.Contains("toast: \"Your password has been changed\"", output.Substring(changed, output.IndexOf("> tap ambientSettingsButton", changed, StringComparison.Ordinal) - changed));
        Assert.Contains("Invalid email or password", Device.Last(output));

        var again = Device.Run(own.Url, Device.NewData(), Device.Signin("agent@example.com", "Brandnew#2025"));
        Assert.Contains("== WelcomeActivity", Device.Last(again));
        Assert.DoesNotContain("crash:", output + again);
    }

    [Fact]
    public void A_new_NRDS_member_signs_up_in_four_steps_from_the_mailed_link()
    {
        using var own = new ApiFixture();
        var data = Device.NewData();
        // NRDS 300300399 is tried first and 300300301 second, so the first wait shows the lookup
        // error and the last screen shows the mail-sent page.
        var step1 = Device.Run(own.Url, data, "tap login_sign_up_link", "type lastNameText Pereira", "check provideNrdsIdButton", "type nrdsIdText 300300399", "tap submitStep1", "wait",
            "type nrdsIdText 300300301", "tap submitStep1", "wait");
        Assert.Contains("#errorMessageText \"We couldn't find your REALTOR® credentials", Screens.After(step1, "wait"));
        Assert.Contains("== SignupEmailSentActivity", Device.Last(step1));
        var link = Mail.Link("sign-up link for NRDS 300300301");
        // a commercial exchange (CIE) as the only source: Next shows once it is added
        var cieOnly = Device.Run(own.Url, data, "open " + link, "wait", "type password Jonah#20255", "type passwordConfirm Jonah#20255", "tap nextButtonStep2", "wait",
            "tap removeButton", "item v_state_select 1", "wait", "item v_organization_select 2", "wait", "tap v_listing_source_add", "wait");
        Assert.Contains("Button #v_step_3_next \"Next\"", Device.Last(cieOnly));

        var output = Device.Run(own.Url, data, "open " + link, "wait", "type password Jonah#20255", "type passwordConfirm Jonah#20255", "tap nextButtonStep2", "wait",
            "tap v_agent_id_add_another_container", "wait", "item v_state_select 1", "wait", "item v_organization_select 1", "wait",
            "type v_agent_id_text HV1002", "tap v_listing_source_add", "wait",
            // a commercial exchange (CIE) asks no agent id
            "tap v_agent_id_add_another_container", "wait", "item v_state_select 1", "wait", "item v_organization_select 2", "wait", "tap v_listing_source_add", "wait", "tap v_step_3_next", "wait",
            "type editProfileMobile 7195550177", "tap profileUpdateButton", "wait");
        Assert.Contains("EditText #firstName \"Jonah\"", Screens.After(output, "wait"));
        // The screen after step 2 already lists an agent id item (HV1009) before any source is
        // added.
        Assert.Contains("#item_text \"Agent ID: HV1009\"", Screens.After(output, "tap nextButtonStep2"));
        Assert.Contains("TextView #android:Text1 \"Colorado\"", Screens.After(output, "item v_state_select"));
        // Both asserts read the first add, for organization 1 with HV1002: it shows an error toast
        // yet keeps the id marked "(not verified)".
        Assert.Contains("toast: \"Error validating Agent ID\"", Screens.After(output, "tap v_listing_source_add"));
        Assert.Contains("\"Agent ID: HV1002 (not verified)\"", Screens.After(output, "tap v_listing_source_add"));
        Assert.Contains("#item_label \"Kestrel County Commercial Exchange\"", output);
        // The ten typed digits are shown formatted as "(719) 555-0177".
        Assert.Contains("#editProfileMobile \"(719) 555-0177\"", Screens.After(output, "type editProfileMobile"));
        Assert.Contains("== WelcomeActivity", Screens.After(output, "tap profileUpdateButton"));

        var again = Device.Run(own.Url, Device.NewData(), Device.Signin("newagent@example.com", "Jonah#20255"));
        Assert.Contains("== WelcomeActivity", Device.Last(again));
        // Fresh data plus the used link must land on the invalid-token screen, so the link works
        // only once.
        var spent = Device.Run(own.Url, Device.NewData(), "open " + link, "wait");
        Assert.Contains("== SignupInvalidTokenActivity", Device.Last(spent));
        Assert.DoesNotContain("crash:", step1 + output + again + spent);
    }

    [Fact]
    public void The_promotions_open_each_page_and_a_video_goes_full_screen()
    {
        var output = Device.Run(api.Url, Device.NewData(), "tap login_promo_button", "tap realtors", "back", "tap valmetec", "wait", "tap videoView", "tap ImageButton", "wait",
            "back", "back", "tap eLearning");
        Assert.Contains("== PromosActivity", Screens.After(output, "tap login_promo_button"));
        Assert.Contains("TextView #realtorName \"Ellen Brooks\"", Screens.After(output, "tap realtors"));
        Assert.Contains("FullScreenMediaController", Screens.After(output, "tap videoView"));
        Assert.Contains("== FullScreenVideoActivity", Screens.After(output, "tap ImageButton"));
        // Counting the "back" pieces from 0: 0 leaves the realtors page, 1 leaves the full-screen
        // video, 2 leaves the promo page. Element 1 must show the promo page again.
        Assert.Contains("== PromosZENDENIXActivity", Regex.Split(output, "\n> ").Where(s => s.StartsWith("back")).ElementAt(1));
        Assert.Contains("== PromosELearningActivity", Device.Last(output));
        Assert.Contains("WebView #webView url=http", Device.Last(output));
        Assert.DoesNotContain("crash:", output);
    }

    [Fact]
    public void The_welcome_guide_pages_through_to_the_home_and_opens_again_from_the_settings()
    {
        // Ten swipes walk the 11 pages, which are numbered from 0: after the first swipe the pager
        // shows page 1 and after the tenth it shows page 10, the last.
        var swipes = Enumerable.Repeat("swipe pager left", 10);
        var output = Device.Run(api.Url, Device.NewData(), Device.Signin("agent@example.com", "Agent#2024").Concat(swipes)
            .Concat(new[] { "tap action_step_close", "wait", "tap ambientSettingsButton", "item cblegalFooterItems 0" }).ToArray());
        var pages = Regex.Split(output, "\n> ").Where(s => s.StartsWith("swipe")).ToList();
        Assert.Contains("ViewPager #pager page 1 of 11", pages[0]);
        // pages[6] is after the seventh swipe, page 7.
        Assert.Contains("#wizard_step_title \"Reports\"", pages[6]);
        Assert.Contains("Button #action_step_close \"Get Started\"", pages[9]);
        Assert.StartsWith("== SecureActivity", Screens.After(output, "tap action_step_close").Split('\n')[1]);
        Assert.Contains("== WelcomeActivity", Device.Last(output));
        // Legal footer item 0 opens the guide again at page 0.
        Assert.Contains("ViewPager #pager page 0 of 11", Device.Last(output));
        Assert.DoesNotContain("crash:", output);
    }

    [Fact]
    public void A_current_maintenance_message_shows_on_login_and_home_and_a_blocking_one_locks_the_app()
    {
        using var own = new ApiFixture();
        using var http = new System.Net.Http.HttpClient();
        var data = Device.NewData();
        // the update message applies to app version codes below its own (the device's is 10000)
        http.PostAsync(own.Url + "/admin/maintenanceMessages/1/current", null).Result.EnsureSuccessStatusCode();
        var update = Device.Run(own.Url, data, "tap okButton");
        Assert.Contains("#messageHolTitle \"Update the ZENDENIX app\"", update.Split("\n> ")[0]);
        Assert.Contains("intent: android.intent.action.VIEW market://details?id=com.zendenix.mobile", Device.Last(update));
        // Message 1 is cleared before message 2 is made current, and the run below asserts the
        // update text is absent.
        http.PostAsync(own.Url + "/admin/maintenanceMessages/1/current?current=false", null).Result.EnsureSuccessStatusCode();
        http.PostAsync(own.Url + "/admin/maintenanceMessages/2/current", null).Result.EnsureSuccessStatusCode();
        var output = Device.Run(own.Url, data, new[] { "tap okButton" }.Concat(Screens.Home("agent@example.com", "Agent#2024")).ToArray());
        // The maintenance text must show on the start screen (piece 0) and again on the home
        // screen at the end.
        Assert.Contains("TextView #message \"Scheduled maintenance this Sunday 2-4 AM MT.\"", output.Split("\n> ")[0]);
        Assert.DoesNotContain("Update the ZENDENIX app", output);
        Assert.Contains("TextView #message \"Scheduled maintenance this Sunday 2-4 AM MT.\"", Device.Last(output));
        Assert.StartsWith("== SecureActivity", Device.Last(output).Split('\n')[1]);

        http.PostAsync(own.Url + "/admin/maintenanceMessages/3/current", null).Result.EnsureSuccessStatusCode();
        // The run only waits on the same data: with message 3 current, the app goes to the locked
        // screen and shows its text.
        var locked = Device.Run(own.Url, data, "wait");
        Assert.Contains("== ErrorLockedActivity", Device.Last(locked));
        Assert.Contains("#error_body \"ZENDENIX is down for an upgrade. Please try again in an hour.\"", Device.Last(locked));
        Assert.DoesNotContain("crash:", update + output + locked);
    }
}
