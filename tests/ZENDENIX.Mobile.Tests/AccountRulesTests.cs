/*
 * Checks the account rules by typing into the app's forms on the Device against the shared
 * ApiFixture, then reading the screen after each step. Each test splits the output at "\n> " into
 * one section per command and picks sections by their command and position, so the assertion
 * indexes depend on the exact order of commands.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace ZENDENIX.Mobile.Tests;

/// <summary>The rules the account jobs rest on (password strength, sign-up validation), checked on the Device's forms.</summary>
[Collection("Device")]
public class AccountRulesTests : IClassFixture<ApiFixture>
{
    readonly ApiFixture api;

    public AccountRulesTests(ApiFixture api) => this.api = api;

    /// <summary>
    /// Builds one change-password attempt: current, new and confirm passwords, then Update and a
    /// wait. Every attempt adds exactly one wait section.
    /// </summary>
    static string[] Try(string current, string password, string confirm) =>
        new[] { "type currentPasswordText " + current, "type newPasswordText " + password, "type newPasswordConfirmText " + confirm, "tap updateButton", "wait" };

    [Fact]
    public void A_new_password_needs_eight_characters_an_upper_and_lower_case_letter_and_a_number_twice_and_differs_from_the_old()
    {
        var data = Device.NewData();
        var output = Device.Run(api.Url, data, Screens.Home("agent@example.com", "Agent#2024").Concat(new[] { "tap ambientSettingsButton", "item cblegalFooterItems 3", "wait", "tap accessChangePasswordButton" })
            .Concat(Try("Agent#2024", "Ab1cdef", "Ab1cdef")).Concat(Try("Agent#2024", "abcdefg1", "abcdefg1")).Concat(Try("Agent#2024", "ABCDEFG1", "ABCDEFG1"))
            .Concat(Try("Agent#2024", "Abcdefgh", "Abcdefgh")).Concat(Try("Agent#2024", "Abcdefg1", "Abcdefg2")).Concat(Try("Agent#2024", "Agent#2024", "Agent#2024")).ToArray());
        // Skip(3) drops the waits that come before the first Try, so answers[i] is the screen
        // after the (i+1)th Try. Any change to the number of waits in Signin or Home shifts every
        // index.
        var answers = Regex.Split(output, "\n> ").Where(s => s.StartsWith("wait")).Skip(3).ToList();

        Assert.Contains("#newPasswordText \"Ab1cdef\" error=\"Your new password is too weak.\"", answers[0]); // seven characters
        Assert.Contains("#newPasswordText \"abcdefg1\" error=\"Your new password is too weak.\"", answers[1]);
        Assert.Contains("#newPasswordText \"ABCDEFG1\" error=\"Your new password is too weak.\"", answers[2]);
        Assert.Contains("#newPasswordText \"Abcdefgh\" error=\"Your new password is too weak.\"", answers[3]);
        Assert.Contains("#newPasswordConfirmText \"Abcdefg2\" error=\"Your new passwords don't match.\"", answers[4]);
        // This password passes the form's checks, so the server's refusal decides it, and the app
        // stays on ChangePasswordActivity.
        Assert.Contains("error=\"Your new password is not allowed. Please try a different one.\"", answers[5]); // the server refuses the old one
        Assert.Contains("== ChangePasswordActivity", answers[5]);
        Assert.DoesNotContain("crash:", output);
    }

    [Fact]
    public void Sign_up_step_one_needs_a_last_name_and_a_valid_email_or_NRDS_id_and_refuses_a_member_who_has_an_account()
    {
        // Each field change is followed by a check of the Next button's state. The final submit
        // uses an NRDS id that already has an account.
        var output = Device.Run(api.Url, Device.NewData(), "tap login_sign_up_link", "type emailAddressText newagent@example.com",
            "type lastNameText Pereira", "type emailAddressText newagent@example", "type emailAddressText newagent@example.com",
            "check provideNrdsIdButton", "type nrdsIdText 30030O301", "type lastNameText Lindqvist", "type nrdsIdText 100100101", "tap submitStep1", "wait");
        // Takes the nth section for a command and keeps the Next button's line up to its end,
        // because ".*" stops at a newline.
        string Next(string command, int n = 0) => Regex.Match(Regex.Split(output, "\n> ").Where(s => s.StartsWith(command)).ElementAt(n), "Button #submitStep1 .*").Value;

        Assert.EndsWith("(disabled)", Next("type emailAddressText")); // no last name
        Assert.EndsWith("(disabled)", Next("type emailAddressText", 1)); // no valid email address
        Assert.Equal("Button #submitStep1 \"Next\"", Next("type emailAddressText", 2));
        Assert.EndsWith("(disabled)", Next("type nrdsIdText")); // an NRDS id is a number
        Assert.Equal("Button #submitStep1 \"Next\"", Next("type nrdsIdText", 1));
        // Submitting a known NRDS id keeps the user on step one and shows the existing-account
        // error.
        Assert.Contains("#errorMessageText \"You indicated you are a new customer, but an account already exists with this NRDS ID.\"", Device.Last(output));
        Assert.DoesNotContain("crash:", output);
    }
}
