/*
 * Builds and runs a bag window over GameMain.Inst.ItemPack. Wake caches the grid, scroll view,
 * panel and hint transforms and seeds Items with the grid's first slot, so it must run before
 * Enter or ShowItemWithKind. Those two size the slot list to the pack, hide every slot, then fill
 * the first slots with sorted or filtered items. Tapping a slot opens the hint through ShowHint,
 * which stores the item's Uid in cacheItemUid; SellItem, ClickEquip, ClickUnEquip and SetLocked
 * all act on that cached Uid. Sales pass through a confirm window whose callback deletes items,
 * saves and rebuilds the list by calling Enter again.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UI_Items : MonoBehaviour
{
    /// <summary>
    /// Set by Wake and null until then, so code that reads UI_Items.Inst before Wake gets null.
    /// </summary>
    public static UI_Items Inst = null;

    private UIGrid _Grid = null;
    private UIScrollView _ScrollView = null;
    private Transform _Panel = null;
    private Transform _Hint = null;


    public delegate void OnItemClose();
    /// <summary>
    /// Close invokes this once and then clears it, so a caller that opens the bag for a one-off
    /// purpose must set it again on every opening.
    /// </summary>
    public OnItemClose onItemClose = null;


    public delegate void OnItemClick(ItemUnit iu);
    /// <summary>
    /// When set, ShowHint passes the tapped item to this callback instead of opening the hint;
    /// Close resets it to null.
    /// </summary>
    public OnItemClick onItemClick = null;


    //長按處理
    public float PressTimer = 0f;
    /// <summary>
    /// OnPanelPress records the press position in ClickPos, sets IsPress and restarts PressTimer at
    /// 0.
    /// </summary>
    public bool IsPress = false;
    /// <summary>
    /// While true, ShowHint sends a tap to CheckPressItem as a selection toggle instead of opening
    /// the hint; OnPanelPress sets it back to false.
    /// </summary>
    public bool InSelect = false;
    public Vector3 ClickPos = Vector3.zero;

    /// <summary>
    /// Slot pool reused across refreshes. It starts with the slot already under the grid, and a
    /// slot whose ID is 0 counts as empty in OnPanelMove.
    /// </summary>
    public List<ItemSlot> Items = new List<ItemSlot>();

    /// <summary>
    /// Uid of the item shown in the hint. ShowHint writes it and a completed sale resets it to 0;
    /// the sell, equip, unequip and lock actions look the item up by this key because their buttons
    /// pass no item.
    /// </summary>
    private int cacheItemUid = 0;

	/// <summary>
	/// Must be called before any other member. It resolves children by path, so renaming
	/// "Panel/Scroll View/Grid" or any of its parents makes these lookups fail. Hooking onClipMove
	/// lets OnPanelMove show or hide slots as the list scrolls.
	/// </summary>
	public void Wake()
    {
        Inst = this;

		_Grid = transform.Find("Panel/Scroll View/Grid").GetComponent<UIGrid>();
		_ScrollView = transform.Find("Panel/Scroll View").GetComponent<UIScrollView>();


        _ScrollView.GetComponent<UIPanel>().onClipMove = OnPanelMove;

        //初始化清單
        Items.Clear();
        // The grid's first child becomes slot 0, so the pool always begins with the slot placed in
        // the scene.
        Items.Add(_Grid.GetChild(0).GetComponent<ItemSlot>());

        _Panel = transform.Find("Panel");
        _Hint = transform.Find("Hint");

    }


    private void Update()
    {

    }

    //新的ㄉ視窗
    public void Enter()
    {
        UI_Common.Inst.SetMenuActive(false);
        TransformUtil.SetActive(_Panel, true);
        TransformUtil.SetActive(_Hint, false);

        // The loop below indexes Items up to the pack's count, so this call has to leave at least
        // that many slots.
        CommonFunction.CommonInitSize<ItemSlot>(GameMain.Inst.ItemPack.Count, Items, _Grid);

        // Every slot is hidden and its ID zeroed first, so slots left over from a larger earlier
        // pack do not show stale items.
        DisableAll();

        print("當前包包:" + GameMain.Inst.ItemPack.Count + "");
        // Sorted by Kind, so a pack holding Kinds 3, 1, 3 lists the Kind 1 item first. Items of
        // the same Kind keep their enumeration order because OrderBy is stable.
        List<ItemUnit> iSave = GameMain.Inst.ItemPack.Values.OrderBy(i => i.Kind).ToList();
        for (int i = 0; i < iSave.Count; i++)
        {
            Items[i].Init(iSave[i]);
        }

        _Grid.Reposition();

        // The NoItem label shows a table string only when the pack is empty; otherwise it is
        // cleared.
        _Panel.Find("NoItem").GetComponent<UILabel>().text = GameMain.Inst.ItemPack.Count <= 0 ? DataTableManager.GetTableString(2026) : string.Empty;
        TransformUtil.SetNGUILabel(_Panel.Find("Compelete"), DataTableManager.GetTableString(2185) + GameMain.Inst.ItemPack.Count + "");
        TransformUtil.SetNGUILabel(transform.Find("Panel/Title/Label"), 2125);
        TransformUtil.SetNGUILabel(transform.Find("Panel/SellAll/Label"), 2184);
    }

    //新的ㄉ視窗
    public void ShowItemWithKind(byte k)
    {
        UI_Common.Inst.SetMenuActive(false);
        TransformUtil.SetActive(_Panel, true);
        TransformUtil.SetActive(_Hint, false);

        // Sized by the whole pack, not the filtered count, so there are enough slots whatever k
        // is.
        CommonFunction.CommonInitSize<ItemSlot>(GameMain.Inst.ItemPack.Count, Items, _Grid);

        DisableAll();

        print("當前包包:" + GameMain.Inst.ItemPack.Count + "");
        // Only items whose Kind equals k are listed, in enumeration order; the labels below use
        // this filtered count, not the pack total.
        List<ItemUnit> iSave = GameMain.Inst.ItemPack.Values.Where(i=>i.Kind == k).ToList();
        for (int i = 0; i < iSave.Count; i++)
        {
            Items[i].Init(iSave[i]);
        }

        _Grid.Reposition();

        _Panel.Find("NoItem").GetComponent<UILabel>().text = iSave.Count <= 0 ? DataTableManager.GetTableString(2026) : string.Empty;
        TransformUtil.SetNGUILabel(_Panel.Find("Compelete"), "Total:" + iSave.Count + "");
    }

    //Disable所有slot
    private void DisableAll()
    {
        for (int i = 0; i < Items.Count; i++)
        {
            Items[i].SetActive(false);
            // ID 0 marks the slot empty, and OnPanelMove relies on that to skip it.
            Items[i].ID = 0;
        }
    }

    /// <summary>
    /// The order of checks decides the outcome: select mode comes first, then an external
    /// onItemClick, and only after both is the detail hint filled in. In select mode iu is ignored
    /// and the pointer position picks the slot.
    /// </summary>
    public void ShowHint(ItemUnit iu)
    {

		if (InSelect)
		{
			CheckPressItem();
			return;
		}

		if (onItemClick != null)
        {
            onItemClick(iu);
            return;
        }

        TransformUtil.SetActive(_Hint, true);

        TransformUtil.PlayerTweener(_Hint);

        _Hint.Find("Item/Pic").GetComponent<UISprite>().spriteName = iu.Art;
        TransformUtil.SetNGUILabel(_Hint.Find("Item/Label"), "x" + iu.Amount);
        // Price uses N0 group separators, so 12500 shows as 12,500 under an English culture.
        TransformUtil.SetNGUILabel(_Hint.Find("Item/Dis"), iu.Name + "\n" + DataTableManager.GetTableString(2028) + " " + iu.iData.Weight + "\n[FFFF00]" + DataTableManager.GetTableString(2024) + " " + iu.iData.Price.ToString("N0") + " z");

        TransformUtil.SetNGUILabel(_Hint.Find("Item/Content"), iu.Dis);


        cacheItemUid = iu.Uid;

        TransformUtil.SetNGUILabel(_Hint.Find("Sell/Label"), 2049);
        TransformUtil.SetNGUILabel(_Hint.Find("Equip/Label"), 2047);
        TransformUtil.SetNGUILabel(_Hint.Find("UnEquip/Label"), 2048);

        // Equip shows for Kinds 1 to 4 while the item is not equipped, but UnEquip shows only for
        // Kinds 2 to 4. An equipped Kind 1 item therefore offers neither button.
        TransformUtil.SetActive(_Hint.Find("Equip"), (iu.Kind == 1 || iu.Kind == 2 || iu.Kind == 3 || iu.Kind == 4) && (!iu.CheckIsEquiped()));
        TransformUtil.SetActive(_Hint.Find("UnEquip"), (iu.Kind == 2 || iu.Kind == 3 || iu.Kind == 4) &&  iu.CheckIsEquiped());

        string status = string.Empty;
        if (iu.Str != 0)
            status += DataTableManager.GetTableString(2029) + " " + iu.Str + "\n";
        if (iu.Spd != 0)
            status += DataTableManager.GetTableString(2054) + " " + (iu.Spd / 100f).ToString("0.00") + "\n";
        if (iu.Luk != 0)
            status += DataTableManager.GetTableString(2094) + " " + iu.Luk + "\n";
        // A line naming the slot type is added only for Kinds 1 to 4. It has no trailing newline,
        // so it must stay last.
        if (iu.Kind == 1)
            status += DataTableManager.GetTableString(2116) + " " + DataTableManager.GetTableString(2120);
        else if (iu.Kind == 2)
            status += DataTableManager.GetTableString(2116) + " " + DataTableManager.GetTableString(2118);
        else if (iu.Kind == 3)
            status += DataTableManager.GetTableString(2116) + " " + DataTableManager.GetTableString(2117);
        else if (iu.Kind == 4)
            status +=  DataTableManager.GetTableString(2116) + " " + DataTableManager.GetTableString(2119);
        TransformUtil.SetNGUILabel(_Hint.Find("Item/Status"), status);

        _Hint.Find("Lock").GetComponent<UISprite>().spriteName = iu.IsLocked ?"icon_lock" : "icon_unlock";

    }

    /// <summary>
    /// Checks before asking. Zero-price items are refused with one hint, and equipped or locked
    /// items with another. Otherwise CheckRateStates runs before MoneyRate is read, so the quote
    /// uses the current rate; for example Amount 3, Price 200 and MoneyRate 1.5 quote 900 z.
    /// </summary>
    public void SellItem()
    {
        if (GameMain.Inst.ItemPack.ContainsKey(cacheItemUid))
        {
            ItemUnit iunit = GameMain.Inst.ItemPack[cacheItemUid];
            if (iunit.iData.Price == 0)
            {
                UI_Common.Inst.ShowCommonHint(DataTableManager.GetTableString(2034), null);
                return;
            }

            if(iunit.CheckIsEquiped() || iunit.IsLocked)
            {
                UI_Common.Inst.ShowCommonHint(DataTableManager.GetTableString(2046), null);
                return;
            }

            GameMain.Inst.CheckRateStates();
            UI_Common.Inst.ShowConfirmWindow(DataTableManager.GetTableString(2025) + "\n[FFFF00]" + (iunit.Amount * iunit.iData.Price * GameMain.Inst.MoneyRate).ToString("N0") + " z[-]" , ConfirmSell);
        }
        else
        {
            print("[ERROR]錯誤 UID不存在:" + cacheItemUid);
        }
    }

    /// <summary>
    /// Runs as the confirm window's callback and looks the item up again by cacheItemUid. After the
    /// money is added, the item is deleted, the cached Uid is cleared and Enter rebuilds the list.
    /// Save runs on both branches.
    /// </summary>
    private void ConfirmSell()
    {
        if (GameMain.Inst.ItemPack.ContainsKey(cacheItemUid))
        {
            ItemUnit iunit = GameMain.Inst.ItemPack[cacheItemUid];
            GameMain.Inst.AddMoney((int)(iunit.Amount * iunit.iData.Price),true);

            UI_Common.Inst.ShowFloatHint("[FFFF00]" + DataTableManager.GetTableString(2019) + iunit.Amount * iunit.iData.Price * GameMain.Inst.MoneyRate + " z[-]");
            ItemManager.DeleteItem(cacheItemUid);

            cacheItemUid = 0;

            Enter();
            UI_Main.Inst.UpdatePlayerInfo();
            SoundManager.Inst.PlaySound("money2");
        }
        else
        {
            print("[ERROR]錯誤 UID不存在:" + cacheItemUid);
        }
        GameMain.Inst.Save();
    }


    /// <summary>
    /// Tests the pointer against active slots in list order, and only the first slot hit opens its
    /// hint.
    /// </summary>
    public void ClickItemPanel()
    {
        Vector3 mousePosition = GameMain.GetUICamClickPos();

        for (int i = 0; i < Items.Count; i++)
        {
            if (Items[i].IsActive && Items[i].IsInClickRange(mousePosition))
            {
                TransformUtil.PlayerTweenScale(Items[i].trans);
                ShowHint(Items[i].iUnit);
                break;
            }
        }
    }


    //長按物品
    public bool CheckPressItem()
    {
        // Uses the same hit test as ClickItemPanel but marks the slot selected instead of opening
        // the hint. Locked or equipped items are checked before zero-price ones, each returning
        // false with a hint. It also returns false when no slot is under the pointer, and true
        // only when a slot was selected.
        Vector3 mousePosition = GameMain.GetUICamClickPos();

        for (int i = 0; i < Items.Count; i++)
        {
            if (Items[i].IsActive && Items[i].IsInClickRange(mousePosition))
            {
                ItemUnit iu = Items[i].iUnit;
                if(iu.IsLocked || iu.CheckIsEquiped())
                {
                    UI_Common.Inst.ShowCommonHint(DataTableManager.GetTableString(2046), null);
                    return false;
                }

                if(iu.Price == 0)
                {
                    UI_Common.Inst.ShowCommonHint(DataTableManager.GetTableString(2034), null);
                    return false;
                }

                Items[i].SetSelActive(true);
                return true;
            }
        }


        return false;
    }

    /// <summary>
    /// Hides the window, restores the menu, fires onItemClose at most once, then drops both
    /// callbacks so the next opener starts clean.
    /// </summary>
    public void Close()
    {
        gameObject.SetActive(false);
        UI_Common.Inst.SetMenuActive(true);

        if(onItemClose != null)
        {
            onItemClose();
            onItemClose = null;
        }

        onItemClick = null;
    }

    /// <summary>
    /// Adds up Amount over every pack entry with this Id, since several entries may share an Id;
    /// returns 0 when none match.
    /// </summary>
    public int GetItemAmount(ushort id)
    {
        int count = 0;
        foreach (ItemUnit item in GameMain.Inst.ItemPack.Values)
        {
            if (item.Id == id)
                count += item.Amount;
        }

        return count;
    }


    /// <summary>
    /// Kinds 1 to 4 map to equip slots 0 to 3. For Kinds 2 to 4 the matching player part is
    /// reloaded after Close, and any other Kind only shows a hint. UpdatePlayerInfo runs in every
    /// case.
    /// </summary>
    public void ClickEquip()
    {
        ItemUnit iu = GameMain.Inst.ItemPack[cacheItemUid];
        if(iu.Kind == 1)
        {
            GameMain.Inst.SetEquipID(0, iu.Uid);
            UI_Common.Inst.ShowFloatHint(DataTableManager.GetTableString(2044).Replace("%v", iu.Name));
            Close();
            SoundManager.Inst.PlaySound("s_102");
        }
        else if (iu.Kind == 2)
        {
            GameMain.Inst.SetEquipID(1, iu.Uid);
            UI_Common.Inst.ShowFloatHint(DataTableManager.GetTableString(2044).Replace("%v", iu.Name));
            Close();
            UI_Main.Inst.movePlayer.LoadEquipHead();
            SoundManager.Inst.PlaySound("s_102");
        }
        else if (iu.Kind == 3)
        {
            GameMain.Inst.SetEquipID(2, iu.Uid);
            UI_Common.Inst.ShowFloatHint(DataTableManager.GetTableString(2044).Replace("%v", iu.Name));
            Close();
            UI_Main.Inst.movePlayer.LoadEquipCloth();
            SoundManager.Inst.PlaySound("s_102");
        }
        else if (iu.Kind == 4)
        {
            GameMain.Inst.SetEquipID(3, iu.Uid);
            UI_Common.Inst.ShowFloatHint(DataTableManager.GetTableString(2044).Replace("%v", iu.Name));
            Close();
            UI_Main.Inst.movePlayer.LoadEquipHead_Mid();
            SoundManager.Inst.PlaySound("s_102");
        }
        else
        {
            UI_Common.Inst.ShowFloatHint(DataTableManager.GetTableString(2043));
        }


        UI_Main.Inst.UpdatePlayerInfo();
    }

    /// <summary>
    /// Empties slot 1, 2 or 3 by setting its ID to 0, following the Kind-to-slot mapping of
    /// ClickEquip. Kind 1 has no unequip path here.
    /// </summary>
    public void ClickUnEquip()
    {
        ItemUnit iu = GameMain.Inst.ItemPack[cacheItemUid];
        if (iu.Kind == 2)
        {
            GameMain.Inst.SetEquipID(1, 0);
            UI_Common.Inst.ShowFloatHint(DataTableManager.GetTableString(2048) + " " + iu.Name);
            Close();
            UI_Main.Inst.movePlayer.LoadEquipHead();
            SoundManager.Inst.PlaySound("s_102");
        }
        else if(iu.Kind == 3)
        {
            GameMain.Inst.SetEquipID(2, 0);
            UI_Common.Inst.ShowFloatHint(DataTableManager.GetTableString(2048) + " " + iu.Name);
            Close();
            UI_Main.Inst.movePlayer.LoadEquipCloth();
            SoundManager.Inst.PlaySound("s_102");
        }
        else if (iu.Kind == 4)
        {
            GameMain.Inst.SetEquipID(3, 0);
            UI_Common.Inst.ShowFloatHint(DataTableManager.GetTableString(2048) + " " + iu.Name);
            Close();
            UI_Main.Inst.movePlayer.LoadEquipHead_Mid();
            SoundManager.Inst.PlaySound("s_102");
        }
        else
        {
            UI_Common.Inst.ShowFloatHint(DataTableManager.GetTableString(2043));
        }

        UI_Main.Inst.UpdatePlayerInfo();
    }

    /// <summary>
    /// Toggles the lock on the cached item and refreshes only the hint's lock icon; the slot list
    /// is not rebuilt.
    /// </summary>
    public void SetLocked()
    {
        ItemUnit iu = GameMain.Inst.ItemPack[cacheItemUid];
        if (iu.IsLocked)
        {
            iu.SetLock(false);
            UI_Common.Inst.ShowFloatHint(2057);
        }
        else
        {
            iu.SetLock(true);
            UI_Common.Inst.ShowFloatHint(2056);
        }

        _Hint.Find("Lock").GetComponent<UISprite>().spriteName = iu.IsLocked ? "icon_lock" : "icon_unlock";
    }


    /// <summary>
    /// Totals Price times Amount for every unlocked Kind 7 item, truncating each product to int,
    /// and asks for confirmation with the rate applied. For example, unlocked entries of 2 x 150
    /// and 1 x 99 total 399, quoted as 399 times MoneyRate.
    /// </summary>
    public void SellAllDoll()
    {
        int addMoney = 0;
        foreach(ItemUnit i in GameMain.Inst.ItemPack.Values)
        {
            if(i.Kind == 7)
            {
                if(!i.IsLocked)
                   addMoney += (int)(i.Price * i.Amount);
            }
        }

        GameMain.Inst.CheckRateStates();
        UI_Common.Inst.ShowConfirmWindow(DataTableManager.GetTableString(2055) + "\n[FFFF00]" + (addMoney * GameMain.Inst.MoneyRate).ToString("N0") + " z" ,ConfirmSellAllDoll);
    }

    private void ConfirmSellAllDoll()
    {
        int addMoney = 0;
        // Uids are collected here and deleted after the loop, so the pack is not changed while its
        // Values are being enumerated.
        List<int> checkDelete = new List<int>();
        foreach (ItemUnit i in GameMain.Inst.ItemPack.Values)
        {
            if (i.Kind == 7)
            {
                if (!i.IsLocked)
                {
                    addMoney += (int)(i.Price * i.Amount);
                    checkDelete.Add(i.Uid);
                }
            }
        }

        for(int i= 0;i< checkDelete.Count;i++)
        {
            ItemManager.DeleteItem(checkDelete[i]);
        }

        UI_Common.Inst.ShowFloatHint(DataTableManager.GetTableString(2019) + " " + (addMoney * GameMain.Inst.MoneyRate).ToString("N0") + " z");
        SoundManager.Inst.PlaySound("money2");
        UI_Main.Inst.UpdatePlayerInfo();

        // Enter rebuilds the list from the pack now that the deletions are done.
        Enter();

        GameMain.Inst.AddMoney(addMoney,true);
        GameMain.Inst.Save();


        // UI_Stage may not exist, so its status is refreshed only when an instance is present.
        if (UI_Stage.Inst != null)
        {
            UI_Stage.Inst.UpdateStatus();
        }


        UI_Main.Inst.UpdatePlayerInfo();

    }

    /// <summary>
    /// The panel calls this on each clip move. Each filled slot (ID not 0) is shown or hidden by
    /// CheckVerticle against the panel's world y, and empty slots stay hidden.
    /// </summary>
    private void OnPanelMove(UIPanel panel)
    {
        for (int i = 0; i < Items.Count; i++)
        {
            if (Items[i].ID == 0)
                continue;

            Items[i].SetActive(Items[i].CheckVerticle(panel.transform.position.y));
        }
    }

    /// <summary>
    /// Starts a new press: records the screen position, sets IsPress, zeros PressTimer and leaves
    /// select mode.
    /// </summary>
    public void OnPanelPress()
    {
        ClickPos = Input.mousePosition;
        IsPress = true;
        PressTimer = 0f;

        InSelect = false;
    }
}
