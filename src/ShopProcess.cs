/*
 * Runs the click handlers of the shop and NPC objects on the main map. Most handlers play a scale
 * tween or a random dialogue and pass a callback that runs when the dialogue ends. The callback
 * then opens a shop or enhance UI, asks for a trade, grants items, or raises the v3 counter on the
 * value that GameMain.Inst.GetNpcLv returns; passing a threshold calls UI_Events.CheckEventActive.
 * The bell trade is cached in cacheBellChangeItems between ClickBell and its callbacks. Some
 * dialogues read DialogueProcess.Inst.ReplaceStr, which the handlers fill with item names or stage
 * levels.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ShopProcess : MonoBehaviour
{
    /// <summary>
    /// NPC whose level data and event checks these handlers use; CheckSpecialEvent treats 0 as no
    /// NPC.
    /// </summary>
    public ushort NpcID;
    /// <summary>
    /// Bell trade picked in ClickBell and read by ShowBellAsk and BellConfirm, so those two only
    /// make sense after ClickBell has set it.
    /// </summary>
    EffectData cacheBellChangeItems;
    // Use this for initialization
    void Start()
    {
        // Lets a drag that starts on this object scroll the main scroll view.
        UIDragScrollView _scrollViewDrag = gameObject.AddComponent<UIDragScrollView>();
        _scrollViewDrag.scrollView = UI_Main.Inst._scrollView;

        // 派 UIEventTrigger 事件
        EventDelegate.Add(transform.GetComponent<UIEventTrigger>().onPress, new EventDelegate.Callback(UI_Main.Inst.PanelPress));
        // Passes press and release on this object to the main panel handlers, so the object needs
        // a UIEventTrigger next to it.
        EventDelegate.Add(transform.GetComponent<UIEventTrigger>().onRelease, new EventDelegate.Callback(UI_Main.Inst.PanelRelease));
    }

    void Update()
    {

    }

    // 判断是否有特殊事件需要处理 
    public bool CheckSpecialEvent()
    {
        if (NpcID == 0) return false;
        // The NPC counts as special only when its v2 is exactly 1.
        return GameMain.Inst.GetNpcLv(NpcID).v2 == 1;
    }


    public void ClickOtter()
    {
        TransformUtil.PlayerTweenScale (transform);
		// Reads the shop effect entry at index v1 - 1 of NPC 202, so level 3 reads entry 2.
		EffectData eff = UI_Main.Inst.GetShopsEffData(202, (ushort)(GameMain.Inst.GetNpcLv(202).v1 - 1));
        List<ushort> list = new List<ushort>();
        // Each non-zero ParmE, ParmF or ParmG is a candidate dialogue ID; if all three are 0,
        // nothing is shown and the shop does not open.
        if (eff.ParmE != 0) list.Add((ushort)eff.ParmE);
        if (eff.ParmF != 0) list.Add((ushort)eff.ParmF);
        if (eff.ParmG != 0) list.Add((ushort)eff.ParmG);
        if(list.Count>0)
			DialogueProcess.Inst.ShowDialogue (list [UnityEngine.Random.Range (0, list.Count)], ShowOtterShop);
    }
    void ShowOtterShop()
    {
        // Runs when the dialogue ends and opens the shops UI on the Otter shop.
        GameMain.Inst.ShowUISingle(UIMember.UI_Shops, false);
        UI_Shops.Inst.Enter((int)Shops.Otter);
    }


    public void ClickSify()
    {
        TransformUtil.PlayerTweenScale (transform);
        // Same flow as ClickOtter, but for NPC 203 and the Sify shop.
        EffectData eff = UI_Main.Inst.GetShopsEffData(203, (ushort)(GameMain.Inst.GetNpcLv(203).v1 - 1));
        List<ushort> list = new List<ushort>();
        if (eff.ParmE != 0) list.Add((ushort)eff.ParmE);
        if (eff.ParmF != 0) list.Add((ushort)eff.ParmF);
        if (eff.ParmG != 0) list.Add((ushort)eff.ParmG);
		if(list.Count>0)
			DialogueProcess.Inst.ShowDialogue (list [UnityEngine.Random.Range (0, list.Count)], ShowSifyShop);
    }
	void ShowSifyShop()
    {
        GameMain.Inst.ShowUISingle(UIMember.UI_Shops, false);
        UI_Shops.Inst.Enter((int)Shops.Sify);
    }

    public void ClickHome()
    {
        UI_Main.Inst.ClickHouse();
    }

    public void ClickEli()
    {
        print("ClickEli");
        ushort[] lists = { 42, 43, 46 };
        // Picks one of the three dialogues with equal chance; the enhance UI opens after it ends.
        DialogueProcess.Inst.ShowDialogue(lists[UnityEngine.Random.Range(0, lists.Length)], AfterClickEli);
    }
    void AfterClickEli()
    {
        GameMain.Inst.ShowUISingle(UIMember.UI_Enhance, false);
        UI_Enhance.Inst.Enter();
    }

    //奇怪的貝爾
    public void ClickBell()
    {
        print("ClickBell");
        ushort[] lists = { 24, 25, 26 };

        // Bell trades are capped by saveData.BellCount; at 10 or more only dialogue 27 plays, with
        // no callback.
        if (GameMain.saveData.BellCount < 10)
        {

            List<DialogueData> list = DataTableManager.GetDialogueGroup(lists[UnityEngine.Random.Range(0, lists.Length)]);

            // Keeps only the entries of effect group 54 whose ParmF is at or below the player
            // level.
            List<EffectData> effDatas =
                DataTableManager.GetEffectGroup(54).
                Where(i => i.ParmF <= GameMain.saveData.Lv).
                ToList<EffectData>();

            // Weighted pick by ParmA, described at RandBellIndex.
            int index = RandBellIndex(effDatas);

            cacheBellChangeItems = effDatas[index];
            // ReplaceStr is set before ShowDialogue so the dialogue can show the name of the
            // wanted item.
            DialogueProcess.Inst.ReplaceStr = DataTableManager.GetItemData(cacheBellChangeItems.ParmB).GetName();
            DialogueProcess.Inst.ShowDialogue(list, ShowBellAsk);
        }
        else
        {
            DialogueProcess.Inst.ShowDialogue(27, null);
        }

    }
    void ShowBellAsk()
    {
        // Fills %v in table string 10062 with the item name plus "x" and the count ParmC.
        UI_Common.Inst.ShowConfirmWindow(DataTableManager.GetTableString(10062).
            Replace("%v", DataTableManager.GetItemData(cacheBellChangeItems.ParmB).GetName() + "x" + cacheBellChangeItems.ParmC), BellConfirm);
    }
    void BellConfirm()
    {
        print("Bell確認交換");
        // ParmB is the item given up, ParmC how many, ParmD the item received and ParmE its count.
        ushort itemID = cacheBellChangeItems.ParmB;
        ushort change = (ushort)cacheBellChangeItems.ParmD;
        // With fewer than ParmC of the item, only hint 2147 shows and nothing is spent.
        if (ItemManager.GetItemTotaly(itemID, true) < cacheBellChangeItems.ParmC)
        {
            UI_Common.Inst.ShowCommonHint(DataTableManager.GetTableString(2147).Replace("%v", DataTableManager.GetItemData(itemID).GetName()));
        }
        else
        {
            ItemManager.UseItemTotaly(itemID, (int)cacheBellChangeItems.ParmC, true);
            ItemUnit item = ItemManager.CreateItem(change, (ushort)cacheBellChangeItems.ParmE);
            ItemManager.AddItem(item);
            UI_Common.Inst.ShowGetItemHint(new List<ItemUnit>() { item });
            // A finished trade moves BellCount toward the cap of 10, and more than 20 trades
            // triggers the NPC event check.
            GameMain.saveData.BellCount++;
            EffectValues eff = GameMain.Inst.GetNpcLv(NpcID);
            eff.v3 += 1;
            if (eff.v3 > 20)
                UI_Events.CheckEventActive(NpcID);
        }
    }

    /// <summary>
    /// Cumulative weighted pick on ParmA. With weights 5, 3, 2 the total is 10 and rnd falls in
    /// 0..9: rnd 0–4 gives index 0, 5–7 gives 1 and 8–9 gives 2. If no running total exceeds rnd,
    /// for example with an empty list, the result stays -1.
    /// </summary>
    public static int RandBellIndex(List<EffectData> lists)
    {
        int amount = 0;
        for (int i = 0; i < lists.Count; i++)
        {
            amount += lists[i].ParmA;
        }
        int rnd = UnityEngine.Random.Range(0, amount);
        int allAmount = 0;
        int index = -1;
        for (int i = 0; i < lists.Count; i++)
        {
            allAmount += lists[i].ParmA;
            if (allAmount > rnd)
            {
                index = i;
                break;
            }
        }
        return index;
    }

    public void ClickAji()
    {
        print("ClickAji");
        EffectValues eff = GameMain.Inst.GetNpcLv(NpcID);
        // Aji's one-time event needs player level 70 or more, v2 still 0 and at least one item
        // 112. The event check runs right away, not after the dialogue.
        if (GameMain.saveData.Lv >= 70 && eff.v2 == 0 && ItemManager.GetItemTotaly(112, false) > 0)
        {
            DialogueProcess.Inst.ShowDialogue(61, AjiEvents);
            UI_Events.CheckEventActive(NpcID);
        }
        else
        {
            ushort[] lists = { 28, 29 };
            HouseSave hSave = GameMain.Inst.GetHouseSaveData(2008);
            // Check() is called on house save 2008 before Cur_Coin is read; AfterAji does the same
            // again.
            hSave.Check();
            if (hSave.Cur_Coin > 0)
            {
                // With coins waiting, a chat dialogue leads to collection; without them, dialogue
                // 30 plays and nothing follows.
                DialogueProcess.Inst.ShowDialogue(lists[UnityEngine.Random.Range(0, lists.Length)], AfterAji);
            }
            else
                DialogueProcess.Inst.ShowDialogue(30, null);
        }
    }

    void AjiEvents()
    {
        ItemUnit unit = ItemManager.CreateItem(3014, 1);
        ItemManager.AddItem(unit);
        UI_Common.Inst.ShowGetItemHint(unit);
        GameMain.Inst.Save();
    }

    void AfterAji()
    {
        HouseSave hSave = GameMain.Inst.GetHouseSaveData(2008);
        hSave.Check();
        // Coins are read again after the dialogue, so the amount paid is the value at collection
        // time.
        if (hSave.Cur_Coin > 0)
        {
			// Rates are refreshed before MoneyRate is used. For example, 40 coins at rate 1.5 pay
			// 60, and the int cast drops any fraction.
			GameMain.Inst.CheckRateStates();
            GameMain.Inst.AddMoney((int)(hSave.Cur_Coin*GameMain.Inst.MoneyRate), false);
            const ushort money_coin = 2602;
            // This coin item only feeds the reward hint; the money itself came from AddMoney
            // above.
            ItemUnit itemUnit = ItemManager.CreateItem(money_coin, (ushort)(hSave.Cur_Coin * GameMain.Inst.MoneyRate));
            UI_Common.Inst.ShowGetItemHint(new List<ItemUnit>() { itemUnit });
            // Collecting resets the house timer and adds one to this NPC's v3.
            hSave.ResetTime();
            GameMain.Inst.GetNpcLv(NpcID).v3 += 1;
        }
        else
            UI_Common.Inst.ShowFloatHint(DataTableManager.GetTableString(2020));
        // Player info refreshes in both branches.
        UI_Main.Inst.UpdatePlayerInfo();
    }


    // 阿嘎尼&阿塔尼
    public void ClickAganiAndAtani()
    {
        print("ClickAganiAndAtani");
        // Table string 10067 holds dialogue IDs separated by '#'; one is picked at random and
        // parsed, so "a#b" yields a or b.
        string lists = DataTableManager.GetTableString(10067);
        string[] li = lists.Split('#');
        DialogueProcess.Inst.ShowDialogue(ushort.Parse(li[UnityEngine.Random.Range(0, li.Length)]), null);
        EffectValues eff = GameMain.Inst.GetNpcLv(NpcID);
        eff.v3 += 1;
        // More than 50 clicks triggers the event check for this NPC and for NPC 208. The counter
        // is saved on every click.
        if (eff.v3 > 50)
        {
            UI_Events.CheckEventActive(NpcID);
            UI_Events.CheckEventActive(208);
        }
        GameMain.Inst.Save();

    }

    //奇怪的七
    public void ClickTsi()
    {
        print("ClickTsi");
        ushort[] lists = { 56, 57, 58 };
        DialogueProcess.Inst.ShowDialogue(lists[UnityEngine.Random.Range(0, lists.Length)], AskTsi);
    }
    void AskTsi()
    {
        // After the chat dialogue, a confirm window with string 2162 asks to give the item;
        // confirming runs GiveTsi.
        UI_Common.Inst.ShowConfirmWindow(DataTableManager.GetTableString(2162), GiveTsi);
    }

    void GiveTsi()
    {
        // Needs at least one item 2605, and one is spent on every attempt.
        if (ItemManager.GetItemTotaly(2605, true) > 0)
        {
            ItemManager.UseItemTotaly(2605, 1, false);
            // Range(0, 101) yields 0..100, so values 0..24 are 25 of 101 outcomes, about 24.8%,
            // and show hint 2163 with no prize.
            if (UnityEngine.Random.Range(0, 101) < 25)
            {
                UI_Common.Inst.ShowFloatHint(2163);
            }
            else
            {
                List<EffectData> prizeGroup = DataTableManager.GetEffectGroup(55);
                // Otherwise a weighted prize from effect group 55 gives ParmB items, ParmC of
                // them.
                int index = CommonFunction.RandEffectIndex(prizeGroup);
                ItemUnit item = ItemManager.CreateItem(prizeGroup[index].ParmB, (ushort)prizeGroup[index].ParmC);
                ItemManager.AddItem(item);
                UI_Common.Inst.ShowGetItemHint(item);
            }
            EffectValues eff = GameMain.Inst.GetNpcLv(NpcID);
            // Every attempt counts, prize or not; more than 20 triggers the event check.
            eff.v3 += 1;
            if (eff.v3 > 20)
                UI_Events.CheckEventActive(NpcID);
        }
        else
            UI_Common.Inst.ShowCommonHint(DataTableManager.GetTableString(2147).Replace("%v", DataTableManager.GetTableString(2605)));
    }

    //塔吉回到家
    public void ClickTakit()
    {
        print("ClickTakit");
        // Holding item 2604 leads to the exchange after dialogue 41; without it, dialogue 39 or 40
        // plays.
        if (ItemManager.GetItemTotaly(2604, true) > 0)
            DialogueProcess.Inst.ShowDialogue(41, AfterClickTakit);
        else
        {
            ushort[] ids = { 39, 40 };
            DialogueProcess.Inst.ShowDialogue(ids[UnityEngine.Random.Range(0, ids.Length)], null);
        }
    }

    void AfterClickTakit()
    {
        // Spends one item 2604, grants one item 4007 and runs the event check.
        ItemManager.UseItemTotaly(2604, 1, true);
        ItemUnit item = ItemManager.CreateItem(4007, 1);
        ItemManager.AddItem(item);
        UI_Common.Inst.ShowGetItemHint(new List<ItemUnit>() { item });
        UI_Events.CheckEventActive(NpcID);
    }


    #region Poet

    //永援
    public void ClickPoet()
    {
        print("ClickPoet");
        EffectValues eff = GameMain.Inst.GetNpcLv(NpcID);
        // Holding item 2606 starts the poet event chain; otherwise a chat or a doll hint plays.
        if (ItemManager.GetItemTotaly(2606, false) > 0)
        {
            DialogueProcess.Inst.ShowDialogue(59, PoetEvent);
        }
        else
        {
            // Range(0, 100) yields 0..99, so "> 50" holds for 51..99, 49 of 100 outcomes, and
            // gives plain chat.
            if (UnityEngine.Random.Range(0, 100) > 50)
            {
                ushort[] lists = { 37, 47, 48 };
                DialogueProcess.Inst.ShowDialogue(lists[UnityEngine.Random.Range(0, lists.Length)], null);
            }
            else
            {
                // Picks a random doll and collects each distinct stage level whose Doll1 is that
                // doll.
                List<ItemData> dolls = DataTableManager.GetIllasItem();
                ItemData data = dolls[UnityEngine.Random.Range(0, dolls.Count)];
                List<StageData> stage = DataTableManager.GetAllStageData();
                List<ushort> stageLv = new List<ushort>();
                for (int i = 0; i < stage.Count; i++)
                {
                    if (stage[i].Doll1 == data.ID && !stageLv.Contains(stage[i].Lv))
                    {
                        stageLv.Add(stage[i].Lv);
                    }
                }
                // A doll that appears in no stage falls back to dialogue 37.
                if (stageLv.Count == 0)
                {
                    DialogueProcess.Inst.ShowDialogue(37, null);
                    print("沒串的娃娃:" + data.GetName());
                }
                else
                {
                    DialogueProcess.Inst.ShowDialogue(38, null);
                    string text = string.Empty;
                    for (int i = 0; i < stageLv.Count; i++)
                    {
                        text += "Lv" + stageLv[i] + ",";
                    }
                    // Drops the trailing comma, so "Lv3,Lv7," becomes "Lv3,Lv7"; the list is not
                    // empty on this branch.
                    text = text.Substring(0, text.Length - 1);
                    // A "*" marks a doll that is not yet in IllasRecord.
                    string name = GameMain.Inst.IllasRecord.ContainsKey(data.ID) ? data.GetName() : (data.GetName() + "*");
                    // String 10103 gets the doll name for %a and the level list for %b.
                    string str = DataTableManager.GetTableString(10103).Replace("%a", name).Replace("%b", text);
                    DialogueProcess.Inst.ReplaceStr = str;
                }
            }
        }
    }

    void PoetEvent()
    {
        // Asks whether to hand over item 2606, whose name replaces %v in string 2178.
        UI_Common.Inst.ShowConfirmWindow(DataTableManager.GetTableString(2178).Replace("%v", DataTableManager.GetTableString(2606)), PoetEventConfirm);
    }

    void PoetEventConfirm()
    {
        // Holding is checked again at confirm time; without the item, hint 2046 shows.
        if (ItemManager.GetItemTotaly(2606, true) <= 0)
            UI_Common.Inst.ShowCommonHint(2046);
        else
            DialogueProcess.Inst.ShowDialogue(60, AfterPoetEventConfirm);
    }

    void AfterPoetEventConfirm()
    {
        // Spends one 2606, runs the event check, grants item 3719 and saves.
        ItemManager.UseItemTotaly(2606, 1, true);
        UI_Events.CheckEventActive(NpcID);
        ItemUnit item = ItemManager.CreateItem(3719, 1);
        ItemManager.AddItem(item);
        UI_Common.Inst.ShowGetItemHint(item);
        GameMain.Inst.Save();
    }

    #endregion

}
