// Shared set-up for the tests: each test boots the game through the player's own boot code into a
// fresh world and a fresh save folder, and drives it with the player's input lines.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestGame
{
    public const string Login = "UI Root/UI_Login";
    public const string Common = "UI Root/UI_Common";
    public const string Main = "UI Root/UI_Main";

    public static string NewDataDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "clawgame-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>Boots the game and waits through the intro.</summary>
    public static Player Boot(string server = null, string dataDir = null, float seconds = 8f)
    {
        Player p = new Player(server, dataDir ?? NewDataDir());
        p.Step(seconds);
        return p;
    }

    /// <summary>A new game: boot, choose a name on the create-user screen and read the dialogue through.</summary>
    public static Player NewPlayer(string name = "Tester", string server = null, string dataDir = null)
    {
        Player p = Boot(server, dataDir);
        p.Do("type \"" + Login + "/CreateUser/Input\" " + name);
        p.Do("click \"" + Login + "\" ClickConfirmName");
        p.Do("click \"" + Common + "\" OnConfirmWindowYes");
        ReadDialogue(p);
        p.Step(8f);
        return p;
    }

    /// <summary>A player past the tutorial missions 1-5, booted again into the town (made offline, so no
    /// request of the first game is still on its way when the second boots).</summary>
    public static Player Town(string server = null, string dataDir = null)
    {
        dataDir = dataDir ?? NewDataDir();
        NewPlayer("Tester", null, dataDir);
        for (ushort m = 1; m <= 5; m++) GameMain.Inst.GetMissionSaveData(m).SetState(1);
        GameMain.Inst.Save();
        return Boot(server, dataDir);
    }

    /// <summary>Taps the dialogue on until it closes.</summary>
    public static void ReadDialogue(Player p)
    {
        for (int i = 0; i < 40 && Active(Common + "/Dialog"); i++)
        {
            p.Do("click \"" + Common + "/Dialog\" OnBackClicked");
        }
    }

    /// <summary>The server stand-in on a free 127.0.0.1 port, serving the bundled tables; Url ends in "/".</summary>
    public static GameServer.Server StartServer(out string url)
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        url = "http://127.0.0.1:" + port + "/";
        return GameServer.Server.Start(port, Path.Combine(AppContext.BaseDirectory, "Resources", "json"));
    }

    public static string Label(string path) { return GameObject.Find(path).GetComponent<UILabel>().text; }

    public static bool Active(string path) { return GameObject.Find(path).activeSelf; }
}
