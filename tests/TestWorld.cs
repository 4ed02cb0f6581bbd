using System;
using System.IO;
using UnityEngine;

/// <summary>Each test starts on an empty engine and a new device (no PlayerPrefs yet, in a temporary folder).</summary>
static class TestWorld
{
    public static void Fresh()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
        if (Directory.Exists(dir)) Directory.Delete(dir, true);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
        StandInEngine.Reset();
    }
}
