/*
 * Runs the login's table update against a local GameServer and checks what gets cached in the data
 * folder and recorded in GameMain.Inst.FileDatas. Updated is the shared wait: it returns once six
 * tables are listed in the update info and their downloads are done, matching the six Tables. One
 * test holds the server busy with a half-sent upload, showing that a slow download outlasting the
 * intro still ends on create-user.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;
using static TestGame;

public class LoginTests
{
    /// <summary>
    /// Six names, the same count Updated waits for in the update info; each is cached in the data
    /// folder as name.bytes.
    /// </summary>
    internal static readonly string[] Tables = { "item", "string", "dialogue", "stage", "mission", "effects" };
    const string Input = TestGame.Login + "/CreateUser/Input";

    /// <summary>Waits for the server's update info and the downloads it starts.</summary>
    internal static void Updated(Player p)
    {
        SocialTests.Until(p, () => UI_Login.fileLoader.updateInfo.Datas.Count == 6 && UI_Login.fileLoader.DownCompelete);
    }

    internal static byte[] Served(string table)
    {
        // The tables shipped beside the tests, which the test server serves unless it is started
        // with other data.
        return File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Resources", "json", table + ".bytes"));
    }

    [Fact]
    public void FirstBootDownloadsAndCachesTablesNextBootLoadsTheCache()
    {
        using (GameServer.Server server = TestGame.StartServer(out string url))
        {
            string dir = TestGame.NewDataDir();
            Updated(new Player(url, dir));
            // Each cached table is byte for byte what was served.
            foreach (string t in Tables) Assert.Equal(Served(t), File.ReadAllBytes(Path.Combine(dir, t + ".bytes")));
            DateTime[] written = Tables.Select(t => File.GetLastWriteTimeUtc(Path.Combine(dir, t + ".bytes"))).ToArray();
            Player p = new Player(url, dir);
            Updated(p);
            // On the second boot every recorded version equals the server's, and the write times
            // below are unchanged, so nothing was downloaded again.
            foreach (UpdateFileInfo info in UI_Login.fileLoader.updateInfo.Datas) Assert.Equal(info.VersionNum, GameMain.Inst.FileDatas[info.FileName].VersionNum);
            Assert.Equal(written, Tables.Select(t => File.GetLastWriteTimeUtc(Path.Combine(dir, t + ".bytes"))));
            p.Step(8);
            Assert.True(TestGame.Active(TestGame.Login + "/CreateUser"));
            Assert.Equal(S(2013), TestGame.Label(Input + "/Label"));
        }
    }

    [Fact]
    public void ATableThatFailsToDownloadIsNeitherCachedNorRecordedAndTheBundledOneIsUsed()
    {
        string served = TestGame.NewDataDir();
        foreach (string t in Tables) File.Copy(Path.Combine(AppContext.BaseDirectory, "Resources", "json", t + ".bytes"), Path.Combine(served, t + ".bytes"));
        // Only item.bytes is replaced by an HTML error body, so one table's download gives
        // unreadable content.
        File.WriteAllText(Path.Combine(served, "item.bytes"), "<html>503 Service Unavailable</html>");
        using (TestGame.StartServer(out string url, data: served))
        {
            string dir = TestGame.NewDataDir();
            Updated(new Player(url, dir));
            Assert.False(File.Exists(Path.Combine(dir, "item.bytes")));
            Assert.False(GameMain.Inst.FileDatas.ContainsKey("item"));
            Assert.True(GameMain.Inst.FileDatas.ContainsKey("string"));
            // Item data is still found, loaded from the bundled table.
            Assert.NotNull(DataTableManager.GetItemData(3001));
        }
    }

    [Fact]
    public void OneOutdatedTableDownloadOutlastingTheIntroFadeInStillReachesCreateUser()
    {
        using (GameServer.Server server = TestGame.StartServer(out string url))
        {
            string dir = TestGame.NewDataDir();
            Updated(new Player(url, dir));
            // Lowering the saved item version by one and saving makes the next boot see that one
            // table as out of date.
            GameMain.Inst.FileDatas["item"].VersionNum--;
            GameMain.Inst.Save();
            Player p = new Player(url, dir);
            Thread.Sleep(2000); // the update info comes back
            using (TcpClient busy = new TcpClient("127.0.0.1", new Uri(url).Port))
            {
                // an upload whose body is slow to come holds the one-at-a-time server, so the item table waits
                busy.GetStream().Write(Encoding.ASCII.GetBytes("POST /Insert HTTP/1.1\r\nHost: 127.0.0.1\r\nContent-Length: 2\r\n\r\n{"));
                // Gives the server time to take the partial request before the game asks for the
                // table.
                Thread.Sleep(200);
                p.Step(3);
                // Three seconds in, the item download is still waiting.
                Assert.False(UI_Login.fileLoader.DownCompelete);
                // The last body byte completes the upload and frees the server for the item table.
                busy.GetStream().Write(Encoding.ASCII.GetBytes("}"));
                Updated(p);
            }
            p.Step(10);
            // Ten more seconds end on the create-user screen despite the late download.
            Assert.True(TestGame.Active(TestGame.Login + "/CreateUser"));
        }
    }

    [Fact]
    public void CreatePlayerInChosenLanguageGetsNameClawAndMoney()
    {
        Player p = TestGame.Boot();
        string english = TestGame.Label(Input + "/Label");
        // Language button 1 sets LanguageSet to 1 and re-reads the input hint in that language.
        p.Do("click \"" + TestGame.Login + "\" ClickLanBt \"" + TestGame.Login + "/CreateUser/Lan/1\"");
        Assert.Equal(1, GameMain.saveData.LanguageSet);
        Assert.Equal(S(2013), TestGame.Label(Input + "/Label"));
        Assert.NotEqual(english, TestGame.Label(Input + "/Label"));
        p.Do("type \"" + Input + "\" Alice");
        p.Do("click \"" + TestGame.Login + "\" ClickConfirmName");
        // The confirm text starts with the typed name in a yellow colour tag.
        Assert.StartsWith("[FFFF00]Alice[-]", Confirm());
        Yes(p);
        // Read back from the saved file, not the live save: the name, 10 coins and an equipped
        // claw whose bag item is 3001.
        PlayerSaveData saved = SaveLoadData.LoadDataJ();
        Assert.Equal("Alice", saved.PlayerName);
        Assert.Equal(10, saved.Money);
        Assert.Equal(3001, GameMain.Inst.ItemPack[saved.Equip_Calw].Id);
    }

    [Fact]
    public void EmptyNameOrForbiddenCharactersAreRefused()
    {
        Player p = TestGame.Boot();
        // @"a\nb" holds a backslash and an n, not a newline; the empty name gets S(2013), all the
        // others S(2015).
        foreach (string name in new[] { "", "a'b", @"a\b", "a;b", "a*b", "a,b", @"a\nb" })
        {
            p.Do("type \"" + Input + "\" " + name);
            p.Do("click \"" + TestGame.Login + "\" ClickConfirmName");
            Assert.Equal(S(name == "" ? 2013u : 2015u), Hint());
        }
        // No name got as far as the confirm window, and the save keeps an empty name.
        Assert.Equal("", Confirm());
        Assert.Equal("", GameMain.saveData.PlayerName);
    }
}
