/*
 * Drives the town's NPC houses through the test harness. Each test builds a town with Town, taps a
 * house by its path, reads the dialogue through, and then checks speaker labels, confirm and hint
 * texts, item counts and the per-NPC counters returned by GetNpcLv. The helpers build click
 * commands as strings for Player.Do, so the object paths and method names in them must match the
 * scene hierarchy character for character. Tests also write save fields and counters directly,
 * such as v3 = 20 or BellCount = 10, so that a single visit reaches a threshold branch.
 */
using System;
using UnityEngine;
using Xunit;
using static TestGame;

public class NpcTests
{
    /// <summary>
    /// Path of the dialogue panel under the common UI root; Speaker and Line read labels beneath
    /// it.
    /// </summary>
    const string Dialog = TestGame.Common + "/Dialog";

    // A town past the tutorial with every NPC's house unlocked at level 1.
    internal static Player Town()
    {
        Player p = TestGame.Town();
        Unlock(202, 203, 204, 205, 206, 207, 209, 210, 211);
        // Scene visibility is checked again after the unlocks, and a 0.1 s step then advances a
        // frame before the first tap.
        UI_Main.Inst.CheckScenes();
        p.Step(0.1f);
        return p;
    }

    /// <summary>
    /// Builds a click on a house under Main's scroll grid. For example, scene Scene5, house Bell_1
    /// and method ClickBell give click "&lt;Main&gt;/Scroll View/Grid/Scene5/House/Bell_1"
    /// ClickBell. The quotes keep the spaces in the path together as one argument.
    /// </summary>
    static void Tap(Player p, string scene, string house, string method)
    {
        p.Do("click \"" + TestGame.Main + "/Scroll View/Grid/" + scene + "/House/" + house + "\" " + method);
    }

    /// <summary>
    /// Reads the dialogue's name label, so it reflects whoever spoke the line currently shown.
    /// </summary>
    static string Speaker() { return TestGame.Label(Dialog + "/_Name"); }

    // The dialogue's current line, typed out in full.
    static string Line(Player p)
    {
        // Each call clicks back once before reading, so calls change the dialogue state; the Poet
        // test relies on successive calls moving through a conversation. TrimEnd lets results
        // compare equal to S(...) strings.
        p.Do("click \"" + Dialog + "\" OnBackClicked");
        return TestGame.Label(Dialog + "/_TextContent").TrimEnd();
    }

    /// <summary>
    /// Total held of an item ID, as reported by ItemManager.GetItemTotaly.
    /// </summary>
    static int Count(ushort id) { return ItemManager.GetItemTotaly(id); }

    /// <summary>
    /// True only when the UI is in UIInst and its GameObject is active; because of the
    /// short-circuit &amp;&amp;, a UI never created returns false without touching g.
    /// </summary>
    internal static bool Open(string ui) { GameObject g; return GameMain.Inst.UIInst.TryGetValue(ui, out g) && g.activeSelf; }

    /// <summary>
    /// Returns the NPC's EffectValues object itself, so tests can both read counters and assign
    /// them (v3 = 20) to reach a threshold.
    /// </summary>
    static EffectValues Npc(ushort id) { return GameMain.Inst.GetNpcLv(id); }

    [Fact]
    public void OtterSifyEliAndFelisTalkThenOpenTheirScreens()
    {
        Player p = Town();
        // The first tap goes through Main's ClickOtter and the second through the Otter house, and
        // both must show the same speaker.
        p.Do("click \"" + TestGame.Main + "\" ClickOtter");
        Assert.Equal(S(19525), Speaker());
        TestGame.ReadDialogue(p);
        Tap(p, "Scene1", "Otter_lv1", "ClickOtter");
        Assert.Equal(S(19525), Speaker());
        TestGame.ReadDialogue(p);
        Assert.True(Open("UI_Shops"));
        Assert.Equal(S(60202), TestGame.Label("UI Root/UI_Shops/Panel/Title/Label"));
        // Sify's check reads the same UI_Shops title label as Otter's and expects a different
        // string.
        Tap(p, "Scene2", "Sify_lv1", "ClickSify");
        Assert.Equal(S(19526), Speaker());
        TestGame.ReadDialogue(p);
        Assert.Equal(S(60203), TestGame.Label("UI Root/UI_Shops/Panel/Title/Label"));
        Tap(p, "Scene4", "Eli_1", "ClickEli");
        Assert.Equal(S(19521), Speaker());
        TestGame.ReadDialogue(p);
        Assert.True(Open("UI_Enhance"));
        // The Felis button on Main must be active before it is clicked; the method is sent under
        // the name CliclFelis.
        Assert.True(TestGame.Active(TestGame.Main + "/_Felis"));
        p.Do("click \"" + TestGame.Main + "\" CliclFelis");
        Assert.Equal(S(19531), Speaker());
        TestGame.ReadDialogue(p);
        Assert.True(Open("UI_Help"));
    }

