using System;
using System.IO;
using UnityEngine;

/// <summary>Each test starts on an empty engine and a new device (no PlayerPrefs yet, in a temporary folder).</summary>
static class TestWorld
{
    public static void Fresh()
    {
        // Destroying the last test's objects runs their OnDisable, which unsubscribes them from the
        // game's static events (Reset alone drops them without it).
        foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
            if (go.transform.parent == null) UnityEngine.Object.DestroyImmediate(go);
        StandInEngine.Reset();
        string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
        if (Directory.Exists(dir)) Directory.Delete(dir, true);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
    }

    /// <summary>Runs frames until done (a server answer arrives on its own thread), for at most 5 s.</summary>
    public static void Until(Func<bool> done)
    {
        for (var clock = System.Diagnostics.Stopwatch.StartNew(); !done() && clock.ElapsedMilliseconds < 5000; System.Threading.Thread.Sleep(2))
            StandInEngine.Frame();
    }
}
