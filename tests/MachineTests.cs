/*
 * Drives the stage panel and the claw machine through Player taps, stick moves and frame steps,
 * and checks coins, save data, labels and which dolls remain. Enter opens stage 1 and can first
 * write a chosen doll list into its save; Grab pays, steers and lowers the claw, then hands back
 * what the claw holds. Drop skips the claw and reports a doll's contact with the hole directly.
 * Coins are read and set on the live save through Money, so a test can fund or starve a move just
 * before making it.
 */
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;
using static TestGame;

// Stage select (UI_Main's stage panel) and the claw machine (UI_Stage, MachineMain, HoleTrigger), as the player drives them.
public class MachineTests
{
    const string Common = TestGame.Common, SP = TestGame.Main + "/StagePanel", Info = TestGame.Main + "/StageInfo", ST = "UI Root/UI_Stage";

    /// <summary>
    /// Reads and writes GameMain.saveData.Money directly, so a new value counts from the next tap
    /// on, with no UI involved.
    /// </summary>
    static int Money { get { return GameMain.saveData.Money; } set { GameMain.saveData.Money = value; } }

    static void OpenInfo(Player p) { TapAt(p, SP + "/_Grid/Stage", SP); }

    // A town player opens stage 1 from the stage panel; given dolls are put in its save first.
    static Player Enter(Player p = null, params ushort[] dolls)
    {
        p = p ?? TestGame.Town();
        p.Do("click \"" + TestGame.Main + "\" ClickGo");
        OpenInfo(p);
        // The list is written before EnterStageInfo so the machine is built from it; InitArray is
        // called with the list's length before dolls is set.
        if (dolls.Length > 0) { GameMain.Inst.GetStageSaveData(1).InitArray(dolls.Length); GameMain.Inst.GetStageSaveData(1).dolls = dolls; }
        p.Do("click \"" + SP + "\" EnterStageInfo");
        return p;
    }

    /// <summary>
    /// Only dolls under the pool count; a doll the claw holds sits under _MainCrow and is not
    /// listed.
    /// </summary>
    static DollInst[] Dolls() { return MachineMain.Inst._DollsPool.GetComponentsInChildren<DollInst>(); }

    // The doll falls into the hole: the contact names that doll's sprite collider (all dolls share names).
    static void Drop(Player p, DollInst d) { EngineHost.Trigger2D(GameObject.Find("MachineMain(Clone)/Hole"), d._collider); p.Step(0); }

    /// <summary>
    /// ClickCoin, with the coin button as sender.
    /// </summary>
    static void Coin(Player p) { p.Do("click \"" + ST + "\" ClickCoin \"" + ST + "/Status/Coin\""); }

    // Presses exactly on the stick's base, lets a frame pass, then holds it to the right for the given frames.
    static void Stick(Player p, int frames)
    {
        // The base is looked up at each call, so after ClickSwitch the press lands where the stick
        // now is.
        Vector3 b = GameObject.Find(ST + "/Status/JoyStick/_back").transform.position;
        p.Do("press \"" + ST + "/Status/JoyStick/_back\"");
        p.Do("move " + At(b.x + 1, b.y));
        for (int i = 0; i < frames; i++) p.Step(0);
        p.Do("release");
    }

    // Pays, steers over the leftmost doll and lowers the claw; returns the doll the claw holds.
    static DollInst Grab(Player p)
    {
        Coin(p);
        // The frame count covers the way from x = -1 to the leftmost doll at 0.03 per frame, plus
        // one: a doll at x = 0.205 gives (int)(1.205 / 0.03) + 1 = 41 frames.
        Stick(p, (int)((Dolls().Min(d => d.transform.position.x) + 1f) / 0.03f) + 1);
        p.Do("click \"" + ST + "\" Catch \"" + ST + "/Status/Catch\"");
        Thread.Sleep(600); // the catch refuses a check within 500 ms of real time
        // Two seconds let the claw go down and close before its contents are read; null means it
        // holds nothing.
        p.Step(2);
        return MachineMain.Inst._MainCrow.GetComponentInChildren<DollInst>();
    }

