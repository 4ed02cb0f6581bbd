using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text;
using GameServerStandIn;
using Xunit;

/// <summary>
/// Runs the program as a player does: the host (dotnet host) as a child process with the player's commands,
/// its own device id and data folder, against a server stand-in started here on a loopback port.
/// </summary>
public sealed class HostRun
{
    public readonly string Device, DataDir;
    readonly string serverUrl;

    public HostRun(GameServer server, string device = "device1") : this(server.Url, device) { }

    public HostRun(string serverUrl, string device = "device1")
    {
        this.serverUrl = serverUrl;
        Device = device;
        DataDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataDir);
    }

    /// <summary>A server with a fresh state.</summary>
    public static GameServer NewServer() { return GameServer.Start(0); }

    /// <summary>What the game sends after a match won against the bot.</summary>
    public const string Win = "Matches/storeMatchResult result=1&userScore=1&rivalScore=0&rivalID=-1";

    static readonly HttpClient http = new HttpClient();

    /// <summary>A registered device past the tutorial, after these server ops ("service/op form").</summary>
    public static HostRun Player(GameServer server, string device, params string[] ops)
    {
        Op(server, device, "Users/register alta_usuario=1&tipo_login=1&idioma=en");
        foreach (string op in ops) Op(server, device, op);
        HostRun run = new HostRun(server, device);
        run.SetPref("tutorial_started", 1);
        return run;
    }

    /// <summary>An op as the device sends it without a ticket; returns the answer.</summary>
    public static string Op(GameServer server, string device, string op)
    {
        string[] parts = op.Split(' ');
        var form = new StringContent("deviceuid=" + device + "&" + parts[1], Encoding.UTF8, "application/x-www-form-urlencoded");
        return http.PostAsync(server.Url + "services/" + parts[0], form).Result.Content.ReadAsStringAsync().Result;
    }

    /// <summary>Where the line stands in the output; fails when it is missing.</summary>
    public static int Index(string output, string line)
    {
        int i = output.IndexOf(line);
        Assert.True(i >= 0, "missing: " + line + "\n" + output);
        return i;
    }

    /// <summary>Starts the host with these commands (one a line) and leaves it running.</summary>
    public Process Start(params string[] commands)
    {
        string script = Path.Combine(DataDir, "script-" + Guid.NewGuid().ToString("N") + ".txt");
        File.WriteAllLines(script, commands);
        return Launch("--script", script);
    }

    /// <summary>Starts the host reading its commands from Send, so that two players act in turn while both run.</summary>
    public Process Open() { return Launch(); }

    Process Launch(params string[] more)
    {
        ProcessStartInfo start = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = more.Length == 0,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
            WorkingDirectory = DataDir
        };
        start.Environment["GAME_RANDOM_SEED"] = "1";
        foreach (string arg in new[] { typeof(Host).Assembly.Location, "--server", serverUrl, "--device", Device, "--data", DataDir })
            start.ArgumentList.Add(arg);
        foreach (string arg in more) start.ArgumentList.Add(arg);
        return Process.Start(start);
    }

    /// <summary>Runs these commands on a host started with Open and returns what they printed.</summary>
    public static string Send(Process host, params string[] commands)
    {
        foreach (string command in commands) host.StandardInput.WriteLine(command);
        host.StandardInput.WriteLine("show Time.time");   // its answer closes the output of these commands
        host.StandardInput.Flush();
        var output = new System.Text.StringBuilder();
        for (string line; (line = host.StandardOutput.ReadLine()) != null && !line.StartsWith("Time.time = ");) output.AppendLine(line);
        return output.ToString();
    }

    /// <summary>Ends a host started with Open and returns the rest of what it printed.</summary>
    public static string Quit(Process host)
    {
        host.StandardInput.Close();
        return Output(host);
    }

    /// <summary>Runs the host with these commands to its end and returns what it printed.</summary>
    public string Run(params string[] commands)
    {
        return Output(Start(commands));
    }

    public static string Output(Process process)
    {
        System.Threading.Tasks.Task<string> errors = process.StandardError.ReadToEndAsync();
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output + errors.Result;
    }

    /// <summary>A PlayerPrefs value this device's sessions stored (null if none).</summary>
    public string Pref(string key)
    {
        return System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(Path.Combine(DataDir, "playerprefs-" + Device + ".json")))[key]?.ToString();
    }

    /// <summary>Sets a PlayerPrefs int in this device's data folder, as an earlier session would have.</summary>
    public void SetPref(string key, int value)
    {
        string file = Path.Combine(DataDir, "playerprefs-" + Device + ".json");
        System.Text.Json.Nodes.JsonObject prefs = File.Exists(file)
            ? (System.Text.Json.Nodes.JsonObject)System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(file))
            : new System.Text.Json.Nodes.JsonObject();
        prefs[key] = value;
        File.WriteAllText(file, prefs.ToJsonString());
    }
}
