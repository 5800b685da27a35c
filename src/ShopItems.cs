/*
 * Shows one shop entry and handles buying it, driven by an EffectData whose ParmB is the item ID
 * and ParmC the quantity. ParmD is the coin price. With ParmE 0, the entry locks once the item is
 * owned. A non-zero ParmF enables buying with ads, ParmG is the ads needed, and progress is kept
 * in the shop save's v1. Buy routes a click: a locked entry shows a hint, a video entry goes
 * through a confirm window, an ad and AfterBuyWithAD, and otherwise the money is checked before a
 * confirm window and ConfirmBuy. Both purchase paths re-run Init and save.
 */
using UnityEngine;

public class ShopItems : MonoBehaviour
{
    public UISprite _Pic; 
    public UILabel _Name;
    public UILabel _Dis;
    public UILabel _Amount;
    public GameObject _Lock;
    public UILabel _Lock_Text;
    public EffectData eData;

    //影片宣傳相關
    public Transform _ByVideo;

    /// <summary>
    /// Looks up the item table on every access instead of caching the row.
    /// </summary>
    public ItemData iData
    {
        get 
        {
            return DataTableManager.GetItemData(eData.ParmB);
        }
    }

    public bool IsActive { get { return gameObject.activeSelf; } }

    public void Init(EffectData _eData)
    {
        eData = _eData;
        var iData = this.iData;
        _Pic.spriteName = iData.Art;
        int n = ItemManager.GetItemTotaly(iData.ID);
        // The owned count is appended in green only when the player already holds at least one.
        string g = n <= 0 ? string.Empty : @"  [00FF00]" + DataTableManager.GetTableString(2067).Replace("%v", n + string.Empty) + "[-]";

        _Name.text = iData.GetName() + @" x" + eData.ParmC + g;
        _Amount.text = "[FFFF00]" + eData.ParmD.ToString("N0") + " z";
        SetActive(true);

        string str = string.Empty;
        if (iData.Str != 0)
            str += DataTableManager.GetTableString(2029) + @" " + iData.Str + "  ";
        if (iData.Spd != 0)
            str += DataTableManager.GetTableString(2054) + @" " + (iData.Spd / 100f).ToString("0.00") + "  ";
        if (iData.Luk != 0)
            str += DataTableManager.GetTableString(2094) + @" " + iData.Luk + " ";

        _Dis.text = iData.Discript != 0 ? DataTableManager.GetTableString(iData.Discript) + "\n" : string.Empty;
        _Dis.text += str;

        _Lock_Text.text = DataTableManager.GetTableString(2035);

        // Locking applies only when ParmE is 0 and the item is already held, which makes such
        // items one-time purchases.
        _Lock.SetActive(_eData.ParmE == 0 && UI_Items.Inst.GetItemAmount(iData.ID) > 0);


        #region AD to Show
        // The video panel appears only for ad-enabled entries that are not locked, and Buy uses
        // whether it is active to choose the ad path over coins.
        if (_eData.ParmF != 0 && !_Lock.activeSelf)
        {
            TransformUtil.SetActive(_ByVideo, true);
            TransformUtil.SetNGUILabel(_ByVideo.Find("Title"), 2085);
            EffectValues ev = GameMain.Inst.GetShopSaveData(_eData.ID);
            TransformUtil.SetNGUILabel(_ByVideo.Find("Text"), ev.v1 + @"/" + _eData.ParmG);
        }
        else
        {
            TransformUtil.SetActive(_ByVideo, false);
        }
        #endregion

    }

    public void SetActive(bool value)
    {
        gameObject.SetActive(value);
    }

    public bool IsInRange(float y)
    {
        return Mathf.Abs(y - transform.position.y) <= 0.1f;
    }

    public void Buy()
    {
        if (_Lock.activeSelf)
        {
            UI_Common.Inst.ShowCommonHint(DataTableManager.GetTableString(2035));
            return;
        }

        if (_ByVideo.gameObject.activeSelf)
        {
            EffectValues ev = GameMain.Inst.GetShopSaveData(eData.ID);
            // Remaining ads needed, e.g. ParmG 5 with v1 at 2 gives 3.
            int n = (int)(eData.ParmG - ev.v1);
            ADManager.Inst.CheckRewardIsReady();
            UI_Common.Inst.ShowConfirmWindow(DataTableManager.GetTableString(2088).Replace("%v", " " + n + " "), BuyWithAD);
            return;
        }
        if (GameMain.saveData.Money < eData.ParmD)
        {
            UI_Common.Inst.ShowCommonHint(DataTableManager.GetTableString(2003));
            return;
        }
        
        UI_Common.Inst.ShowConfirmWindow(iData.GetName() + "\n" + DataTableManager.GetTableString(2036), ConfirmBuy);
    }

    void BuyWithAD()
    {
        ADManager.Inst.CheckRewardIsReady();
        ADManager.Inst.ShowRewardAD(AfterBuyWithAD);
    }

    void AfterBuyWithAD()
    {
        EffectValues ev = GameMain.Inst.GetShopSaveData(eData.ID);
        // Each completed ad adds one; reaching ParmG resets the count to 0 and grants the item, so
        // with ParmG 3 the third ad pays out.
        ev.v1++;
        if (ev.v1 >= eData.ParmG)
        {
            ev.v1 = 0;
            ItemUnit iu = ItemManager.CreateItem(eData.ParmB, (ushort)eData.ParmC);
            ItemManager.AddItem(iu);
            UI_Common.Inst.ShowGetItemHint(new System.Collections.Generic.List<ItemUnit>() { iu });
        }
        else
        {
            UI_Common.Inst.ShowFloatHint(DataTableManager.GetTableString(2089).Replace("%v", " " + (eData.ParmG - ev.v1) + " "));
        }
        // Re-running Init refreshes the owned count, the lock state and the ad progress text.
        Init(eData);
        UI_Shops.Inst.UpdateMoney();
        GameMain.Inst.Save();
    }

    void ConfirmBuy()
    {
        // The balance was checked in Buy before the confirm window opened, so it is not checked
        // again here.
        GameMain.saveData.Money -= (int)eData.ParmD;
        ItemUnit iu = ItemManager.CreateItem(eData.ParmB, (ushort)eData.ParmC);
        ItemManager.AddItem(iu);
        UI_Common.Inst.ShowGetItemHint(new System.Collections.Generic.List<ItemUnit>() { iu });
        Init(eData);
        UI_Shops.Inst.UpdateMoney();
        SoundManager.Inst.PlaySound(@"money2");
        GameMain.Inst.Save();
    }
}