    [Fact]
    public void StagePanelShowsStageInfoAndRefusesTheClearRewardBeforeAClear()
    {
        Player p = TestGame.Town();
        p.Do("click \"" + TestGame.Main + "\" ClickGo");
        Assert.True(TestGame.Active(SP));
        OpenInfo(p);
        Assert.True(TestGame.Active(Info));
        Assert.False(TestGame.Active(SP));
        // No clears yet, so the count reads 0, and the uncaught doll's picture is black.
        Assert.Equal(S(2032) + "0", TestGame.Label(Info + "/Compelete"));
        Assert.Equal(S(2052).Replace("%v", "5"), TestGame.Label(Info + "/Label2"));
        Assert.Equal(Color.black, GameObject.Find(Info + "/Grid/Doll/Pic").GetComponent<UISprite>().color);
        Assert.Equal(S(2018), TestGame.Label(Info + "/ClearItem/Get/Label"));
        p.Do("click \"" + SP + "\" ClickClearItem");
        Assert.Equal(S(2064), FloatHint());
        // The refusal leaves the town player's 10 coins alone.
        Assert.Equal(10, Money);
        p.Do("click \"" + SP + "\" BackStageInfo");
        Assert.False(TestGame.Active(Info));
        Assert.True(TestGame.Active(SP));
    }

    [Fact]
    public void RefreshAllStagesCostsFiveHundredCoinsOrAnAd()
    {
        Player p = TestGame.Town();
        p.Do("click \"" + TestGame.Main + "\" ClickGo");
        StageSave save = GameMain.Inst.GetStageSaveData(1);
        p.Do("click \"" + SP + "\" RefreshAllStagesByCoin");
        // With 10 coins the 500-coin refresh is refused.
        Assert.Equal(S(2009).Replace("%v", "500"), Confirm());
        Yes(p);
        Assert.Equal(S(2003), Hint());
        Assert.Equal(10, Money);
        // Emptying the stage's dolls first lets the count below show the refill.
        save.InitArray(0);
        Money = 600;
        p.Do("click \"" + SP + "\" RefreshAllStagesByCoin");
        Yes(p);
        Assert.Equal(100, Money);
        // Paying 500 refills stage 1 with six dolls.
        Assert.Equal(6, save.dolls.Length);
        Assert.Equal(S(2110), FloatHint());
        save.InitArray(0);
        p.Do("click \"" + SP + "\" RefreshAllStages");
        Assert.Equal(S(2109), Confirm());
        Yes(p);
        Assert.Empty(save.dolls); // the ad plays first
        // Two seconds later the ad has finished, the dolls are back and no coins were taken.
        p.Step(2);
        Assert.Equal(6, save.dolls.Length);
        Assert.Equal(100, Money);
    }

    [Fact]
    public void ClawMachineOpensWithDollsAndACaughtDollBecomesAnItem()
    {
        Player p = Enter();
        Assert.True(TestGame.Active(ST + "/Backgrounds/Bg_1"));
        Assert.False(TestGame.Active(ST + "/Backgrounds/Bg_2"));
        Assert.Equal(6, Dolls().Length);
        Assert.Equal("$5", TestGame.Label(ST + "/Status/Coin/Price"));
        Money = 50;
        DollInst d = null;
        // Up to four tries; each charges 5 coins and adds one to ClawCount.
        for (int n = 1; d == null && n <= 4; n++)
        {
            d = Grab(p);
            Assert.Equal(50 - 5 * n, Money);
            Assert.Equal(n, GameMain.saveData.ClawCount);
            while (MachineMain.Inst.StartCatch && d.transform.parent == MachineMain.Inst._MainCrow) p.Step(0);
            if (MachineMain.Inst.StartCatch) { d = null; p.Step(5); } // the claw lost it (drop chance): play again
        }
        Assert.InRange(d.transform.position.x, -1.1f, -0.85f); // brought back over the hole
        ushort id = d.ID;
        Drop(p, d);
        // The doll becomes one bag item and one illustration record, and counts one ClawHit.
        Assert.Equal(1, GameMain.Inst.ItemPack.Values.Where(i => i.Id == id).Sum(i => i.Amount));
        Assert.Equal(1, GameMain.Inst.IllasRecord[id].v1);
        Assert.Equal(1, GameMain.saveData.ClawHit);
        // The catch raises the level to 2, and this first catch's hint adds S(2030).
        Assert.Equal("Lv.2", TestGame.Label(ST + "/Lv/lv"));
        Assert.Equal(S(2005) + "\n" + S(2030), TestGame.Label(Common + "/GetDollHint/Label"));
        Assert.True(TestGame.Active(ST + "/Status/Illas/New"));
        // The doll hint hides the machine until it is closed; the machine then has five dolls.
        Assert.False(MachineMain.Inst.gameObject.activeSelf);
        p.Do("click \"" + Common + "\" CloseDollHint");
        Assert.True(MachineMain.Inst.gameObject.activeSelf);
        Assert.Equal(5, Dolls().Length);
    }

