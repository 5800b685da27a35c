/*
 * Exercises the bag view (showing, selling, locking and equipping items and selling all dolls) by
 * giving items to a town player, then tapping slots and clicking UI_Items handlers. Items are
 * found by id through the first matching slot or pack entry, so with duplicates each test acts on
 * that first one.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

public class BagTests
{
    const string Items = "UI Root/UI_Items", Hint = Items + "/Hint";

    static Player Town(params ushort[] ids)
    {
        Player p = TestGame.Town();
        // Each id adds one item, so a repeated id stacks: Town(1003, 1003) makes the slot read x2.
        foreach (ushort id in ids) Give(id, 1);
        return p;
    }

    /// <summary>
    /// First throws when no pack item has that id.
    /// </summary>
    public static int Uid(ushort id) { return GameMain.Inst.ItemPack.Values.First(i => i.Id == id).Uid; }

    static void OpenBag(Player p) { Menu(p, 1); }

    /// <summary>Taps the bag slot holding item id: the pointer on the slot, then the panel's tap handler.</summary>
    internal static void Tap(Player p, ushort id) { TapAt(p, UI_Items.Inst.Items.First(s => s.IsActive && s.iUnit.Id == id).trans.position, Items, "ClickItemPanel"); }

    [Fact]
    public void TappingASlotShowsTheItemAndSellingItPaysItsPrice()
    {
        Player p = Town(1003, 1003);
        OpenBag(p);
        Tap(p, 1003);
        Assert.True(TestGame.Active(Hint));
        Assert.Equal("x2", TestGame.Label(Hint + "/Item/Label"));
        Assert.StartsWith(S(51003) + "\n", TestGame.Label(Hint + "/Item/Dis"));
        Assert.False(TestGame.Active(Hint + "/Equip"));
        int money = GameMain.saveData.Money;
        p.Do("click \"" + Items + "\" SellItem");
        // Selling the stack of two pays 40, and afterwards no 1003 is left.
        Assert.Equal(S(2025) + "\n[FFFF00]40 z[-]", Confirm());
        Yes(p);
        Assert.Equal(money + 40, GameMain.saveData.Money);
        Assert.False(ItemManager.CheckHasItem(1003));
        Assert.False(TestGame.Active(Hint));
    }

    [Fact]
    public void EquipAndUnequipFillAndEmptyTheSlotOfEachKind()
    {
        Player p = Town(3002, 3101, 3201, 3301);
        ushort[] ids = { 3002, 3101, 3201, 3301 }, kindStr = { 2120, 2118, 2117, 2119 };
        for (int part = 0; part < 4; part++)
        {
            OpenBag(p);
            Tap(p, ids[part]);
            Assert.EndsWith(S(2116) + " " + S(kindStr[part]), TestGame.Label(Hint + "/Item/Status"));
            p.Do("click \"" + Items + "\" ClickEquip");
            Assert.Equal(Uid(ids[part]), GameMain.Inst.GetEquipID(part));
            Assert.Equal(S(2044).Replace("%v", S(DataTableManager.GetItemData(ids[part]).NameID)), FloatHint());
            Assert.False(TestGame.Active(Items));
            OpenBag(p);
            Assert.True(UI_Items.Inst.Items.First(s => s.ID == Uid(ids[part]))._equiped.gameObject.activeSelf);
            Tap(p, ids[part]);
            Assert.False(TestGame.Active(Hint + "/Equip"));
            // Slot 0's item shows no UnEquip button, so the loop leaves it equipped; the other
            // three are unequipped back to 0.
            Assert.Equal(part > 0, TestGame.Active(Hint + "/UnEquip"));
            if (part == 0) continue;
            p.Do("click \"" + Items + "\" ClickUnEquip");
            Assert.Equal(0, GameMain.Inst.GetEquipID(part));
        }
    }

    [Fact]
    public void LockedEquippedOrPricelessItemsAreNotSoldAndSellAllTakesOnlyFreeDollsAtTheCharmRate()
    {
        Player p = Town(1001, 1001, 1001, 1002, 1005, 3101, 2501);
        GameMain.Inst.SetEquipID(1, Uid(3101));
        OpenBag(p);
        Tap(p, 1005);
        p.Do("click \"" + Items + "\" SetLocked");
        Assert.Equal("icon_lock", GameObject.Find(Hint + "/Lock").GetComponent<UISprite>().spriteName);
        Assert.Equal(S(2056), FloatHint());
        int money = GameMain.saveData.Money;
        // 3001 is not among Town's arguments but is expected in the pack at the end. It draws hint
        // 2034, while the locked 1005 and the equipped 3101 draw 2046, and none sets a confirm
        // callback.
        foreach (ushort id in new ushort[] { 1005, 3101, 3001 })
        {
            Tap(p, id);
            p.Do("click \"" + Items + "\" SellItem");
            Assert.Equal(S(id == 3001 ? 2034u : 2046u), TestGame.Hint());
            Assert.Null(UI_Common.Inst.onConfirmYes);
        }
        p.Do("click \"" + Items + "\" SellAllDoll");
        // Sell all takes only the three 1001 and the 1002, paying 50 in total.
        Assert.Equal(S(2055) + "\n[FFFF00]50 z", Confirm());
        Yes(p);
        Assert.Equal(money + 50, GameMain.saveData.Money);
        Assert.Equal(new ushort[] { 1005, 2501, 3001, 3101 }, GameMain.Inst.ItemPack.Values.Select(i => i.Id).OrderBy(i => i));
        Assert.True(UI_Items.Inst.Items.First(s => s.ID == Uid(1005))._lock.activeSelf);
        Tap(p, 1005);
        p.Do("click \"" + Items + "\" SetLocked");
        Assert.Equal("icon_unlock", GameObject.Find(Hint + "/Lock").GetComponent<UISprite>().spriteName);
        p.Do("click \"" + Items + "\" SellItem");
        // Once unlocked, 1005 sells for 160, and this text ends with [-], unlike the sell-all one.
        Assert.Equal(S(2025) + "\n[FFFF00]160 z[-]", Confirm());
    }
}
