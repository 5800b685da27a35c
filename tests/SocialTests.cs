/*
 * Covers the help, daily reward, message board and ranking screens, mostly against a local server
 * from TestGame.StartServer. Until polls a condition while stepping frames in real time, because
 * replies arrive asynchronously. ServerTown builds a town offline, then boots it against the
 * server and waits until the upload leaves a six-character password. Some tests call reply
 * handlers such as LoginCheckBack and ShowRank directly with set replies.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;
using static TestGame;

public class SocialTests
{
    // Runs frames while real time passes, so the server stand-in's replies arrive.
    internal static void Until(Player p, Func<bool> done, int ms = 8000)
    {
        Stopwatch clock = Stopwatch.StartNew();
        // Sleeps 10 ms between zero-length frames, up to ms (8 s by default), and the final assert
        // fails the test if the condition never held.
        while (!done() && clock.ElapsedMilliseconds < ms) { Thread.Sleep(10); p.Step(0); }
        Assert.True(done());
    }

    // The tutorial is played without the server: a reply lost to a world reset could leave the server a password the save lacks.
    public static Player ServerTown(string url)
    {
        string dir = TestGame.NewDataDir();
        // The town is built in dir with no URL, then Boot reopens the same dir with the server.
        TestGame.Town(null, dir);
        Player p = TestGame.Boot(url, dir);
        Until(p, () => GameMain.saveData.Pwd.Length == 6); // the game uploads on entering the town
        return p;
    }

    /// <summary>
    /// Targets a grid cell by its name under a screen, and that screen takes the tap.
    /// </summary>
    static void Tap(Player p, string screen, string cell) { TapAt(p, screen + "/_grid/" + cell, screen); }

    [Fact]
    public void HelpListsEntriesShowsHintOpensUrlAndDailyReward()
    {
        Player p = TestGame.Town();
        p.Do("click \"" + TestGame.Main + "\" CliclFelis");
        TestGame.ReadDialogue(p);
        string help = "UI Root/UI_Help";
        // Each help entry of effect group 255 is a grid cell named by its ID and labelled
        // S(ParmA).
        foreach (EffectData e in DataTableManager.GetEffectGroup(255))
            Assert.Equal(S(e.ParmA), TestGame.Label(help + "/_grid/" + e.ID + "/Label"));
        Tap(p, help, "65001");
        Assert.Equal(S(60411), Hint());
        string opened = null;
        Action<string> onUrl = u => opened = u;
        // Entry 65004 opens a URL after Yes, and the handler captures it to compare with S(60421).
        EngineHost.UrlOpened += onUrl;
        Tap(p, help, "65004");
        Yes(p);
        EngineHost.UrlOpened -= onUrl;
        Assert.Equal(S(60421), opened);
        int money = GameMain.saveData.Money;
        // Entry 65005 replaces help with the day reward screen, and closing it from there pays
        // nothing.
        Tap(p, help, "65005");
        Assert.True(TestGame.Active("UI Root/UI_DayReward/Panel"));
        Assert.False(GameMain.Inst.UIInst.ContainsKey("UI_Help"));
        p.Do("click \"UI Root/UI_DayReward\" Close");
        Assert.Equal(money, GameMain.saveData.Money);
    }

    [Fact]
    public void DailyRewardOpensOnceOnANewLoginDayAndGrantsTheDaysReward()
    {
        string url;
        using (TestGame.StartServer(out url))
        {
            Player p = ServerTown(url);
            // The first login on the server opens the reward with login_days at 1, and closing it
            // pays 100.
            Until(p, () => GameMain.Inst.UIInst.ContainsKey("UI_DayReward"));
            Assert.Equal(1, GameMain.saveData.login_days);
            Assert.Equal(S(2188), TestGame.Label("UI Root/UI_DayReward/_grid/Child0/Day"));
            int money = GameMain.saveData.Money;
            p.Do("click \"UI Root/UI_DayReward\" Close");
            Assert.Equal(money + 100, GameMain.saveData.Money);
            string days = null;
            // Keeps the first log message equal to "1" after menu 2 is reopened. One second later,
            // the reward must still be closed on the same day.
            Action<string, string, LogType> onLog = (m, s, t) => days = days ?? (m == "1" ? m : null);
            EngineHost.Logged += onLog;
            Menu(p, 2);
            Until(p, () => days != null);
            EngineHost.Logged -= onLog;
            p.Step(1);
            Assert.False(GameMain.Inst.UIInst.ContainsKey("UI_DayReward"));
        }
    }

    [Fact]
    public void DayRewardBoxRollsItsGroupAndOnlyALaterDayOpensIt()
    {
        Player p = TestGame.Town();
        // A reply of "3" opens the reward directly. Item 611 never stays in the pack; it yields
        // either 100 Money or a 2604.
        UI_DayReward.LoginCheckBack("3");
        int money = GameMain.saveData.Money;
        p.Do("click \"UI Root/UI_DayReward\" Close");
        Assert.DoesNotContain(GameMain.Inst.ItemPack.Values, i => i.Id == 611);
        Assert.True(GameMain.saveData.Money == money + 100 || GameMain.Inst.ItemPack.Values.Any(i => i.Id == 2604));
        // A reply of -1, day 3 again, or a non-number each leaves the screen closed and login_days
        // at 3.
        foreach (string reply in new[] { "-1", "3", "x" })
        {
            UI_DayReward.LoginCheckBack(reply);
            Assert.False(GameMain.Inst.UIInst.ContainsKey("UI_DayReward"));
        }
        Assert.Equal(3, GameMain.saveData.login_days);
    }

    [Fact]
    public void PostedMessageShowsOnTheBoardAndAnEmptyOneGetsItsHint()
    {
        string url;
        using (TestGame.StartServer(out url))
        {
            Player p = ServerTown(url);
            p.Do("click \"" + TestGame.Main + "\" ShowPost");
            Until(p, () => UI_Post.Inst != null && !TestGame.Active("UI Root/UI_Post/Panel/Loading"));
            string post = "UI Root/UI_Post";
            // An empty send gives 2095. Hello is then awaited in the first row as name: text.
            p.Do("click \"" + post + "\" ClickSend \"" + post + "/_input/Send\"");
            Assert.Equal(S(2095), Hint());
            p.Do("type \"" + post + "/_input\" Hello");
            p.Do("click \"" + post + "\" ClickSend \"" + post + "/_input/Send\"");
            Until(p, () => UI_Post.Inst._Items[0].gameObject.activeSelf && UI_Post.Inst._Items[0]._Content.text == "Tester: Hello");
        }
    }

    [Fact]
    public void BoardRefusesBadCharactersLongTextRepeatsAndQuickResends()
    {
        string url;
        using (TestGame.StartServer(out url))
        {
            Player p = ServerTown(url);
            p.Do("click \"" + TestGame.Main + "\" ShowPost");
            Until(p, () => UI_Post.Inst != null);
            UI_Post post = UI_Post.Inst;
            post._input.value = "Hi";
            post.ClickSend(post.gameObject);
            Until(p, () => post._input.value == string.Empty);
            // After Hi is sent, each case fails with its hint: a ; character gives 2096, 65
            // characters give 2097, repeating Hi gives 2098, and sending again too soon gives
            // 2100.
            foreach (var c in new[] { Tuple.Create("a;b", 2096u), Tuple.Create(new string('a', 65), 2097u), Tuple.Create("Hi", 2098u), Tuple.Create("Yo", 2100u) })
            {
                post._input.value = c.Item1;
                post.ClickSend(post.gameObject);
                Assert.Equal(S(c.Item2), Hint());
            }
        }
    }

    [Fact]
    public void RankingListsTheUploadedPlayersOfTwoGames()
    {
        string url;
        using (TestGame.StartServer(out url))
        {
            // Two games upload in turn to one server, the second renamed Second, and the ranking
            // must list both.
            SettingsTests.Upload(ServerTown(url));
            Player p = ServerTown(url);
            Menu(p, 4);
            p.Do("type \"UI Root/UI_Settings/Panel/Name/Input\" Second");
            p.Do("click \"UI Root/UI_Settings\" OnChangeName");
            SettingsTests.Upload(p);
            p.Do("click \"" + TestGame.Main + "\" ClickRank");
            Until(p, () => UI_Town.Inst != null && TestGame.Active("UI Root/UI_Town"));
            RankingItems[] rows = UI_Town.Inst.rankItems.Where(r => r.IsActive).ToArray();
            Assert.Equal(new[] { "Second", "Tester" }, rows.Select(r => r._name.text).OrderBy(n => n));
            RankingItems me = rows.Single(r => r._name.text == "Second");
            // The self number is S(2149) followed by the row number text from its fourth character
            // on.
            Assert.Equal(S(2149) + me._no.text.Substring(3), UI_Town.Inst._Self._no.text);
        }
    }

    [Fact]
    public void NoRankingOrAnEmptyOneShowsItsText()
    {
        // A reply of 7 and an empty RankList both show 2087, with the list hidden and 2148 as the
        // self number.
        foreach (string reply in new[] { "7", "{\"RankList\":[]}" })
        {
            TestGame.Town();
            GameMain.Inst.ShowUISingle(UIMember.UI_Town);
            UI_Town.Inst.ShowRank(reply);
            Assert.Equal(S(2087), TestGame.Label("UI Root/UI_Town/Rank/Text"));
            Assert.True(TestGame.Active("UI Root/UI_Town/Rank/Text"));
            Assert.False(TestGame.Active("UI Root/UI_Town/Rank/Scroll View"));
            Assert.Equal(S(2148), UI_Town.Inst._Self._no.text);
        }
    }
}