    [Fact]
    public void CoinTimerAndSpeedCheckRules()
    {
        Player p = Enter();
        // Four coins are one short of the 5-coin price: the hint hides the machine and no game
        // starts.
        Money = 4;
        Coin(p);
        Assert.Equal(S(2003), Hint());
        Assert.False(MachineMain.Inst.gameObject.activeSelf);
        Assert.False(UI_Stage.Inst.IsStart);
        p.Do("click \"" + Common + "\" ClosCommonHint");
        Assert.True(MachineMain.Inst.gameObject.activeSelf);
        Money = 10;
        Coin(p);
        Coin(p); // a game is on: no second charge
        Assert.Equal(5, Money);
        float paid = Time.time;
        Stick(p, (int)((Dolls().Min(d => d.transform.position.x) + 1f) / 0.03f) + 1);
        while (UI_Stage.Inst.IsStart && Time.time < paid + 70) p.Step(0);
        Assert.InRange(Time.time - paid, 59.9f, 60.1f); // the stage's 60 s run out and lower the claw by themselves
        Assert.True(MachineMain.Inst.StartCatch);
        p.Step(8); // its check came within 500 ms of real time: it takes nothing
        // All six dolls are still in the machine, and none was carried left of -0.5.
        Assert.Equal(6, Dolls().Length);
        Assert.DoesNotContain(Dolls(), d => d.transform.position.x < -0.5f);
        // EndCatch is set once the claw's run is over.
        Assert.True(UI_Stage.Inst.EndCatch);
    }

    [Fact]
    public void AClawWithNoStrengthOrLuckLetsTheDollSlip()
    {
        Player p = Enter();
        DollInst d = Grab(p);
        Assert.NotNull(d);
        // Zeroing Str and Luk while the doll is held makes it slip on the way back.
        MachineMain.Inst.Str = 0;
        MachineMain.Inst.Luk = 0;
        p.Step(8);
        // It is back in the pool, right of -0.5, with its collider on again.
        Assert.Equal(MachineMain.Inst._DollsPool, d.transform.parent);
        Assert.True(d.transform.position.x > -0.5f);
        Assert.True(d._collider.enabled);
    }

    [Fact]
    public void AClawMissingFromTheBagCatchesAsTheDefaultClaw()
    {
        Player p = TestGame.Town();
        // Slot 0 is given uid 99, which no bag item has.
        GameMain.Inst.SetEquipID(0, 99);
        Enter(p);
        Assert.NotNull(Grab(p));
        // The catch still works, with Speed 1 and Wet 1.
        Assert.Equal(1f, MachineMain.Inst.Speed);
        Assert.Equal(1, MachineMain.Inst.Wet);
    }