    [Fact]
    public void BellTradesTheItemsSheAsksFor()
    {
        Player p = Town();
        // Three of item 1001 match the x3 in the confirm text, and the trade consumes all three
        // and grants one 2605.
        Give(1001, 3);
        Tap(p, "Scene5", "Bell_1", "ClickBell");
        Assert.Equal(S(19522), Speaker());
        TestGame.ReadDialogue(p);
        string name = DataTableManager.GetItemData(1001).GetName();
        Assert.Equal(S(10062).Replace("%v", name + "x3"), Confirm());
        Yes(p);
        Assert.Equal(0, Count(1001));
        Assert.Equal(1, Count(2605));
        // A completed trade raises both the save's BellCount and v3 of NPC 205 by one.
        Assert.Equal(1, GameMain.saveData.BellCount);
        Assert.Equal(1, Npc(205).v3);
    }

    [Fact]
    public void BellAsksOnlyTradesOfTheLevelChecksItemsAndDailyLimitAndOpensHerEvent()
    {
        Player p = Town();
        string name = DataTableManager.GetItemData(1001).GetName();
        // Six taps answered No each show the same x3 request; declining is not counted, since
        // BellCount is still 0 after the failing Yes below.
        for (int i = 0; i < 6; i++)
        {
            Tap(p, "Scene5", "Bell_1", "ClickBell");
            TestGame.ReadDialogue(p);
            Assert.Equal(S(10062).Replace("%v", name + "x3"), Confirm());
            No(p);
        }
        // With only 2 of the 3 needed, Yes shows hint 2147 naming the item, and nothing is taken
        // or counted.
        Give(1001, 2);
        Tap(p, "Scene5", "Bell_1", "ClickBell");
        TestGame.ReadDialogue(p);
        Yes(p);
        Assert.Equal(S(2147).Replace("%v", name), Hint());
        Assert.Equal(2, Count(1001));
        Assert.Equal(0, GameMain.saveData.BellCount);
        Give(1001, 1);
        // The third item plus v3 at 20 lets this trade complete and set v2 to 1.
        Npc(205).v3 = 20;
        Tap(p, "Scene5", "Bell_1", "ClickBell");
        TestGame.ReadDialogue(p);
        Yes(p);
        Assert.Equal(1, Npc(205).v2);
        GameMain.saveData.BellCount = 10;
        Tap(p, "Scene5", "Bell_1", "ClickBell");
        Assert.Equal(S(40271), Line(p));
        TestGame.ReadDialogue(p);
        Assert.False(TestGame.Active(TestGame.Common + "/ConfirmWindow"));
    }

    [Fact]
    public void AjiGivesHisEventGiftAtLevel70ElsePaysRent()
    {
        Player p = Town();
        HouseSave rent = GameMain.Inst.GetHouseSaveData(2008);
        // Backdating the house timer by 52 minutes builds up rent, and the tap moves 10 into Money
        // and leaves Cur_Coin at 0.
        rent.Ticks = DateTime.Now.AddMinutes(-52).Ticks;
        int money = GameMain.saveData.Money;
        Tap(p, "Scene8", "Aji", "ClickAji");
        Assert.Equal(S(19523), Speaker());
        TestGame.ReadDialogue(p);
        Assert.Equal(money + 10, GameMain.saveData.Money);
        Assert.Equal(0, rent.Cur_Coin);
        Assert.Equal(1, Npc(209).v3);
        // A second tap right away shows 40301 and pays nothing more.
        Tap(p, "Scene8", "Aji", "ClickAji");
        Assert.Equal(S(40301), Line(p));
        TestGame.ReadDialogue(p);
        Assert.Equal(money + 10, GameMain.saveData.Money);
        // At level 70 a tap still leaves v2 at 0. Only after item 112 is given does the next tap
        // set v2 to 1, show 40611 and grant one 3014.
        GameMain.saveData.Lv = 70;
        Tap(p, "Scene8", "Aji", "ClickAji");
        TestGame.ReadDialogue(p);
        Assert.Equal(0, Npc(209).v2);
        Give(112, 1);
        Tap(p, "Scene8", "Aji", "ClickAji");
        Assert.Equal(1, Npc(209).v2);
        Assert.Equal(S(40611), Line(p));
        TestGame.ReadDialogue(p);
        Assert.Equal(1, Count(3014));
    }

