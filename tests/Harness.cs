// Test harness: starts the stand-in server once for all tests, and runs the host as its own
// process (with its own GAME_DATA), driving it with the host's commands and reading what it prints.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(MaxParallelThreads = 4)]

public sealed class StandInServer : IDisposable
{
    public readonly string Url;
    readonly Process process;

    public StandInServer()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Url = "http://127.0.0.1:" + port;
        string dir = Path.Combine(Repo.Root, "stubs", "server");
        process = Process.Start(new ProcessStartInfo("node", "server.js " + port) { WorkingDirectory = dir, RedirectStandardOutput = true, UseShellExecute = false });
        string line;
        while ((line = process.StandardOutput.ReadLine()) != null && !line.Contains("stand-in server on")) { }
        // The server's own log, for reading when a test fails.
        var log = new StreamWriter(Path.Combine(Path.GetTempPath(), "stand-in-server-" + port + ".log")) { AutoFlush = true };
        new Thread(() => { while ((line = process.StandardOutput.ReadLine()) != null) log.WriteLine(line); }) { IsBackground = true }.Start();
    }

    public void Dispose() { try { process.Kill(true); } catch (Exception) { } }
}

[CollectionDefinition("server")]
public class ServerCollection : ICollectionFixture<StandInServer> { }

static class Repo
{
    public static string Root
    {
        get
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "stubs", "server"))) dir = dir.Parent;
            return dir.FullName;
        }
    }
}

/// <summary>One host process: a player's device.</summary>
public sealed class Host : IDisposable
{
    readonly Process process;
    readonly BlockingCollection<string> incoming = new BlockingCollection<string>();
    public readonly List<string> Lines = new List<string>();
    public readonly string Data;

    public Host(StandInServer server, string scene = null, string data = null)
    {
        Data = data ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        var info = new ProcessStartInfo("dotnet", "exec \"" + Path.Combine(AppContext.BaseDirectory, "host.dll") + "\" " + (scene ?? ""))
        { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
        info.Environment["GAME_SERVER"] = server.Url;
        info.Environment["GAME_DATA"] = Data;
        process = Process.Start(info);
        process.OutputDataReceived += (s, e) => { if (e.Data != null) incoming.Add(e.Data); };
        process.BeginOutputReadLine();
    }

    public void Send(string command) => process.StandardInput.WriteLine(command);

    /// <summary>Waits for a line matching the pattern, after the lines already read; gives it.</summary>
    public string Expect(string pattern, int seconds = 15)
    {
        var re = new Regex(pattern);
        var until = DateTime.Now.AddSeconds(seconds);
        while (DateTime.Now < until)
        {
            if (incoming.TryTake(out var line, 100))
            {
                Lines.Add(line);
                if (re.IsMatch(line)) return line;
            }
        }
        throw new Xunit.Sdk.XunitException("no line matching /" + pattern + "/ in:\n" + string.Join("\n", Lines));
    }

    /// <summary>Asks the host to show an object and gives the line that it prints.</summary>
    public string Show(string name)
    {
        Send("show " + name);
        return Expect(@"^\[show\] " + Regex.Escape(name) + ":");
    }

    /// <summary>Lets the frame loop run, then says whether a line matching the pattern came.</summary>
    public bool Saw(string pattern, int seconds = 1)
    {
        try { Expect(pattern, seconds); return true; } catch (Xunit.Sdk.XunitException) { return false; }
    }

    /// <summary>A fresh device logged in at Home: as the named player, or as a guest when no name is given.</summary>
    public static Host AtHome(StandInServer server, string name = null, string password = null)
    {
        var host = new Host(server);
        host.Expect(@"^\[scene\] Login");
        if (name == null) host.Send("click btnPlayAsGuest");
        else foreach (var command in new[] { "click btnLoginA", "type txtLoginUsername " + name, "type txtLoginPassword " + password, "click btnLogin" }) host.Send(command);
        host.Expect(@"^\[scene\] Home");
        return host;
    }

    /// <summary>A fresh device with a newly registered player (10000 chips) at Home.</summary>
    public static Host NewPlayer(StandInServer server, out string name)
    {
        name = "p" + Guid.NewGuid().ToString("N").Substring(0, 4);
        var host = new Host(server);
        host.Expect(@"^\[scene\] Login");
        host.Send("click btnRegister");
        host.Send("type txtCreateUsername " + name);
        host.Send("type txtCreatePassword pw");
        host.Send("type txtCreateEmail " + name + "@mail.example");
        host.Send("click btnCreateAccount");
        host.Expect(@"^\[scene\] Home");
        return host;
    }

    public void Dispose()
    {
        try { process.Kill(true); } catch (Exception) { }
    }
}