    [Fact]
    public void EveryHeldDollIsTestedForSlipping()
    {
        Player p = TestGame.Town();
        Give(3002, 1); // a claw that holds two dolls
        GameMain.Inst.SetEquipID(0, GameMain.Inst.ItemPack.Values.First(i => i.Id == 3002).Uid);
        Enter(p);
        // Sorted by x; the second doll is moved onto the first so the claw takes both.
        DollInst[] dolls = Dolls().OrderBy(d => d.transform.position.x).ToArray();
        dolls[1].transform.position = dolls[0].transform.position;
        Grab(p);
        DollInst[] held = MachineMain.Inst._MainCrow.GetComponentsInChildren<DollInst>();
        Assert.Equal(2, held.Length);
        held[0].Weight = 0; // the first held doll never slips
        MachineMain.Inst.Str = 0;
        MachineMain.Inst.Luk = 0;
        p.Step(8);
        // The weightless doll is carried all the way to the hole side.
        Assert.True(held[0].transform.position.x < -0.85f);
        Assert.Equal(MachineMain.Inst._DollsPool, held[1].transform.parent);
        Assert.True(held[1].transform.position.x > -0.5f); // dropped on the way, not at the hole
    }

    [Fact]
    public void HoleGivesCapsuleEffectsCountsRepeatsAndReportsANewStage()
    {
        Player p = TestGame.Town();
        // One exp below the level-4 threshold, so the next drop raises the level.
        GameMain.saveData.Lv = 4;
        GameMain.saveData.exp = GameMain.saveData.GetNextExp(4) - 1;
        // Stage 1 holds doll 603 and three 1001 dolls.
        Enter(p, 603, 1001, 1001, 1001);
        Drop(p, Dolls().First(d => d.ID == 603));
        // 603 gives one item, either 2605 or 112, and is not put in the book.
        Assert.Equal(1, GameMain.Inst.ItemPack.Values.Count(i => i.Id == 2605 || i.Id == 112));
        Assert.False(GameMain.Inst.IllasRecord.ContainsKey(603));
        // Its hint has only S(2005), and the level moves to 5.
        Assert.Equal(S(2005), TestGame.Label(Common + "/GetDollHint/Label"));
        Assert.Equal("Lv.5", TestGame.Label(ST + "/Lv/lv"));
        p.Do("click \"" + Common + "\" CloseDollHint");
        // Closing the hint then reports S(2122) as a float hint.
        Assert.Equal(S(2122), FloatHint());
        Drop(p, Dolls()[0]);
        p.Do("click \"" + Common + "\" CloseDollHint");
        Drop(p, Dolls()[0]);
        // Two 1001 drops give a book count of 2 and two items; the repeat's hint has only S(2005).
        Assert.Equal(2, GameMain.Inst.IllasRecord[1001].v1);
        Assert.Equal(S(2005), TestGame.Label(Common + "/GetDollHint/Label"));
        Assert.Equal(2, GameMain.Inst.ItemPack.Values.Where(i => i.Id == 1001).Sum(i => i.Amount));
    }

    [Fact]
    public void ClearingTheMachineCountsTheClearAndItsRewardIsPaidOnce()
    {
        Player p = Enter(null, 1001, 1001);
        Drop(p, Dolls()[0]);
        p.Do("click \"" + Common + "\" CloseDollHint");
        // The second drop empties the machine and brings Lv.3.
        Drop(p, Dolls()[0]);
        Assert.Equal("Lv.3", TestGame.Label(ST + "/Lv/lv"));
        p.Do("click \"" + Common + "\" CloseDollHint");
        // Closing that hint counts the clear and shows its reward, hiding the machine behind the
        // new hint.
        Assert.Equal(1, GameMain.Inst.GetStageSaveData(1).clearTimes);
        Assert.Equal("Lv.4", TestGame.Label(ST + "/Lv/lv")); // 4 exp left at Lv 3 (43) + 50
        Assert.Equal(S(2031) + "50", Hint());
        Assert.False(MachineMain.Inst.gameObject.activeSelf);
        p.Do("click \"" + Common + "\" ClosCommonHint");
        // After that hint the machine is refilled with six dolls.
        Assert.Equal(6, Dolls().Length);
        p.Do("click \"" + ST + "\" ExitCatch \"" + ST + "\"");
        // Yes leaves the machine for the stage panel.
        Yes(p);
        OpenInfo(p);
        Assert.Equal(S(2032) + "1", TestGame.Label(Info + "/Compelete"));
        p.Do("click \"" + SP + "\" ClickClearItem");
        // The clear item pays 100, from 10 to 110, and its label turns to S(2063).
        Assert.Equal(110, Money);
        Assert.Equal(S(2063), TestGame.Label(Info + "/ClearItem/Get/Label"));
        p.Do("click \"" + SP + "\" ClickClearItem");
        Assert.Equal(S(2063), FloatHint());
        // A second claim only shows S(2063) and pays nothing.
        Assert.Equal(110, Money);
    }

