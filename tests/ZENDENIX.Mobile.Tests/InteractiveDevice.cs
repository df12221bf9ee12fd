/*
 * Starts the Device process with extra options and sends it commands one at a time, so a test can
 * act between commands. A handler appends every output line to a shared buffer. Send writes a
 * command and waits until its echo, a screen header after it and a quiet buffer all show up, then
 * returns the new text. TabletDevice runs a whole script this way with the --tablet option.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace ZENDENIX.Mobile.Tests;

/// <summary>The Device started with options (e.g. --tablet) and taking one command at a time, so that the world can change between commands.</summary>
sealed class InteractiveDevice : IDisposable
{
    readonly Process process;
    readonly StringBuilder output = new();
    /// <summary>
    /// Buffer offset already handed out, so each Send only looks at text printed after the previous
    /// answer.
    /// </summary>
    int read;

    public InteractiveDevice(string apiUrl, string dataDir, string options = "")
    {
        var configuration = Path.GetFileName(Path.GetDirectoryName(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)));
        var dll = Path.Combine(Device.Root, "stubs", "Device", "bin", configuration, "net10.0", "Device.dll");
        var start = new ProcessStartInfo("dotnet", $"\"{dll}\" --data \"{dataDir}\" {options}")
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false
        };
        start.Environment["ZENDENIX_API_URL"] = apiUrl;
        process = Process.Start(start);
        // Standard error is read and thrown away so it keeps draining.
        process.ErrorDataReceived += (s, e) => { };
        // The handler runs on a different thread from Send, so both lock the buffer.
        process.OutputDataReceived += (s, e) => { lock (output) { output.Append(e.Data).Append('\n'); } };
        process.BeginErrorReadLine();
        process.BeginOutputReadLine();
    }

    /// <summary>Types one command and gives back what the Device printed for it (once its screen is printed and the output is quiet).</summary>
    public string Send(string command)
    {
        process.StandardInput.WriteLine(command);
        process.StandardInput.Flush();
        var deadline = DateTime.UtcNow.AddSeconds(90);
        var last = -1;
        while (DateTime.UtcNow < deadline)
        {
            Thread.Sleep(500);
            lock (output)
            {
                var text = output.ToString();
                // Looks for this command's echo only past what was already read.
                var at = text.IndexOf("> " + command + "\n", read, StringComparison.Ordinal);
                // Answers once the echo is followed by a "\n== " screen header and the length has
                // not changed since the previous 500 ms poll, so at least two polls are needed.
                if (at >= 0 && text.IndexOf("\n== ", at, StringComparison.Ordinal) >= 0 && text.Length == last)
                {
                    read = text.Length;
                    return text.Substring(at);
                }
                last = text.Length;
            }
        }
        throw new TimeoutException("the Device did not answer " + command);
    }

    public void Dispose()
    {
        // Closing the input lets the Device stop; it is killed if it has not exited after 30
        // seconds.
        process.StandardInput.Close();
        if (!process.WaitForExit(30_000))
        {
            process.Kill();
        }
        process.Dispose();
    }
}

static class TabletDevice
{
    /// <summary>As Device.Run, on a large screen (--tablet).</summary>
    public static string Run(string apiUrl, string dataDir, params string[] commands)
    {
        using var device = new InteractiveDevice(apiUrl, dataDir, "--tablet");
        // Sends the commands in order and joins their answers. Unlike Device.Run it adds no
        // "quit"; Dispose ends the process.
        return string.Join("", commands.Select(device.Send));
    }
}
