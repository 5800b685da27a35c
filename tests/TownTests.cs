/*
 * Walks the town screen: the info panel, moving between scenes by arrow key and drag, the houses
 * each scene shows for the unlocked NPCs, an NPC event marker, the update notice from a newer
 * server build, and collecting and upgrading house rent. Rent tests age a house by moving its
 * saved Ticks into the past with HouseAged, then open the house or the town so the screen shows
 * the coins earned since. Center reads the scene UI_Main takes as centred, which is null when the
 * scroll view sits between scenes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static TestGame;

public class TownTests
{
    internal const string M = TestGame.Main, G = M + "/Scroll View/Grid", C = TestGame.Common;

    static string Center() { return UI_Main.Inst.GetCenterScene().name; }

    [Fact]
    public void InfoPanelAndArrowKeysWalkTheOpenScenes()
    {
        Player p = TestGame.Town();
        Assert.True(TestGame.Active(M + "/Status/Info/Tag/Edit"));
        Assert.Equal("Tester", TestGame.Label(M + "/Status/Info/Name"));
        // The balance is shown with an x prefix and thousands separators.
        Assert.Equal("x" + GameMain.saveData.Money.ToString("N0"), TestGame.Label(M + "/Status/Info/Money/Label"));
        p.Do("click \"" + M + "\" ClickInfo");
        Assert.False(TestGame.Active(M + "/Status/Info/Tag/Edit"));
        // A fresh town opens on Scene0.
        Assert.Equal("Scene0", Center());
        var seen = new List<string>();
        // The right arrow moves through the open scenes in the order 3, 1, 2 and then stays on
        // Scene2, where the right arrow sprite is emptied.
        for (int i = 0; i < 5; i++) { p.Do("key RightArrow"); seen.Add(Center()); }
        Assert.Equal(new[] { "Scene3", "Scene1", "Scene2", "Scene2", "Scene2" }, seen);
        Assert.Equal("", GameObject.Find(M + "/Status/Arrows/Right/Sprite").GetComponent<UISprite>().spriteName);
        p.Do("key LeftArrow");
        Assert.Equal("Scene1", Center());
        Assert.Equal("icon_101", GameObject.Find(M + "/Status/Arrows/Right/Sprite").GetComponent<UISprite>().spriteName);
        // These are drags from the home house: a move of 100 right and 400 up leaves the centre on
        // Scene1, and a move of 100 right alone goes back to Scene3.
        Vector3 at = GameObject.Find(G + "/Scene3/House/Player_lv1").transform.position;
        p.Do("press \"" + G + "/Scene3/House/Player_lv1\"");
        p.Do("move " + At(at.x + 100, at.y + 400));
        p.Do("release");
        Assert.Equal("Scene1", Center());
        p.Do("press \"" + G + "/Scene3/House/Player_lv1\"");
        p.Do("move " + At(at.x + 100, at.y));
        p.Do("release");
        Assert.Equal("Scene3", Center());
        Assert.False(TestGame.Active(G + "/Scene2"));

        // With no scene centred, the arrow keys must not throw; exceptions are caught through
        // EngineHost.Logged.
        GameObject.Find(M + "/Scroll View").transform.localPosition += new Vector3(100, 0, 0); // halfway between scenes
        Assert.Null(UI_Main.Inst.GetCenterScene());
        var errors = new List<string>();
        Action<string, string, LogType> onLog = (m, st, t) => { if (t == LogType.Exception) errors.Add(m); };
        EngineHost.Logged += onLog;
        p.Do("key RightArrow");
        p.Do("key LeftArrow");
        EngineHost.Logged -= onLog;
        Assert.Empty(errors);
    }

    [Fact]
    public void TownOpensElevenScenesWithTheUnlockedHouses()
    {
        string dir = TestGame.NewDataDir();
        // The town is built, the NPCs are unlocked and saved, and the game boots again on the same
        // folder, so the scenes come from the saved levels.
        TestGame.Town(null, dir);
        Unlock(202, 203, 204, 205, 206, 207, 209, 210, 211);
        // NPC 202 at level 5 shows the Otter_lv2 model.
        GameMain.Inst.GetNpcLv(202).v1 = 5;
        GameMain.Inst.Save();
        Player p = TestGame.Boot(null, dir);
        // Index i of both arrays is Scene i; Scene3 is the player's home, has NpcID 0 and is
        // exempt from the Add check.
        string[] houses = { "", "Otter_lv2", "Sify_lv1", "Player_lv1", "Eli_1", "Bell_1", "Poet", "Agani", "Aji", "Tsi", "Takeit" };
        ushort[] ids = { 0, 202, 203, 0, 204, 205, 206, 207, 209, 210, 211 };
        for (int i = 1; i <= 10; i++)
        {
            Assert.True(TestGame.Active(G + "/Scene" + i));
            if (i != 3) Assert.False(TestGame.Active(G + "/Scene" + i + "/Add"));
            Transform house = GameObject.Find(G + "/Scene" + i + "/House").transform;
            Assert.Equal(houses[i], house.GetChild(0).name);
            Assert.Equal(ids[i], house.GetChild(0).GetComponent<ShopProcess>().NpcID);
        }
        // NPC 208 was never unlocked here but reads level 1 after the boot.
        Assert.Equal(1, GameMain.Inst.GetNpcLv(208).v1);
        for (int i = 0; i < 10; i++) p.Do("key RightArrow");
        Assert.Equal("Scene10", Center());
    }

    [Fact]
    public void TopOtterLevelRaisesAnEventMarkerThatOpensItsEvent()
    {
        Player p = TestGame.Town();
        Unlock(202, 203);
        // Level 9 with 5000 coins lets the upgrade go through; afterwards v2 is 1 and the house
        // model is Otter_lv3.
        GameMain.Inst.GetNpcLv(202).v1 = 9;
        GameMain.saveData.Money = 5000;
        Menu(p, 2);
        p.Do("click \"" + G + "/Scene1/House/Otter_lv2\" ClickOtter");
        TestGame.ReadDialogue(p);
        p.Do("click \"UI Root/UI_Shops\" ClickUpgrade");
        Yes(p);
        TestGame.ReadDialogue(p);
        Assert.Equal(1, GameMain.Inst.GetNpcLv(202).v2);
        Transform ev = UI_Main.Inst._EventMsg;
        // The marker's visibility follows the centred scene: it is hidden after three moves right
        // and shown after one step back.
        for (int i = 0; i < 3; i++) p.Do("key RightArrow");
        Assert.False(ev.gameObject.activeSelf);
        p.Do("key LeftArrow");
        Assert.True(ev.gameObject.activeSelf);
        Assert.Equal("Otter_lv3", ev.parent.name);
        Assert.Equal((ushort)202, ev.GetComponent<CheckSpecialEvents>().NpcID);
        // Opening the event advances v2 to 2 and hides the marker.
        p.Do("click \"" + G + "/Scene1/House/Otter_lv3/Event\" ClickEvent");
        Assert.True(TestGame.Active("UI Root/UI_Events"));
        Assert.Equal(2, GameMain.Inst.GetNpcLv(202).v2);
        Assert.False(ev.gameObject.activeSelf);
    }

    [Fact]
    public void NewerServerBuildShowsTheUpdateNoticeThatOpensTheStore()
    {
        using GameServer.Server server = TestGame.StartServer(out string url, 2, "https://store.example/claw");
        // The server started above reports build 2 and a store link and is disposed when the
        // method ends; ServerTown boots a town that talks to it.
        Player p = SocialTests.ServerTown(url);
        string opened = null;
        Action<string> onUrl = u => opened = u;
        EngineHost.UrlOpened += onUrl;
        Menu(p, 2);
        Assert.True(TestGame.Active(C + "/UpdateInfo"));
        Assert.Equal(S(2134), TestGame.Label(C + "/UpdateInfo/Version"));
        p.Do("click \"" + C + "\" GoUpdate");
        // The confirm text starts with the store link and a newline, and yes opens the link
        // through the engine's URL hook.
        Assert.StartsWith("https://store.example/claw\n", Confirm());
        Yes(p);
        EngineHost.UrlOpened -= onUrl;
        Assert.Equal("https://store.example/claw", opened);
        p.Do("click \"" + C + "\" GoUpdate");
        // Answering no still closes the notice, and opening the town again does not bring it back.
        No(p);
        Assert.False(TestGame.Active(C + "/UpdateInfo"));
        Menu(p, 2);
        Assert.False(TestGame.Active(C + "/UpdateInfo"));
    }

    const string Coin = M + "/Scroll View/GetCoin";

    /// <summary>
    /// Moves the house's saved time back by the given minutes and empties its coins, so the next
    /// refresh counts rent for that span.
    /// </summary>
    static HouseSave HouseAged(ushort id, double minutes)
    {
        HouseSave hs = GameMain.Inst.GetHouseSaveData(id);
        hs.Ticks = DateTime.Now.AddMinutes(-minutes).Ticks;
        hs.Cur_Coin = 0;
        return hs;
    }

    static void OpenHouse(Player p) { p.Do("click \"" + G + "/Scene3/House/Player_lv1\" ClickHome"); }

    [Fact]
    public void HouseRentIsCollectedAfterTimePassesAndUpgradesCostMoney()
    {
        Player p = TestGame.Town();
        HouseSave hs = HouseAged(2001, 10.5);
        int money = GameMain.saveData.Money;
        OpenHouse(p);
        // 10.5 minutes give 10 coins of a cap of 25, so the part minute is dropped.
        Assert.Equal("10/25", TestGame.Label(Coin + "/_amount"));
        p.Do("click \"" + Coin + "\" ClickGet");
        Assert.Equal(money + 10, GameMain.saveData.Money);
        Assert.Equal("0/25", TestGame.Label(Coin + "/_amount"));
        // Collecting with nothing stored floats S(2020).
        p.Do("click \"" + Coin + "\" ClickGet");
        Assert.Equal(S(2020), FloatHint());
        // 600 minutes would give far more than the cap, so the count stops at 25 and the timer
        // shows --:--.
        HouseAged(2001, 600);
        OpenHouse(p);
        OpenHouse(p);
        Assert.Equal("25/25", TestGame.Label(Coin + "/_amount"));
        Assert.Equal("--:--", TestGame.Label(Coin + "/_time"));
        // 29 coins is one short of the 30 the upgrade costs (1000 to 970 below).
        GameMain.saveData.Money = 29;
        p.Do("click \"" + Coin + "\" ClickUpgrade");
        Yes(p);
        Assert.Equal(S(2003), Hint());
        GameMain.saveData.Money = 1000;
        p.Do("click \"" + Coin + "\" ClickUpgrade");
        Yes(p);
        Assert.Equal(2, hs.Home_Lv);
        Assert.Equal(970, GameMain.saveData.Money);
        // Level 2 raises the cap to 30.
        Assert.Equal("30/30", TestGame.Label(Coin + "/_amount"));
        // Upgrading from level 4 hides the coin panel and swaps the house model for Player_lv2.
        hs.Home_Lv = 4;
        p.Do("click \"" + Coin + "\" ClickUpgrade");
        Yes(p);
        Assert.False(TestGame.Active(Coin));
        Assert.Equal("Player_lv2", GameObject.Find(G + "/Scene3/House").transform.GetChild(0).name);
        // At level 150 the upgrade is refused with S(2115).
        hs.Home_Lv = 150;
        p.Do("click \"" + Coin + "\" ClickUpgrade");
        Assert.Equal(S(2115), Hint());
    }

    [Fact]
    public void VideoRewindsTheHouseClockWithTheSoundOffDuringTheAd()
    {
        Player p = TestGame.Town();
        // The clock starts at now with no coins, so the coins counted after the video come only
        // from the rewind.
        HouseSave hs = HouseAged(2001, 0);
        hs.Home_Lv = 4; // a cap of 40 coins, above the first video's 30 minutes
        int played = 0;
        Action<AudioClip, float> onSound = (c, v) => played++;
        EngineHost.SoundPlayed += onSound;
        OpenHouse(p);
        Assert.True(TestGame.Active(Coin + "/Video"));
        p.Do("click \"" + Coin + "\" ClickVideoButton");
        Assert.Equal(S(2021), Confirm());
        Yes(p);
        // While the ad plays the sound manager is off, so PlaySound reaches the engine only after
        // the ad returns.
        Assert.False(SoundManager.Inst.gameObject.activeSelf);
        SoundManager.Inst.PlaySound("money2");
        Assert.Equal(0, played);
        Assert.Equal(0, hs.Cur_Coin);
        // After 1.5 s the first video has added 30 minutes of rent and counted one view.
        p.Step(1.5f);
        Assert.True(SoundManager.Inst.gameObject.activeSelf);
        Assert.Equal(30, hs.Cur_Coin); // one coin a minute
        Assert.Equal(1, GameMain.saveData.Video_count);
        Assert.Equal(S(2023), FloatHint());
        SoundManager.Inst.PlaySound("money2");
        EngineHost.SoundPlayed -= onSound;
        Assert.Equal(1, played);
    }

    [Fact]
    public void CollectAllTakesEveryHousesRent()
    {
        Player p = TestGame.Town();
        // The home's Get marker is hidden before any rent is waiting.
        Assert.False(TestGame.Active(G + "/Scene3/Get"));
        Unlock(202);
        // Both houses are aged 10.5 minutes: the home gives 10, so the total of 15 leaves 5 for
        // house 2002.
        HouseSave home = HouseAged(2001, 10.5), otter = HouseAged(2002, 10.5);
        int money = GameMain.saveData.Money;
        Menu(p, 2);
        Assert.True(TestGame.Active(M + "/_GetAllBts"));
        Assert.True(TestGame.Active(G + "/Scene3/Get"));
        p.Do("click \"" + M + "\" ClickGetAll");
        // The confirm ends with the total and the letter z.
        Assert.EndsWith("15 z", Confirm());
        Yes(p);
        Assert.Equal(money + 15, GameMain.saveData.Money);
        Assert.Equal(0, home.Cur_Coin + otter.Cur_Coin);
        Assert.False(TestGame.Active(M + "/_GetAllBts"));
    }
}
