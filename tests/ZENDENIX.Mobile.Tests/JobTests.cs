using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Xunit;
using ZendenixApi;

namespace ZENDENIX.Mobile.Tests;

/// <summary>The API stand-in on a free loopback port, for the jobs run on the Device.</summary>
public sealed class ApiFixture : IDisposable
{
    readonly WebApplication app;

    public ApiFixture()
    {
        // The port is found free and then released, and the server binds it afterwards.
        Url = "http://127.0.0.1:" + FreePort();
        // no config reload: each host would keep a file watcher (inotify instances are few per user)
        app = ApiServer.Create(new[] { "--urls=" + Url, "--hostBuilder:reloadConfigOnChange=false", "--SeedFile=" + Path.Combine(Device.Root, "stubs", "ZendenixApi", "data", "seed.json") });
        // Blocks until the server is listening, so tests can call it straight away.
        app.StartAsync().GetAwaiter().GetResult();
    }

    public string Url { get; }

    public static int FreePort()
    {
        // Port 0 makes the system choose a free port, read back from the bound endpoint.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public void Dispose()
    {
        app.StopAsync().GetAwaiter().GetResult();
        ((IDisposable)app).Dispose();
    }
}

/// <summary>Starts the app on the Device, as a user would, types the commands and gives back the screens it printed.</summary>
static class Device
{
    /// <summary>
    /// Worked out once, by walking up from the test binaries to the folder holding the solution
    /// file.
    /// </summary>
    public static readonly string Root = FindRoot();

    static string FindRoot()
    {
        var dir = AppContext.BaseDirectory;
        // If no folder above holds it, dir becomes null at the root and Path.Combine throws.
        while (!File.Exists(Path.Combine(dir, "ZENDENIX.Mobile.slnx")))
        {
            dir = Path.GetDirectoryName(dir);
        }
        return dir;
    }

    public static string Run(string apiUrl, string dataDir, params string[] commands)
    {
        // the Device is built beside this assembly's configuration (bin/<Configuration>/net10.0)
        var configuration = Path.GetFileName(Path.GetDirectoryName(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)));
        var dll = Path.Combine(Root, "stubs", "Device", "bin", configuration, "net10.0", "Device.dll");
        var start = new ProcessStartInfo("dotnet", $"\"{dll}\" --data \"{dataDir}\"")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false
        };
        start.Environment["ZENDENIX_API_URL"] = apiUrl;
        using var process = Process.Start(start);
        // Standard error is drained and dropped so that a full pipe does not block the Device.
        process.ErrorDataReceived += (s, e) => { };
        process.BeginErrorReadLine();
        // The whole script and a final "quit" are written before any output is read, and the
        // Device reads them in order.
        foreach (var command in commands.Append("quit"))
        {
            process.StandardInput.WriteLine(command);
        }
        process.StandardInput.Close();
        // Reading starts before the wait so standard output keeps draining while the Device runs.
        var output = process.StandardOutput.ReadToEndAsync();
        Assert.True(process.WaitForExit(180_000), "the Device did not stop");
        return output.Result;
    }

    /// <summary>
    /// A new empty temp folder, so the Device starts with no saved session.
    /// </summary>
    public static string NewData() => Directory.CreateTempSubdirectory("zendenix-device-").FullName;

    /// <summary>The screen printed after the last command.</summary>
    public static string Last(string output) => output.Substring(output.LastIndexOf("\n> ", StringComparison.Ordinal) + 1);

    /// <summary>
    /// The four commands that enter an email and password, submit, and wait for the answer.
    /// </summary>
    public static string[] Signin(string email, string password) =>
        new[] { "type login_email " + email, "type login_password " + password, "tap login_submit", "wait" };
}

/// <summary>The jobs of signing in, each run from the app's start on the Device against the API stand-in.</summary>
[Collection("Device")]
public class JobTests : IClassFixture<ApiFixture>
{
    readonly ApiFixture api;

    public JobTests(ApiFixture api) => this.api = api;

