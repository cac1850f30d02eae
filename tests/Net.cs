// Test helper: the Photon server stand-in and other players' host processes, started by the test.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

public sealed class Net : IDisposable
{
    /// <summary>
    /// Bin is the test's output folder, for example R/tests/bin/Debug/F. Built climbs four parents
    /// to R and reuses the last two folder names, so Built("host", "host.dll") gives
    /// R/host/bin/Debug/F/host.dll, which needs that project built in the same configuration.
    /// </summary>
    static readonly DirectoryInfo Bin = new DirectoryInfo(AppContext.BaseDirectory);
    static string Built(string project, string dll) =>
        Path.Combine(Bin.Parent.Parent.Parent.Parent.FullName, project, "bin", Bin.Parent.Name, Bin.Name, dll);

    /// <summary>
    /// Every process started here, the server included, is killed by Dispose.
    /// </summary>
    readonly List<Remote> processes = new List<Remote>();

    public Net()
    {
        // Binding port 0 lets the OS pick a free port. The listener is stopped at once so that the
        // server process can bind the same port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        // This is set before any process starts, so the server and every player process started
        // later inherit the address. Dispose clears it again.
        Environment.SetEnvironmentVariable("PHOTON_SERVER", "localhost:" + port);
        Remote server = Start(Built("stubs/PhotonServer", "PhotonServer.dll"), "--port " + port);
        // look is off because the server takes no commands, so its whole output is searched for
        // the listening line.
        server.WaitFor("listening", look: false);
    }

    /// <summary>Another player: the host program in its own process, with its own prefs file.</summary>
    public Remote Player(string args = "") =>
        Start(Built("host", "host.dll"), $"--prefs {Path.Combine(Path.GetTempPath(), "net-prefs-" + Guid.NewGuid() + ".txt")} {args}");

    Remote Start(string dll, string args)
    {
        var remote = new Remote(dll + " " + args);
        processes.Add(remote);
        return remote;
    }

    /// <summary>Runs this process's own game loop until the condition holds.</summary>
    public static bool Until(Func<bool> condition, float seconds = 10)
    {
        // Each step advances game time by 0.1 s, so the default of 10 gives at most 100 steps,
        // however long they take in real time. The condition is checked once more after the loop,
        // so the caller gets its final value.
        for (float t = 0; t < seconds && !condition(); t += 0.1f) Engine.Run(0.1f);
        return condition();
    }

    public void Dispose()
    {
        foreach (Remote p in processes) p.Dispose();
        Environment.SetEnvironmentVariable("PHOTON_SERVER", null);
    }
}

public sealed class Remote : IDisposable
{
    readonly Process process;
    readonly StringBuilder output = new StringBuilder();

    public Remote(string arguments)
    {
        process = Process.Start(new ProcessStartInfo("dotnet", arguments)
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false
        });
        // Output lines arrive on another thread, hence the lock here and in Output. Standard error
        // is read and thrown away so the process does not block on a full error pipe.
        process.OutputDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
        process.ErrorDataReceived += (_, e) => { };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
    }

    public void Do(params string[] commands)
    {
        foreach (string c in commands) process.StandardInput.WriteLine(c);
        process.StandardInput.Flush();
    }

    public string Output { get { lock (output) return output.ToString(); } }

    /// <summary>Waits until the output holds the text, looking at the screen again and again while it waits.</summary>
    public string WaitFor(string text, float seconds = 15, bool look = true)
    {
        var clock = Stopwatch.StartNew();
        while (clock.Elapsed.TotalSeconds < seconds)
        {
            // mark is taken before look is sent, so only text that arrives after it is searched
            // and an older screen cannot end the wait. With look false, the whole output counts.
            int mark = Output.Length;
            if (look) Do("look");
            Thread.Sleep(400);
            string o = Output.Substring(look ? mark : 0);
            if (o.Contains(text)) return o;
        }
        // On timeout the whole output is returned instead of an error, so the caller's own
        // assertion fails on it.
        return Output;
    }

    public void Dispose()
    {
        // Kill(true) ends the whole process tree. A process that has already exited throws
        // InvalidOperationException, which is ignored.
        try { process.Kill(true); } catch (InvalidOperationException) { }
    }
}
