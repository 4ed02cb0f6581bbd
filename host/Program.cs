// The start: does Unity's part for the game's scripts. It starts the server stand-in (or uses --server),
// sets the engine's settings, registers the scene builders and the Resources prefabs, loads the first scene
// "Loading" and then runs the player's commands, one a line, from standard input or --script FILE.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using GameServerStandIn;

public static class Host
{
    /// <summary>The server stand-in's base URL ("http://127.0.0.1:PORT/"); the Services fields point at it.</summary>
    public static string ServerUrl;

    /// <summary>The server stand-in started here (null with --server).</summary>
    static GameServer server;

    /// <summary>
    /// The game's time runs simulated (a "wait 600" takes a moment): the server stand-in's clock is moved on
    /// by the same game time, so box and free-box countdowns end on both sides together.
    /// </summary>
    public static void AdvanceServerClock(float seconds)
    {
        if (server != null) server.AdvanceClock(seconds);
        else
        {
            try { http.GetStringAsync(ServerUrl.TrimEnd('/') + "/clock?advance=" + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture)).Wait(); }
            catch (Exception) { }
        }
    }

    static readonly System.Net.Http.HttpClient http = new System.Net.Http.HttpClient();

    const string Usage = "options: [--server URL] [--device ID] [--data DIR] [--script FILE] [--fb-id ID] [--fb-name NAME] [--fb-email EMAIL]";

    static int Main(string[] args)
    {
        string device = "device1", data = null, script = null;
        for (int i = 0; i < args.Length; i++)
        {
            string value = i + 1 < args.Length ? args[i + 1] : null;
            switch (args[i])
            {
                case "--server": ServerUrl = value; break;
                case "--device": device = value; break;
                case "--data": data = value; break;
                case "--script": script = value; break;
                case "--fb-id": Environment.SetEnvironmentVariable("GAME_FB_ID", value); break;
                case "--fb-name": Environment.SetEnvironmentVariable("GAME_FB_NAME", value); break;
                case "--fb-email": Environment.SetEnvironmentVariable("GAME_FB_EMAIL", value); break;
                default: Console.Error.WriteLine(Usage); return 2;
            }
            i++;
        }

        // The engine reads its settings from the environment.
        Environment.SetEnvironmentVariable("GAME_DEVICE_ID", device);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.GetFullPath(data ?? Path.Combine("data", device)));
        if (Environment.GetEnvironmentVariable("GAME_RESOURCES_DIR") == null)
            Environment.SetEnvironmentVariable("GAME_RESOURCES_DIR", Path.Combine(AppContext.BaseDirectory, "Resources"));
        // GAME_PHOTON_RELAY ("127.0.0.1:PORT"): GameServer.Start sets it for the server it starts; a server
        // given with --server tells it.

        if (ServerUrl == null)
        {
            // The server started here keeps its players in the data folder, so a second launch is a returning player.
            Directory.CreateDirectory("data");
            server = GameServer.Start(0, Path.GetFullPath(Path.Combine("data", "server-state.json")));
            ServerUrl = server.Url;
        }
        else if (Environment.GetEnvironmentVariable("GAME_PHOTON_RELAY") == null)
        {
            try { Environment.SetEnvironmentVariable("GAME_PHOTON_RELAY", new System.Net.Http.HttpClient().GetStringAsync(ServerUrl.TrimEnd('/') + "/relay").Result); }
            catch (Exception) { Console.WriteLine("No Photon relay at " + ServerUrl); }
        }
        Console.WriteLine("Server: " + ServerUrl);
        // The Facebook stand-in's profile pictures are served by the server stand-in.
        if (Environment.GetEnvironmentVariable("GAME_FB_PICTURE_URL") == null)
            Environment.SetEnvironmentVariable("GAME_FB_PICTURE_URL", ServerUrl.TrimEnd('/') + "/picture/");
        // Tapjoy's server credits the offer wall's coins to the game's server (its currency callback).
        if (Environment.GetEnvironmentVariable("GAME_TAPJOY_CALLBACK") == null)
            Environment.SetEnvironmentVariable("GAME_TAPJOY_CALLBACK", ServerUrl.TrimEnd('/') + "/tapjoy");

        using (TextReader input = script != null ? new StreamReader(script) : Console.In)
        {
            Start();
            new Commands().Run(input);
        }
        server?.Stop();
        return 0;
    }

    /// <summary>Registers the scenes and the Resources prefabs, then loads "Loading" as Unity does at launch.</summary>
    public static void Start()
    {
        StandInEngine.RegisterScene("Loading", LoadingScene.Build);
        StandInEngine.RegisterScene("Register", RegisterScene.Build);
        StandInEngine.RegisterScene("Home", HomeScene.Build);
        StandInEngine.RegisterScene("Tutorial", TutorialScene.Build);
        StandInEngine.RegisterScene("LoadingScreen", LoadingScreenScene.Build);
        StandInEngine.RegisterScene("Game", GameScene.Build);
        StandInEngine.RegisterScene("ReplayPlayer", ReplayPlayerScene.Build);
        Prefabs.Register();
        SceneManager.LoadScene("Loading");
    }
}