    [Fact]
    public void Offline_the_app_boots_to_the_login_screen_and_checks_the_password_is_given()
    {
        // A port that was just released has no listener, so the app cannot reach any API.
        var output = Device.Run("http://127.0.0.1:" + ApiFixture.FreePort(), Device.NewData(), "type login_email a@b.c", "tap login_submit");

        // The output starts with the boot screen, before any command echo.
        Assert.StartsWith("== LoginActivity", output);
        Assert.Contains("#login_email", output);
        Assert.Contains("#login_submit", output);
        Assert.Contains("#login_password error=\"Your password is required.\"", Device.Last(output));

        // with no network at all (--offline) the app says so, and its button goes on to Login
        using var offline = new InteractiveDevice(api.Url, Device.NewData(), "--offline");
        // "screen" just prints the current screen, here the no-network message.
        Assert.Contains("#message \"Please check that you are connected to a network and try again\"", offline.Send("screen"));
        Assert.StartsWith("== LoginActivity", offline.Send("tap okButton").Split('\n')[1]);
    }

    [Fact]
    public void Signing_in_goes_to_the_welcome_guide_then_home_and_a_second_start_signs_in_silently()
    {
        var data = Device.NewData();
        var first = Device.Run(api.Url, data, Device.Signin("agent@example.com", "Agent#2024").Concat(new[] { "tap skip_welcome_wizard", "wait" }).ToArray());
        // The first wait, after the sign-in, lands on the welcome guide.
        Assert.Contains("== WelcomeActivity", Regex.Split(first, "\n> ").First(s => s.StartsWith("wait")));
        Assert.StartsWith("== SecureActivity", Device.Last(first).Split('\n')[1]);

        // Same data directory and no sign-in commands, so the saved session lets the app go
        // straight to the secure home.
        var second = Device.Run(api.Url, data, "wait");
        Assert.StartsWith("== SecureActivity", Device.Last(second).Split('\n')[1]);
        Assert.DoesNotContain("crash:", first + second);
    }

    [Fact]
    public void Wrong_passwords_count_down_then_lead_to_login_problems_and_locked_out()
    {
        using var own = new ApiFixture();
        // One wrong attempt is three commands; the script makes five attempts, with a back in
        // between.
        var wrong = new[] { "type login_password wrong", "tap login_submit", "wait" };
        var output = Device.Run(own.Url, Device.NewData(), new[] { "type login_email agent@example.com" }
            .Concat(wrong).Concat(wrong).Concat(wrong).Append("back").Concat(wrong).Concat(wrong).ToArray());

        var screens = Regex.Split(output, "\n> ");
        // An early attempt reports the attempts that are left.
        Assert.Contains(screens, s => s.StartsWith("wait") && s.Contains("Invalid email or password. 4 attempts remaining."));
        // One attempt opens the login problems screen, and the back returns to the login form.
        Assert.Contains(screens, s => s.StartsWith("wait") && s.Contains("== LoginProblemsActivity"));
        Assert.Contains(screens, s => s.StartsWith("wait") && s.Contains("Invalid email or password. 1 attempt remaining."));
        // The fifth wrong password ends on the locked-out screen.
        Assert.Contains("== LockedOutActivity", Device.Last(output));
    }

    [Fact]
    public void A_user_on_an_unlinked_device_links_it_and_gets_in()
    {
        // This account signs in from an unknown device, and buttonSave on the registration screen
        // links it.
        var output = Device.Run(api.Url, Device.NewData(), Device.Signin("newdevice@example.com", "Device#2024").Concat(new[] { "tap buttonSave", "wait" }).ToArray());

        Assert.Contains("== DeviceRegistrationActivity", Regex.Split(output, "\n> ").First(s => s.StartsWith("wait")));
        Assert.Contains("== WelcomeActivity", Device.Last(output));
    }

    [Fact]
    public void A_user_who_must_change_the_password_is_sent_to_reset_it()
    {
        var output = Device.Run(api.Url, Device.NewData(), Device.Signin("expired@example.com", "Expired#2023"));

        // The reset screen shows the account's email address.
        Assert.Contains("== ResetPasswordEmailActivity", Device.Last(output));
        Assert.Contains("expired@example.com", Device.Last(output));
    }
}
