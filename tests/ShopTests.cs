/*
 * Tests house unlocks and the shop screen. Unlocking costs money, rent builds up on the house
 * timer, and an upgrade raises both the NPC level and the house level. Shop rows sell once,
 * repeatedly, or after ads. OtterShop prepares a town with 202 and 203 unlocked and the shop
 * opened through the Otter dialogue. G and TapAt come from TownTests.
 */
using Xunit;
using static TestGame;
using static TownTests;

public class ShopTests
{
    const string Shops = "UI Root/UI_Shops";

    static Player OtterShop()
    {
        Player p = TestGame.Town();
        Unlock(202, 203);
        Menu(p, 2);
        p.Do("click \"" + G + "/Scene1/House/Otter_lv1\" ClickOtter");
        TestGame.ReadDialogue(p);
        return p;
    }

    /// <summary>
    /// The row is tapped at its world position, with Shops as the screen that takes the tap.
    /// </summary>
    static void BuyRow(Player p, int row) { TapAt(p, UI_Shops.Inst._Items[row].transform.position, Shops); }

    [Fact]
    public void UnlockingOtterTakesItsPriceAndItsShopUpgrades()
    {
        Player p = TestGame.Town();
        // 29 is one short of the 30 shown, so Yes gives 2003 and the level stays 0. With 1000 the
        // unlock succeeds and leaves 970.
        GameMain.saveData.Money = 29;
        AddButton(p, "Scene1");
        Assert.Equal(S(2027).Replace("%v", "30"), Confirm());
        Yes(p);
        Assert.Equal(S(2003), Hint());
        Assert.Equal(0, GameMain.Inst.GetNpcLv(202).v1);
        GameMain.saveData.Money = 1000;
        AddButton(p, "Scene1");
        Yes(p);
        TestGame.ReadDialogue(p);
        Assert.Equal(1, GameMain.Inst.GetNpcLv(202).v1);
        Assert.Equal(970, GameMain.saveData.Money);
        Assert.False(TestGame.Active(G + "/Scene1/Add"));
        p.Do("click \"" + G + "/Scene1/House/Otter_lv1\" ClickOtter");
        TestGame.ReadDialogue(p);
        Assert.True(TestGame.Active(Shops));
        // Backdating the timer 10.5 minutes and stepping 1.1 s shows 5 of 35 coins. With one 2501
        // held, collecting pays 10, so Money goes from 970 to 980.
        GameMain.Inst.GetHouseSaveData(2002).Ticks = System.DateTime.Now.AddMinutes(-10.5).Ticks;
        p.Step(1.1f);
        Assert.Equal("5/35", TestGame.Label(Shops + "/Panel/Rent/CoinText"));
        Give(2501, 1);
        p.Do("click \"" + Shops + "\" GetRent");
        Assert.Equal(S(2019) + " 10", FloatHint());
        TestGame.ReadDialogue(p);
        Assert.Equal(980, GameMain.saveData.Money);
        Assert.Equal("0/35", TestGame.Label(Shops + "/Panel/Rent/CoinText"));
        p.Do("click \"" + Shops + "\" ClickUpgrade");
        // The upgrade price is 200, leaving 780 with both levels at 2. Forcing v1 to 10 makes the
        // next upgrade show 2115.
        Assert.StartsWith(S(2027).Replace("%v", "200 z "), Confirm());
        Yes(p);
        Assert.Equal(2, GameMain.Inst.GetNpcLv(202).v1);
        Assert.Equal(2, GameMain.Inst.GetHouseSaveData(2002).Home_Lv);
        Assert.Equal(780, GameMain.saveData.Money);
        GameMain.Inst.GetNpcLv(202).v1 = 10;
        p.Do("click \"" + Shops + "\" ClickUpgrade");
        Assert.Equal(S(2115), Hint());
    }