    [Fact]
    public void AganiAndAtaniChatAndOpenBothEventsAfter50Visits()
    {
        Player p = Town();
        Tap(p, "Scene7", "Agani", "ClickAganiAndAtani");
        // The speaker can be either of two names, so both are accepted.
        Assert.Contains(Speaker(), new[] { S(19528), S(19529) });
        TestGame.ReadDialogue(p);
        Assert.Equal(1, Npc(207).v3);
        Assert.Equal(0, Npc(207).v2);
        // Setting v3 of 207 to 50 makes the next tap set v2 on both 207 and 208.
        Npc(207).v3 = 50;
        Tap(p, "Scene7", "Agani", "ClickAganiAndAtani");
        Assert.Equal(1, Npc(207).v2);
        Assert.Equal(1, Npc(208).v2);
    }

    [Fact]
    public void TsiTakesAPebbleForAPrizeAndOpensHerEventAfter20()
    {
        Player p = Town();
        Tap(p, "Scene9", "Tsi", "ClickTsi");
        Assert.Equal(S(19524), Speaker());
        TestGame.ReadDialogue(p);
        // With no 2605 held, accepting gives hint 2147 naming S(2605), and v3 stays 0.
        Assert.Equal(S(2162), Confirm());
        Yes(p);
        Assert.Equal(S(2147).Replace("%v", S(2605)), Hint());
        Assert.Equal(0, Npc(210).v3);
        Give(2605, 1);
        Npc(210).v3 = 20;
        int money = GameMain.saveData.Money;
        Tap(p, "Scene9", "Tsi", "ClickTsi");
        TestGame.ReadDialogue(p);
        Yes(p);
        Assert.Equal(0, Count(2605));
        Assert.Equal(1, Npc(210).v2);
        // The outcome varies. If the float hint isn't 2163, the first granted row's name is
        // matched to an entry of effect group 55. The entry is then checked against Money when
        // ParmB is 2602, and otherwise against the count of item ParmB.
        if (FloatHint() != S(2163))
        {
            string got = GameObject.Find(TestGame.Common + "/GetItemHint/Grid").transform.GetChild(0).Find("Name").GetComponent<UILabel>().text;
            EffectData e = DataTableManager.GetEffectGroup(55).Find(x => DataTableManager.GetItemData(x.ParmB).GetName() == got);
            Assert.True(e.ParmB == 2602 ? GameMain.saveData.Money == money + e.ParmC : Count(e.ParmB) == e.ParmC);
        }
    }

    [Fact]
    public void TakitTradesHisStoneForAHatAndOpensHisEvent()
    {
        Player p = Town();
        Tap(p, "Scene10", "Takeit", "ClickTakit");
        Assert.Equal(S(19530), Speaker());
        TestGame.ReadDialogue(p);
        Assert.Equal(0, Npc(211).v2);
        Give(2604, 1);
        Tap(p, "Scene10", "Takeit", "ClickTakit");
        Assert.Equal(S(40411), Line(p));
        TestGame.ReadDialogue(p);
        Assert.Equal(0, Count(2604));
        Assert.Equal(1, Count(4007));
        Assert.Equal(1, Npc(211).v2);
    }

    [Fact]
    public void PoetTellsWhereADollIsCaughtAndTakesAScroll()
    {
        Player p = Town();
        ItemData doll = DataTableManager.GetItemData(1002);
        // 1002 is recorded in IllasRecord before the loop, so the expected text names it with
        // Lv1,Lv5.
        GameMain.Inst.IllasRecord[1002] = new EffectValues(1002, 1, 0);
        string want = S(10103).Replace("%a", doll.GetName()).Replace("%b", "Lv1,Lv5"), said = null;
        // Up to 120 taps are tried because the line shown on a tap varies; the loop stops as soon
        // as the expected text is seen.
        for (int i = 0; i < 120 && said != want; i++)
        {
            Tap(p, "Scene6", "Poet", "ClickPoet");
            // the rumour (group 38): its first line, then the next one typed out in full
            if (Line(p) == S(40381) && Line(p) == string.Empty) said = Line(p);
            TestGame.ReadDialogue(p);
        }
        Assert.Equal(want, said);
        Give(2606, 1);
        Tap(p, "Scene6", "Poet", "ClickPoet");
        Assert.Equal(S(40591), Line(p));
        TestGame.ReadDialogue(p);
        // Handing over 2606 needs a confirm naming it, then one 3719 is granted and v2 is set.
        Assert.Equal(S(2178).Replace("%v", S(2606)), Confirm());
        Yes(p);
        TestGame.ReadDialogue(p);
        Assert.Equal(0, Count(2606));
        Assert.Equal(1, Count(3719));
        Assert.Equal(1, Npc(206).v2);
    }
}
