/*
 * Drives the status screen, the tag manager and Eli's enhance screen with the same input lines a
 * player sends, after TestGame.Town has booted a fresh town, and checks the visible labels and the
 * save data they change. The small helpers turn a world position or a handler name into the press,
 * click and release lines the screens expect, so a handler can read where the pointer is. Tests
 * set save fields such as Lv or Money directly, and several reopen a screen after such a change so
 * it shows the new values.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

public class StatusTests
{
    const string Status = "UI Root/UI_Status", Tags = "UI Root/UI_TagManager", Enhance = "UI Root/UI_Enhance";

    [Fact]
    public void AnEquipSlotOpensTheBagWithItsKindOnlyAndShowsTheGearChosenThere()
    {
        Player p = TestGame.Town();
        // Three items are added, and the bag opened from the accessory slot must list 3301 alone,
        // so the slot's filter is what removes the other two.
        foreach (ushort id in new ushort[] { 3301, 3101, 1001 }) Give(id, 1);
        Menu(p, 0);
        Assert.Equal(S(53001), TestGame.Label(Status + "/EquipPanel/0/Name"));
        // Slot index 2 has the title S(2060), and before anything is equipped its name reads
        // S(2038).
        Transform accessory = UI_Status.Inst._Equips[2];
        Assert.Equal(S(2060), accessory.Find("Title").GetComponent<UILabel>().text);
        Assert.Equal(S(2038), accessory.Find("Name").GetComponent<UILabel>().text);
        // Clicking the slot hands control to the bag: the status screen closes and only matching
        // items stay active.
        p.Do("click \"" + Status + "\" ClickEquip \"" + Status + "/EquipPanel/" + accessory.name + "\"");
        Assert.False(TestGame.Active(Status));
        Assert.Equal(new ushort[] { 3301 }, UI_Items.Inst.Items.Where(s => s.IsActive).Select(s => s.iUnit.Id));
        BagTests.Tap(p, 3301);
        // Equipping from the bag returns to the status screen, which refreshes the same slot
        // Transform with the chosen item's name and sprite.
        p.Do("click \"UI Root/UI_Items\" ClickEquip");
        Assert.True(TestGame.Active(Status));
        Assert.Equal(S(53301), accessory.Find("Name").GetComponent<UILabel>().text);
        Assert.Equal("glasses_01", accessory.Find("Pic").GetComponent<UISprite>().spriteName);
    }

    /// <summary>
    /// Presses at the face's world position so ClickFacePanel can find the face under the pointer.
    /// </summary>
    static void TapFace(Player p, FaceItems f) { TapAt(p, f.transform.position, Status, "ClickFacePanel"); }

    [Fact]
    public void ALockedFaceNamesItsTitleAndAnUnlockedOneBecomesTheFace()
    {
        Player p = TestGame.Town();
        // Face 5002 shows locked at level 4 and unlocked at level 5.
        GameMain.saveData.Lv = 4;
        Menu(p, 0);
        FaceItems locked = UI_Status.Inst.faceItems.First(f => f.ID == 5002);
        Assert.True(locked._lock.activeSelf);
        // A locked tap only shows the hint naming the title S(60102) and leaves Face_id at 5001.
        TapFace(p, locked);
        Assert.Equal(S(2107).Replace("%v", S(60102)), Hint());
        Assert.Equal(5001, GameMain.saveData.Face_id);
        GameMain.saveData.Lv = 5;
        // The screen is closed and reopened so the lock icons are rebuilt from the new level.
        p.Do("click \"" + Status + "\" Close");
        Menu(p, 0);
        Assert.False(locked._lock.activeSelf);
        TapFace(p, locked);
        Assert.Equal(5002, GameMain.saveData.Face_id);
        Assert.Equal(S(2103), FloatHint());
        // After the switch the mask is off on 5002 and on for 5001, the face no longer in use.
        Assert.False(locked._mask.activeSelf);
        Assert.True(UI_Status.Inst.faceItems.First(f => f.ID == 5001)._mask.activeSelf);
    }

    [Fact]
    public void RecordsShowEachProgressTheTownRatingAndItsLetter()
    {
        Player p = TestGame.Town();
        GameMain g = GameMain.Inst;
        GameMain.saveData.Lv = 50;
        // All progress records are cleared first, so the seven percentages depend only on the
        // three IllasRecord entries and the five NPCs unlocked below.
        g.IllasRecord.Clear(); g.EquipsRecord.Clear(); g.StageSaves.Clear(); g.TagSaves.Clear(); g.NpcLv.Clear();
        foreach (ushort id in new ushort[] { 1001, 1002, 1003 }) g.IllasRecord.Add(id, new EffectValues(id, 1, 1));
        Unlock(202, 203, 204, 205, 206);
        Menu(p, 0);
        // ClickRecordBt toggles: the first click swaps the equip panel for the record panel and
        // relabels the button, and the second click swaps back.
        p.Do("click \"" + Status + "\" ClickRecordBt");
        Assert.Equal(S(2145), TestGame.Label(Status + "/Bt/Text"));
        Assert.False(TestGame.Active(Status + "/EquipPanel"));
        Transform grid = UI_Status.Inst._RecoedPanel.Find("Grid");
        // The seven percentages sum to 187.5, and 187.5 / 7 = 26.785..., which matches the 26.79
        // shown in the rating text.
        Assert.Equal(new[] { "50.00%", "0.00%", "50.00%", "50.00%", "0.00%", "37.50%", "0.00%" },
            Enumerable.Range(0, 7).Select(i => grid.GetChild(i).Find("Percent").GetComponent<UILabel>().text));
        // 26.79 is at least 25 but below 40, two of the cut-offs checked next, so the letter is E.
        Assert.Equal("E", UI_Status.Inst._RecoedPanel.Find("Rate").GetComponent<UILabel>().text);
        Assert.Equal(S(2053).Replace("%v", "26.79"), UI_Status.Inst._RecoedPanel.Find("Text").GetComponent<UILabel>().text);
        // Each value sits on a cut-off of GetEvaRateStr, so the list checks that every cut-off
        // counts as reached, while 24.9 falls below the last one and gives F.
        Assert.Equal(new[] { "SSS", "SS", "S", "A", "B", "C", "D", "E", "F" },
            new[] { 99f, 95f, 90f, 85f, 75f, 65f, 40f, 25f, 24.9f }.Select(v => g.GetEvaRateStr(v)));
        p.Do("click \"" + Status + "\" ClickRecordBt");
        Assert.True(TestGame.Active(Status + "/EquipPanel"));
        Assert.False(TestGame.Active(Status + "/_RecoedPanel"));
    }

    /// <summary>
    /// Finds the tag cell by its effect data ID and taps at its position, because ClickPanel reads
    /// the pointer to pick the cell.
    /// </summary>
    static void TapTag(Player p, ushort id) { TapAt(p, UI_TagManager.Inst._items.First(t => t.eData.ID == id).transform.position, Tags, "ClickPanel"); }

    [Fact]
    public void ChoosingAnUnlockedTagShowsItInTownAndALockedOneNamesItsCondition()
    {
        Player p = TestGame.Town();
        GameMain.saveData.Lv = 4;
        foreach (ushort id in new ushort[] { 3002, 3101, 3201 }) Give(id, 1);
        // The edit button on the town's info panel opens the tag manager.
        p.Do("click \"" + TestGame.Main + "\" ClickEdit");
        TapTag(p, 1705);
        Assert.Equal(1705, GameMain.saveData.Tag_id);
        // Choosing a tag writes Tag_id and the town's tag label at once, and floats S(2104) with
        // the tag's name.
        Assert.Equal(S(60105), TestGame.Label(TestGame.Main + "/Status/Info/Tag/statu"));
        Assert.Equal(S(2104).Replace("%v", S(60105)), FloatHint());
        // Tag 1702 is locked at level 4: the hint fills S(60112) with 5, and Tag_id keeps 1705.
        TapTag(p, 1702);
        Assert.Equal(S(60112).Replace("%v", "5"), Hint());
        Assert.Equal(1705, GameMain.saveData.Tag_id);
    }

    [Fact]
    public void TagsUnlockByLevelCoinsGearFriendsAndStoryButNotByRating()
    {
        Player p = TestGame.Town();
        GameMain g = GameMain.Inst;
        // Clearing these records makes the tag conditions depend only on the values set below.
        g.EquipsRecord.Clear(); g.NpcLv.Clear(); g.TagSaves.Clear();
        GameMain.saveData.Lv = 4;
        GameMain.saveData.Money = 5;
        foreach (ushort id in new ushort[] { 3002, 3101 }) Give(id, 1);
        // This is a chained assignment: NPC 202 gets v1 and v2 of 1, and NPC 203 gets v1 of 1.
        g.GetNpcLv(202).v1 = g.GetNpcLv(203).v1 = g.GetNpcLv(202).v2 = 1;
        ushort[] tags = { 1701, 1702, 1703, 1704, 1705, 1706, 1707, 1708 };
        // Re-evaluates all eight tags' conditions on each call, so the result reflects the save
        // values at that moment.
        System.Func<bool[]> met = () => tags.Select(t => UI_TagManager.CheckTagCondictions(DataTableManager.GetEffDataData(t))).ToArray();
        Menu(p, 2);
        Assert.Equal(new[] { true, false, false, false, false, false, false, false }, met());
        GameMain.saveData.Lv = 5;
        GameMain.saveData.Money = 0;
        Give(3201, 1);
        g.GetNpcLv(204).v1 = g.GetNpcLv(202).v2 = 2;
        // With the raised values, opening the town floats S(2106).
        Menu(p, 2);
        Assert.Equal(S(2106), FloatHint());
        // Money is back to 5 when met() runs, so a tag that needs coins stays met only if the town
        // visit with 10000 recorded it.
        GameMain.saveData.Money = 10000;
        Menu(p, 2);
        GameMain.saveData.Money = 5;
        // 1707 is the one tag that none of these changes meets.
        Assert.Equal(new[] { true, true, true, true, true, true, false, true }, met());
    }

    /// <summary>
    /// Opens Eli's enhance screen with a chosen balance: NPCs 202 to 204 are unlocked so Eli's
    /// house is in Scene4, and the dialogue that opens first is read through.
    /// </summary>
    static Player Eli(int money)
    {
        Player p = TestGame.Town();
        GameMain.saveData.Money = money;
        Unlock(202, 203, 204);
        Menu(p, 2);
        p.Do("click \"" + TestGame.Main + "/Scroll View/Grid/Scene4/House/Eli_1\" ClickEli");
        TestGame.ReadDialogue(p);
        return p;
    }

    /// <summary>
    /// Clicks an enhance-screen handler and, when yes is set, answers the confirm window that
    /// handler opens.
    /// </summary>
    static void Do(Player p, string handler, bool yes = false)
    {
        p.Do("click \"" + Enhance + "\" " + handler);
        if (yes) Yes(p);
    }

    [Fact]
    public void EliLevelsUpEnhancesGearByCoinAndByVideoAndPaysRent()
    {
        Player p = Eli(1000);
        Assert.True(TestGame.Active(Enhance));
        // The upgrade costs 400 coins (1000 to 600) and raises both the NPC level and house 2004's
        // Home_Lv to 2.
        Do(p, "Upgrade", true);
        Assert.Equal(600, GameMain.saveData.Money);
        Assert.Equal(2, GameMain.Inst.GetNpcLv(204).v1);
        Assert.Equal(2, GameMain.Inst.GetHouseSaveData(2004).Home_Lv);
        Assert.Equal("Lv.2/10", TestGame.Label(Enhance + "/Panel/Upgrade/Lv"));
        Do(p, "ClickShowItem");
        // The item picked in the bag becomes the enhance target, and its coin price reads $30.
        BagTests.Tap(p, 3001);
        ItemUnit claw = GameMain.Inst.ItemPack[BagTests.Uid(3001)];
        Assert.Equal(S(53001), TestGame.Label(Enhance + "/Panel/Item/Name"));
        Assert.Equal("$30", TestGame.Label(Enhance + "/Panel/Item/Coin/Title"));
        // Paying by coin takes those 30 coins (600 to 570) and adds one enhance level.
        Do(p, "ByCoin", true);
        Assert.Equal(570, GameMain.saveData.Money);
        Assert.Equal(1, claw.Enhance);
        Assert.Equal("+1", TestGame.Label(Enhance + "/Panel/Item/Enhance"));
        // The video reward arrives only after the ad has played: the level is still 1 right after
        // the click and 2 after two seconds, with no coins spent.
        Do(p, "ByVideo", true);
        Assert.Equal(1, claw.Enhance);
        p.Step(2f);
        Assert.Equal(2, claw.Enhance);
        Assert.Equal(570, GameMain.saveData.Money);
        // After AddMinutes(-9) on the house save, rent pays 3 coins, and collecting it empties
        // Cur_Coin.
        GameMain.Inst.GetHouseSaveData(2004).AddMinutes(-9);
        Do(p, "OnRent");
        Assert.Equal(573, GameMain.saveData.Money);
        Assert.Equal(0, GameMain.Inst.GetHouseSaveData(2004).Cur_Coin);
    }

    [Fact]
    public void EnhanceRefusesWithoutGearCoinsOrForgeLevelAndUpgradeAndRentRefuseToo()
    {
        Player p = Eli(10);
        Give(1001, 1);
        // With no target item chosen, the coin button refuses with S(2150).
        Do(p, "ByCoin");
        Assert.Equal(S(2150), Hint());
        Do(p, "ClickShowItem");
        // Tapping item 1001 shows S(2153) and keeps the bag open until an accepted item is tapped.
        BagTests.Tap(p, 1001);
        Assert.Equal(S(2153), Hint());
        Assert.True(TestGame.Active("UI Root/UI_Items"));
        BagTests.Tap(p, 3001);
        ItemUnit claw = GameMain.Inst.ItemPack[BagTests.Uid(3001)];
        (ushort ens, string handler, uint hint)[] cases = { (0, "ByCoin", 2003), (1, "ByCoin", 2157), (1, "ByVideo", 2157), (10, "ByVideo", 2158) };
        foreach (var c in cases)
        {
            claw.iab.ens = c.ens;
            Do(p, c.handler);
            Assert.Equal(S(c.hint), Hint());
            // No confirm callback is left pending, so each refusal happens before the confirm
            // window is set up.
            Assert.Null(UI_Common.Inst.onConfirmYes);
        }
        Do(p, "Upgrade", true);
        Assert.Equal(S(2003), Hint());
        Assert.Equal(1, GameMain.Inst.GetNpcLv(204).v1);
        // At NPC level 10 the upgrade refuses with S(2115), the hint the house upgrade also shows
        // at a high level.
        GameMain.Inst.GetNpcLv(204).v1 = 10;
        Do(p, "Upgrade");
        Assert.Equal(S(2115), Hint());
        // With no rent stored, OnRent floats S(2020) and the balance stays at 10.
        Do(p, "OnRent");
        Assert.Equal(S(2020), FloatHint());
        Assert.Equal(10, GameMain.saveData.Money);
    }
}