    [Fact]
    public void EliUnlocksAfterOtterAndSifyThenSifyUpgradesAndEliEnhances()
    {
        Player p = OtterShop();
        p.Do("click \"" + Shops + "\" Close");
        // Before Eli, Scene4 shows its add button and Scene5 is hidden; unlocking for 200 reveals
        // Scene5.
        Assert.True(TestGame.Active(G + "/Scene4/Add"));
        Assert.False(TestGame.Active(G + "/Scene5"));
        GameMain.saveData.Money = 1000;
        AddButton(p, "Scene4");
        Assert.Equal(S(2027).Replace("%v", "200"), Confirm());
        Yes(p);
        TestGame.ReadDialogue(p);
        Assert.Equal(1, GameMain.Inst.GetNpcLv(204).v1);
        Assert.Equal(800, GameMain.saveData.Money);
        Assert.True(TestGame.Active(G + "/Scene5"));
        p.Do("click \"" + G + "/Scene2/House/Sify_lv1\" ClickSify");
        TestGame.ReadDialogue(p);
        p.Do("click \"" + Shops + "\" ClickUpgrade");
        Yes(p);
        Assert.Equal(2, GameMain.Inst.GetNpcLv(203).v1);
        Assert.Equal(2, GameMain.Inst.GetHouseSaveData(2003).Home_Lv);
        Assert.Equal(600, GameMain.saveData.Money);
        p.Do("click \"" + G + "/Scene4/House/Eli_1\" ClickEli");
        TestGame.ReadDialogue(p);
        Assert.True(TestGame.Active("UI Root/UI_Enhance"));
    }

    [Fact]
    public void BuyingARowForCoinsGrantsItsItemAndLocksOneTimeRows()
    {
        Player p = OtterShop();
        GameMain.saveData.Money = 1000;
        // Row 0 costs 500 and sells once: its lock shows after the buy, and a second tap gives
        // 2035.
        BuyRow(p, 0);
        Assert.StartsWith(DataTableManager.GetItemData(3002).GetName(), Confirm());
        Yes(p);
        Assert.Equal(500, GameMain.saveData.Money);
        Assert.Equal("500 z", TestGame.Label(Shops + "/Panel/Money"));
        Assert.Equal(1, ItemManager.GetItemTotaly(3002));
        Assert.True(UI_Shops.Inst._Items[0]._Lock.activeSelf);
        BuyRow(p, 0);
        Assert.Equal(S(2035), Hint());
        BuyRow(p, 1);
        Yes(p);
        Assert.Equal(400, GameMain.saveData.Money);
        Assert.False(UI_Shops.Inst._Items[1]._Lock.activeSelf);
        // Row 1 costs 100 and stays open, so the grid holds exactly one 2035 label, and Split
        // returns 2 parts.
        Assert.Equal(2, Player.Show(Shops + "/_grid").Split("[label \"" + S(2035) + "\"]").Length);
        // At 99, row 1 is refused with 2003, leaving the single 2605 from the earlier buy.
        GameMain.saveData.Money = 99;
        BuyRow(p, 1);
        Assert.Equal(S(2003), Hint());
        Assert.Equal(1, ItemManager.GetItemTotaly(2605));
    }

    [Fact]
    public void RowSoldForAdsGrantsItsItemAfterItsAdsAndShowsTheCount()
    {
        Player p = OtterShop();
        ShopItems row = UI_Shops.Inst._Items[2];
        int money = GameMain.saveData.Money;
        // Row 2 is paid for by ads. Each Yes plus a 1.5 s step adds one to the count shown.
        Assert.Equal("0/2", row._ByVideo.Find("Text").GetComponent<UILabel>().text);
        BuyRow(p, 2);
        Assert.Equal(S(2088).Replace("%v", " 2 "), Confirm());
        Yes(p);
        p.Step(1.5f);
        Assert.Equal("1/2", row._ByVideo.Find("Text").GetComponent<UILabel>().text);
        Assert.Equal(S(2089).Replace("%v", " 1 "), FloatHint());
        Assert.Equal(money, GameMain.saveData.Money);
        BuyRow(p, 2);
        Assert.Equal(S(2088).Replace("%v", " 1 "), Confirm());
        Yes(p);
        p.Step(1.5f);
        // The second ad pays 100 with no other cost and resets the count to 0/2.
        Assert.Equal(money + 100, GameMain.saveData.Money);
        Assert.Equal("0/2", row._ByVideo.Find("Text").GetComponent<UILabel>().text);
    }
}
