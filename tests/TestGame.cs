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
        Yes(p);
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

    /// <summary>The first line of a dialogue group, as the dialogue box shows it.</summary>
    public static string First(ushort group) { return S(DataTableManager.GetDialogueGroup(group)[0].ContentID); }

    /// <summary>Unlocks the NPCs' houses at level 1.</summary>
    public static void Unlock(params ushort[] npcs) { foreach (ushort n in npcs) GameMain.Inst.GetNpcLv(n).v1 = 1; }

    /// <summary>Puts amount of item id in the bag.</summary>
    public static void Give(ushort id, ushort amount) { ItemManager.AddItem(ItemManager.CreateItem(id, amount)); }

    /// <summary>Taps the Add button of a town scene's locked house and reads the dialogue through.</summary>
    public static void AddButton(Player p, string scene)
    {
        p.Do("click \"" + Main + "\" ClickAdd \"" + Main + "/Scroll View/Grid/" + scene + "\"");
        ReadDialogue(p);
    }

    /// <summary>The server stand-in on a free 127.0.0.1 port, serving the bundled tables (or those in data); Url ends in "/".</summary>
    public static GameServer.Server StartServer(out string url, int build = 0, string store = null, string data = null)
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        url = "http://127.0.0.1:" + port + "/";
        return GameServer.Server.Start(port, data ?? Path.Combine(AppContext.BaseDirectory, "Resources", "json"), build, store);
    }

    public static string Label(string path) { return GameObject.Find(path).GetComponent<UILabel>().text; }

    public static bool Active(string path) { return GameObject.Find(path).activeSelf; }

    /// <summary>A text from the string table.</summary>
    public static string S(uint id) { return DataTableManager.GetTableString(id); }

    /// <summary>The common hint's text.</summary>
    public static string Hint() { return Label(Common + "/CommonHint/Sprite/Label"); }

    /// <summary>The floating hint's text.</summary>
    public static string FloatHint() { return Label(Common + "/FloatHint/Sprite/Label"); }

    /// <summary>The confirm window's question.</summary>
    public static string Confirm() { return Label(Common + "/ConfirmWindow/Label"); }

    /// <summary>Answers the confirm window yes.</summary>
    public static void Yes(Player p) { p.Do("click \"" + Common + "\" OnConfirmWindowYes"); }

    /// <summary>Answers the confirm window no.</summary>
    public static void No(Player p) { p.Do("click \"" + Common + "\" OnConfirmWindowNo"); }

    /// <summary>Taps menu button n (0 status, 1 bag, 2 town, 4 settings).</summary>
    public static void Menu(Player p, int n) { p.Do("click \"" + Common + "\" ClickMenus \"" + Common + "/Menus/Grid/" + n + "\""); }

    /// <summary>A point as the press and move lines take it: "x y" in the invariant culture.</summary>
    public static string At(float x, float y) { return FormattableString.Invariant($"{x} {y}"); }

    /// <summary>Taps a list cell: the pointer down at the cell, the screen's handler (it reads the pointer), the pointer up.</summary>
    public static void TapAt(Player p, Vector3 at, string screen, string handler = "OnPanelClick")
    {
        p.Do("press " + At(at.x, at.y));
        p.Do("click \"" + screen + "\" " + handler);
        p.Do("release");
    }

    /// <summary>Taps the list cell at path cell: pressed on it, the screen's panel handler, released.</summary>
    public static void TapAt(Player p, string cell, string screen)
    {
        p.Do("press \"" + cell + "\"");
        p.Do("click \"" + screen + "\" OnPanelClick");
        p.Do("release");
    }
}
