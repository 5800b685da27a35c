/*
 * Runs the panel for two NPC shops, keyed 202 (Otter) and 203, with house records 2002 and 2003.
 * Enter binds the matching upgrade method, sets CurHs and lists effect-table items whose ParmA is
 * at most the NPC's level. Enter has to run before the rent panel updates, because CurHs is
 * assigned only there and UpdateRentPanel and GetRent read it. An upgrade costs ParmB money,
 * raises the NPC level to at most 10 and copies the level to the house. GetRent turns the coins
 * stored in the house into money at the current rate.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_Shops : MonoBehaviour 
{
    public static UI_Shops Inst;
    public delegate void ExcuteUpgrade();
    /// <summary>
    /// Set by Enter to OtterUpgrate or SifyUpgrate; ClickUpgrade calls whichever is bound.
    /// </summary>
    ExcuteUpgrade excuteUpgrade;
    /// <summary>
    /// Item pool; entry 0 is the _copy template.
    /// </summary>
    public List<ShopItems> _Items = new List<ShopItems>();
    public GameObject _copy;
    public UIGrid _grid;
    public HouseSave CurHs;

    public Transform[] UpgradeBts;
    private float timer;

	void Awake () 
    {
        Inst = this;
        _Items.Add(_copy.GetComponent<ShopItems>());
	}

    void Update()
    {
        timer += GameMain.CacheDeltaTime;
        // Refreshes the rent display once per second. Resetting to 0 drops any excess time instead
        // of carrying it over.
        if (timer >= 1.0f)
        {
            timer = 0;
            UpdateRentPanel();
        }
    }

    public void Enter(int state)
    {
        UI_Common.Inst.SetMenuActive(false);
        TransformUtil.SetNGUILabel(transform.Find("Panel/Rent/Text"), 2121);
        //0->水獺 1->西服
        byte kid = 0;
        ushort npcKey = 0;
        // Any state other than Shops.Otter falls through to the second shop.
        if (state == (int)Shops.Otter)
        {
            excuteUpgrade = new ExcuteUpgrade(OtterUpgrate);
            kid = 212;
            npcKey = 202;
            // Passes level minus one for the title text, while the upgrade methods pass the level
            // itself for the next cost.
            EffectData ed = UI_Main.Inst.GetShopsEffData(202, (ushort)(GameMain.Inst.GetNpcLv(202).v1 - 1));
            TransformUtil.SetNGUILabel(transform.Find("Panel/Title/Label"), ed.Discript);
            TransformUtil.SetNGUILabel(transform.Find("Panel/Upgrade/Lv"), "Lv." + GameMain.Inst.GetNpcLv(202).v1 + "/10");
            CurHs = GameMain.Inst.GetHouseSaveData(2002);
            CurHs.Check();
            UpdateRentPanel();
        }
        else
        {
            excuteUpgrade = new ExcuteUpgrade(SifyUpgrate);
            kid = 213;
            npcKey = 203;
            EffectData ed = UI_Main.Inst.GetShopsEffData(203, (ushort)(GameMain.Inst.GetNpcLv(203).v1 - 1));
            TransformUtil.SetNGUILabel(transform.Find("Panel/Title/Label"), ed.Discript);
            TransformUtil.SetNGUILabel(transform.Find("Panel/Upgrade/Lv"), "Lv." + GameMain.Inst.GetNpcLv(203).v1 + "/10");
            CurHs = GameMain.Inst.GetHouseSaveData(2003);
            UpdateRentPanel();
            CurHs.Check();
        }
        List<EffectData> list = GetShopList(kid, (ushort)GameMain.Inst.GetNpcLv(npcKey).v1);
        // Sizes the item pool for list.Count entries under the grid before the rows are filled.
        CommonFunction.CommonInitSize<ShopItems>(list.Count, _Items, _grid);
        for(int i = 0; i < _Items.Count; i++)
        {
            if(i < list.Count)
            {
                _Items[i].Init(list[i]);
            }
            else
            {
                // Surplus items are hidden; they also fail the IsActive test in OnPanelClick.
                _Items[i].SetActive(false);
            }
        }
        _grid.Reposition();
        UpdateMoney();
        TransformUtil.SetNGUILabel(transform.Find("Panel/Upgrade/Text"), 2086);
    }

    public void Close()
    {
        gameObject.SetActive(false);
        UI_Common.Inst.SetMenuActive(true);
    }

    public List<EffectData> GetShopList(byte kid, ushort lv)
    {
        List<EffectData> reList = new List<EffectData>();
        List<EffectData> list = DataTableManager.GetEffectGroup(kid);
        for (int i = 0; i < list.Count;i++ )
        {
            // Keeps items unlocked at or below the level. For example, level 3 keeps items with
            // ParmA 0 to 3.
            if (list[i].ParmA <= lv)
                reList.Add(list[i]);
        }
        return reList;
    }

    public void OnPanelClick()
    {
        // Hit-tests by vertical click position only; the first active item whose range holds it
        // buys, then the loop stops.
        float posY = GameMain.GetUICamClickPos().y;
        for (int i = 0; i < _Items.Count; i++)
        {
            if (_Items[i].IsActive && _Items[i].IsInRange(posY))
            {
                _Items[i].Buy();
                break;
            }
        }
    }

    public void ClickUpgrade()
    {
        excuteUpgrade();
    }

    //0->水獺 1->西服
    void OtterUpgrate()
    {
        print("升級水獺");
        int lv = GameMain.Inst.GetNpcLv(202).v1;
        // Level 10 is the cap; at the cap, hint 2115 shows instead of the confirm window.
        if (lv < 10)
        {
            EffectData ed = UI_Main.Inst.GetShopsEffData(202, (ushort)lv);
            UI_Common.Inst.ShowConfirmWindow(DataTableManager.GetTableString(2027).Replace("%v", ed.ParmB.ToString("N0") + " z ") + "\n" + DataTableManager.GetTableString(2093), ConfirmUpgradeOtter);
        }
        else
            UI_Common.Inst.ShowCommonHint(2115, null);
    }

    void ConfirmUpgradeOtter()
    {
        // The panel closes first, and the level is read again because the confirmation arrives
        // after OtterUpgrate ran.
        Close();
        int lv = GameMain.Inst.GetNpcLv(202).v1;
        EffectData ed = UI_Main.Inst.GetShopsEffData(202, (ushort)lv);
        // Money is checked at confirm time, not when the window opened.
        if (GameMain.saveData.Money < ed.ParmB)
        {
            UI_Common.Inst.ShowCommonHint(DataTableManager.GetTableString(2003), null);
        }
        else
        {
            GameMain.saveData.Money -= ed.ParmB;
            UI_Main.Inst.UpdatePlayerInfo();
            GameMain.Inst.GetNpcLv(202).v1++;
            // The house level mirrors the NPC level after the increment.
            GameMain.Inst.GetHouseSaveData(2002).Home_Lv = GameMain.Inst.GetNpcLv(202).v1;
            
            ParticleManager.Inst.LoadParticle(1001);
            // A nonzero ParmD is passed to ShowDialogue as the dialogue id.
            if (ed.ParmD != 0)
            {
                DialogueProcess.Inst.ShowDialogue((ushort)ed.ParmD, null);
            }
            SoundManager.Inst.PlaySound("money2");
            if (GameMain.Inst.GetNpcLv(202).v1 >= 10)
            {
                UI_Events.CheckEventActive(202);
            }
        }
        // CheckScenes and Save run on both branches, including when money was short.
        UI_Main.Inst.CheckScenes();
        GameMain.Inst.Save();
    }

    //0->水獺 1->西服
    void SifyUpgrate()
    {
        print("升級西服");
        int lv = GameMain.Inst.GetNpcLv(203).v1;
        if (lv < 10)
        {
            EffectData ed = UI_Main.Inst.GetShopsEffData(203, (ushort)lv);
            UI_Common.Inst.ShowConfirmWindow(DataTableManager.GetTableString(2027).Replace("%v", ed.ParmB.ToString("N0") + " z ") + "\n" + DataTableManager.GetTableString(2093), ConfirmUpgradeSify);
        }
        else
            UI_Common.Inst.ShowCommonHint(2115, null);
    }

    /// <summary>
    /// Same flow as ConfirmUpgradeOtter for keys 203 and 2003; only the order of the sound and the
    /// dialogue differs.
    /// </summary>
    void ConfirmUpgradeSify()
    {
        Close();
        int lv = GameMain.Inst.GetNpcLv(203).v1;
        EffectData ed = UI_Main.Inst.GetShopsEffData(203, (ushort)lv);
        if (GameMain.saveData.Money < ed.ParmB)
        {
            UI_Common.Inst.ShowCommonHint(DataTableManager.GetTableString(2003), null);
        }
        else
        {
            GameMain.saveData.Money -= ed.ParmB;
            UI_Main.Inst.UpdatePlayerInfo();
            GameMain.Inst.GetNpcLv(203).v1++;
            GameMain.Inst.GetHouseSaveData(2003).Home_Lv = GameMain.Inst.GetNpcLv(203).v1;
            
            ParticleManager.Inst.LoadParticle(1001);
            SoundManager.Inst.PlaySound("money2");
            if (ed.ParmD != 0)
            {
                DialogueProcess.Inst.ShowDialogue((ushort)ed.ParmD, null);
            }
            if (GameMain.Inst.GetNpcLv(203).v1 >= 10)
            {
                UI_Events.CheckEventActive(203);
            }
        }
        UI_Main.Inst.CheckScenes();
        GameMain.Inst.Save();
    }

    public void UpdateMoney()
    {
        TransformUtil.SetNGUILabel(transform.Find("Panel/Money"), GameMain.saveData.GetMoneyStr() + " z");
    }

    public void UpdateRentPanel()
    {
        Transform p = transform.Find("Panel/Rent");
        CurHs.Check();
        // Shows the stored coins against their maximum, such as "12/50".
        p.Find("CoinText").GetComponent<UILabel>().text = CurHs.Cur_Coin + "/" + CurHs.GetCoinMax();
        p.Find("Time").GetComponent<UILabel>().text = CurHs.GetCounterStr();
    }

    public void GetRent()
    {
        print("GetRent");
        if (CurHs.Cur_Coin > 0)
        {
            GameMain.Inst.CheckRateStates();
            // Coins times MoneyRate are truncated to an int. For example, 15 coins at a rate of
            // 1.5 give 22. CheckRateStates runs first, before the rate is read.
            int total = (int)(CurHs.Cur_Coin * GameMain.Inst.MoneyRate);
            GameMain.Inst.AddMoney(total, false);
            UI_Common.Inst.ShowFloatHint(DataTableManager.GetTableString(2019) + " " + total.ToString("N0"));
            // Restarts the house timer only after a collection that had coins.
            CurHs.ResetTime();
            UpdateRentPanel();
            UpdateMoney();
            SoundManager.Inst.PlaySound("money2");
            //水獺說話
            int ran = Random.Range(0, 100);
            if (ran < 20)
            {
                DialogueProcess.Inst.ShowDialogue(22, null);
            }
            else if (ran < 40)
            {
                DialogueProcess.Inst.ShowDialogue(23, null);
            }
        }
        else
        {
            // With no coins, only a hint shows, but the player info refresh and the save still
            // run.
            UI_Common.Inst.ShowFloatHint(DataTableManager.GetTableString(2020));
        }
        UI_Main.Inst.UpdatePlayerInfo();
        GameMain.Inst.Save();
    }
}
