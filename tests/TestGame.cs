// Shared set-up for the tests: each test boots the game through the player's own boot code into a
// fresh world and a fresh save folder, and drives it with the player's input lines.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestGame
{
    public static string NewDataDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "clawgame-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>Boots a new game and waits through the intro.</summary>
    public static Player Boot(string server = null, string dataDir = null, float seconds = 8f)
    {
        Player p = new Player(server, dataDir ?? NewDataDir());
        p.Step(seconds);
        return p;
    }

    public static string Label(string path) { return GameObject.Find(path).GetComponent<UILabel>().text; }

    public static bool Active(string path) { return GameObject.Find(path).activeSelf; }
}
