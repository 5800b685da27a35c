/*
 * Drives the login screen's account transfer and data repair through a Player, against a test game
 * server or with none, then checks the save and views that result. BootToInheritPanel is the
 * shared start: a Player on the given data directory goes through LoginTests.Updated, steps eight
 * frames and opens the transfer panel. Each test can therefore start from a new data directory or
 * an already updated one.
 */
using System.IO;
using UnityEngine;
using Xunit;
using static TestGame;

public class AccountTests
{
    const string Panel = TestGame.Login + "/InheritPanel";

    static Player BootToInheritPanel(string url, string dir)
    {
        Player p = new Player(url, dir);
        LoginTests.Updated(p);
        p.Step(8);
        p.Do("click \"" + TestGame.Login + "\" ShowInheritPanel \"" + TestGame.Login + "/CreateUser\"");
        return p;
    }

    [Fact]
    public void UploadedAccountTransfersIntoAFreshInstallAndBadInputGetsHints()
    {
        using (GameServer.Server server = TestGame.StartServer(out string url))
        {
            Player p = SocialTests.ServerTown(url);
            string uid = GameMain.saveData.UID.ToString(), pwd = GameMain.saveData.Pwd;
            int money = GameMain.saveData.Money;
            p = BootToInheritPanel(url, TestGame.NewDataDir());
            Assert.False(TestGame.Active(TestGame.Login + "/CreateUser"));
            // Each case is UID, password and expected hint id: a too short UID, an unknown one,
            // the right UID with a wrong password, then the real pair. The wrong password is
            // whichever of 111111 and 222222 differs from the real one.
            foreach (string[] c in new[] { new[] { "12345", pwd, "2080" }, new[] { "0000000001", pwd, "2165" }, new[] { uid, pwd == "111111" ? "222222" : "111111", "2166" }, new[] { uid, pwd, "2081" } })
            {
                p.Do("type \"" + Panel + "/InputUID\" " + c[0]);
                p.Do("type \"" + Panel + "/InputPwd\" " + c[1]);
                p.Do("click \"" + TestGame.Login + "\" GoInherit");
                // The expected text is string entry c[2] with %v replaced by Tester, the name the
                // transferred save is checked for below.
                string hint = S(uint.Parse(c[2])).Replace("%v", "Tester");
                SocialTests.Until(p, () => Hint() == hint);
            }
            p.Do("click \"" + TestGame.Common + "\" ClosCommonHint");
            Assert.True(GameMain.Inst.UIInst["UI_Main"].activeSelf);
            Assert.Equal("Tester", GameMain.saveData.PlayerName);
            Assert.Equal(money, GameMain.saveData.Money);
            Assert.Equal(uid, GameMain.saveData.UID.ToString());
        }
    }

    [Fact]
    public void CorruptedCachedTableFallsBackToBundledAndDataRepairDownloadsItAgain()
    {
        using (GameServer.Server server = TestGame.StartServer(out string url))
        {
            string dir = TestGame.NewDataDir(), cached = Path.Combine(dir, "string.bytes");
            LoginTests.Updated(new Player(url, dir));
            // Overwriting the downloaded table leaves a cached file that can't be read, yet the
            // title must still show the real string 2078 and not the text #2078.
            File.WriteAllText(cached, "broken");
            Player p = BootToInheritPanel(url, dir);
            Assert.Equal(S(2078), TestGame.Label(Panel + "/Title"));
            Assert.NotEqual("#2078", TestGame.Label(Panel + "/Title"));
            p.Do("click \"" + TestGame.Login + "\" DataRepair");
            LoginTests.Updated(p);
            Assert.Equal(LoginTests.Served("string"), File.ReadAllBytes(cached));
            Assert.True(TestGame.Active(TestGame.Login + "/CreateUser"));
            Assert.False(TestGame.Active(Panel));
        }
    }

    [Fact]
    public void AReplyThatIsNoSaveLeavesTheLocalSaveAlone()
    {
        TestGame.NewPlayer("Keeper");
        string saved = PlayerPrefs.GetString("PlayerSaveJ");
        // An empty reply must pass without an exception and a non-empty reply that is no save must
        // throw, and neither may change the stored PlayerSaveJ or the loaded name.
        UI_Login.Inst.OnInheritBack("");
        Assert.ThrowsAny<System.Exception>(() => UI_Login.Inst.OnInheritBack("Internal error"));
        Assert.Equal(saved, PlayerPrefs.GetString("PlayerSaveJ"));
        Assert.Equal("Keeper", GameMain.saveData.PlayerName);
    }

    [Fact]
    public void TransferTriedWithNoServerTakesTheLoadingFlowerDown()
    {
        Player p = TestGame.Boot();
        p.Do("click \"" + TestGame.Login + "\" ShowInheritPanel \"" + TestGame.Login + "/CreateUser\"");
        p.Do("type \"" + Panel + "/InputUID\" 0000000001");
        p.Do("type \"" + Panel + "/InputPwd\" 123456");
        p.Do("click \"" + TestGame.Login + "\" GoInherit");
        SocialTests.Until(p, () => !TestGame.Active(TestGame.Common + "/LoadingFlower"));
    }
}