    [Fact]
    public void ExitSavesTheDollsLeftAndTheMachineReopensWithThem()
    {
        Player p = Enter();
        Grab(p);
        p.Step(8); // the claw carries a doll away from where the last save put it
        // ID and x per doll, sorted, so the comparison does not depend on child order.
        var left = Dolls().Select(d => d.ID + "@" + d.transform.position.x).OrderBy(x => x).ToList();
        p.Do("click \"" + ST + "\" ExitCatch \"" + ST + "\"");
        Assert.False(MachineMain.Inst.gameObject.activeSelf);
        // No keeps the machine open and shown.
        No(p);
        Assert.True(MachineMain.Inst.gameObject.activeSelf);
        p.Do("click \"" + ST + "\" ExitCatch \"" + ST + "\"");
        Yes(p);
        // Unity's == treats a destroyed object as null while Assert.Null checks the plain
        // reference, so this is how the Yes is seen to have destroyed the machine.
        Assert.True(MachineMain.Inst == null);
        Assert.True(TestGame.Active(SP));
        OpenInfo(p);
        p.Do("click \"" + SP + "\" EnterStageInfo");
        // Reopening puts the same dolls at the same x as when the exit saved them.
        Assert.Equal(left, Dolls().Select(d => d.ID + "@" + d.transform.position.x).OrderBy(x => x).ToList());
    }

    [Fact]
    public void RefreshStageCostsAHundredCoinsOrAnAd()
    {
        Player p = Enter();
        DollInst[] old = Dolls();
        p.Do("click \"" + ST + "\" RefreshStageByCoin");
        Assert.Equal(S(2009).Replace("%v", "100"), Confirm());
        Yes(p);
        // With 10 coins the 100-coin refresh is refused and the dolls are untouched.
        Assert.Equal(S(2003), Hint());
        p.Do("click \"" + Common + "\" ClosCommonHint");
        Assert.Equal(old, Dolls());
        Money = 150;
        p.Do("click \"" + ST + "\" RefreshStageByCoin");
        Yes(p);
        // 150 pays 100; the old dolls are destroyed, again checked through Unity's ==, and six new
        // ones take their place.
        Assert.Equal(50, Money);
        p.Do("click \"" + Common + "\" ClosCommonHint");
        Assert.All(old, d => Assert.True(d == null));
        old = Dolls();
        Assert.Equal(6, old.Length);
        p.Do("click \"" + ST + "\" RefreshStage");
        Assert.Equal(S(2008), Confirm());
        Yes(p);
        // The ad refresh takes two seconds and costs nothing.
        p.Step(2);
        p.Do("click \"" + Common + "\" ClosCommonHint");
        Assert.All(old, d => Assert.True(d == null));
        Assert.Equal(6, Dolls().Length);
        Assert.Equal(50, Money);
    }

    [Fact]
    public void SwitchMovesTheStickToTheOtherSide()
    {
        Player p = Enter();
        Coin(p);
        Vector3 before = GameObject.Find(ST + "/Status/JoyStick/_back").transform.position;
        p.Do("click \"" + ST + "\" ClickSwitch");
        // ClickSwitch sets LR to 0 and says so with S(2189).
        Assert.Equal(0, GameMain.saveData.LR);
        Assert.Equal(S(2189), FloatHint());
        p.Do("press " + At(before.x, before.y)); // where the stick was: nothing moves
        p.Do("move " + At(before.x + 1, before.y));
        p.Step(0.5f);
        p.Do("release");
        // A drag from the old place leaves the claw base at x = -1.
        Assert.Equal(-1f, MachineMain.Inst._crowBase.localPosition.x);
        Stick(p, 10);
        // Stick finds the base again, so pressing where it now is moves the claw right.
        Assert.True(MachineMain.Inst._crowBase.localPosition.x > -0.8f);
    }
}
