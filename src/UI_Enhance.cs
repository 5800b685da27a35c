/*
 * Enhancement screen that changes the enhance level of a chosen equipment item; it also manages
 * the level of NPC 204 and the rent stored in house 2004. Enter resets the panel, ClickShowItem
 * opens the item list with callbacks, and ClickItem accepts only equipment, caching it through
 * SetItems. ByVideo and ByCoin check the item, its cap and the NPC level, then ask for
 * confirmation. On confirm, after a rewarded ad or payment, ExcuteEnhance rolls and moves the item
 * one level up or down. Update refreshes the rent panel once per second, and OnRent collects the
 * rent.
 */
using UnityEngine;

public class UI_Enhance : MonoBehaviour
{
    public static UI_Enhance Inst = null;
    /// <summary>
    /// Item picked for enhancement; null until one is chosen, and reset by every Enter.
    /// </summary>
    ItemUnit cacheUnit = null;
    /// <summary>
    /// House save for 2004, fetched in Enter; UpdateRentPanel and OnRent read it, so Enter has to
    /// run first.
    /// </summary>
    HouseSave CurHs;
    float timer = 0;

    void Awake()
    {
        Inst = this;
    }

    /// <summary>
    /// Accumulates frame time and refreshes the rent panel at most once per second; the timer
    /// resets to 0, dropping any overshoot.
    /// </summary>
    void Update()
    {
        timer += GameMain.CacheDeltaTime;
        if (timer >= 1)
        {
            timer = 0;
            UpdateRentPanel();
        }
    }

    /// <summary>
    /// Clears the item area back to its empty prompt and shows the NPC 204 level out of 10, e.g.
    /// "Lv.3/10".
    /// </summary>
    public void Enter()
    {
        this.gameObject.SetActive(true);
        UI_Common.Inst.SetMenuActive(false);
        TransformUtil.SetNGUILabel(transform.Find("Panel/Title/Label"), 19521);
        TransformUtil.SetNGUILabel(transform.Find("Panel/Upgrade/Text"), 2091);
        TransformUtil.SetNGUILabel(transform.Find("Panel/Item/Video/Title"), 2151);
        TransformUtil.SetNGUILabel(transform.Find("Panel/Rent/Text"), 2121);
        TransformUtil.SetNGUILabel(transform.Find("Panel/Item/Rate"), DataTableManager.GetTableString(2152) + "0%");
        transform.Find("Panel/Item/Pic").GetComponent<UISprite>().spriteName = string.Empty;
        TransformUtil.SetNGUILabel(transform.Find("Panel/Item/Dis"), string.Empty);
        TransformUtil.SetNGUILabel(transform.Find("Panel/Item/Enhance"), string.Empty);
        TransformUtil.SetNGUILabel(transform.Find("Panel/Item/Name"), 2150);
        transform.Find("Panel/Item/Name").GetComponent<TweenAlpha>().enabled = true;
        TransformUtil.SetNGUILabel(transform.Find("Panel/Upgrade/Lv"), "Lv."+GameMain.Inst.GetNpcLv(204).v1+"/10");
        TransformUtil.SetNGUILabel(transform.Find("Panel/Item/Coin/Title"), "$0");
        TransformUtil.SetActive(transform.Find("Panel/Item/Arrow"), true);
        TransformUtil.SetNGUILabel(transform.Find("Panel/Money"), GameMain.saveData.GetMoneyStr());
        CurHs = GameMain.Inst.GetHouseSaveData(2004);
        CurHs.Check();
        UpdateRentPanel();
        cacheUnit = null;
    }

    public void ClickShowItem()
    {
        GameMain.Inst.ShowUISingle(UIMember.UI_Items);
        UI_Items.Inst.Enter();
        // Registered after Enter, so that the item list reports closes and clicks back to this
        // screen.
        UI_Items.Inst.onItemClose = new UI_Items.OnItemClose(CloseItem);
        UI_Items.Inst.onItemClick = new UI_Items.OnItemClick(ClickItem);
    }

    /// <summary>
    /// Non-equipment shows hint 2153 and leaves the item list open.
    /// </summary>
    private void ClickItem(ItemUnit iUnit)
    {
        if (iUnit.CheckIsEquipment())
        {
            SetItems(iUnit);
            UI_Items.Inst.Close();
        }
        else
        {
            UI_Common.Inst.ShowCommonHint(2153);
        }
    }

    /// <summary>
    /// Dis lists Str and Luk only when they are nonzero. The Rate label shows "Max" when the rate
    /// table gives 0, which happens at enhance 10.
    /// </summary>
    void SetItems(ItemUnit iunit)
    {
        cacheUnit = iunit;
        transform.Find("Panel/Item/Pic").GetComponent<UISprite>().spriteName = cacheUnit.Art;
        string tmp = string.Empty;
        tmp += iunit.Str != 0 ? DataTableManager.GetTableString(2029) + " " + iunit.Str + "\n" : string.Empty;
        tmp += iunit.Luk != 0 ? DataTableManager.GetTableString(2094) + " " + iunit.Luk + string.Empty : string.Empty;
        TransformUtil.SetNGUILabel(transform.Find("Panel/Item/Dis"), tmp);
        TransformUtil.SetNGUILabel(transform.Find("Panel/Item/Name"), cacheUnit.Name);
        int rate=GetSuccedRate(iunit.Enhance);
        TransformUtil.SetNGUILabel(transform.Find("Panel/Item/Enhance"), iunit.EnhanceStr);
        transform.Find("Panel/Item/Rate").GetComponent<UILabel>().text = rate!=0 ? DataTableManager.GetTableString(2152) + " " + rate + "%" : "Max";
        TransformUtil.SetNGUILabel(transform.Find("Panel/Item/Coin/Title"), "$"+GetCost(iunit.Enhance).ToString("N0"));
        TransformUtil.SetActive(transform.Find("Panel/Item/Arrow"), false);
    }

    /// <summary>
    /// Keeps the shared menu hidden when the item list closes, since this screen runs without it.
    /// </summary>
    void CloseItem()
    {
        UI_Common.Inst.SetMenuActive(false);
    }

    public void Close()
    {
        UI_Common.Inst.SetMenuActive(true);
        this.gameObject.SetActive(false);        
    }
    /// <summary>
    /// Success percent by current enhance level; value must be 0 to 10, e.g. 4 gives 90, 8 gives 40
    /// and 10 gives 0.
    /// </summary>
    public  int GetSuccedRate(ushort value)
    {
        int[] rateList = new int[] { 100, 100, 100, 100, 90, 80, 70, 60, 40, 30, 0 };
        return rateList[value];
    }

    /// <summary>
    /// Cost by current enhance level, over the same 0 to 10 range, e.g. 0 gives 30 and 9 gives
    /// 2000.
    /// </summary>
    public int GetCost(ushort value)
    {
        int[] costList = new int[] { 30, 40, 50, 100, 300, 500, 700, 800, 1000, 2000, 0 };
        return costList[value];
    }

    public void UpdateRentPanel()
    {
        Transform t = transform.Find("Panel/Rent");
        CurHs.Check();
        t.Find("CoinText").GetComponent<UILabel>().text = CurHs.Cur_Coin + "/" + CurHs.GetCoinMax();
        t.Find("Time").GetComponent<UILabel>().text = CurHs.GetCounterStr();
    }

    /// <summary>
    /// Checks run in order: no item (2150), item at cap 10 (2158), NPC 204 level not above the
    /// item's enhance (2157). So NPC level 3 only allows items at enhance 0 to 2. The confirm text
    /// puts the current Rate label text into %v.
    /// </summary>
    public void ByVideo()
    {        
        ADManager.Inst.CheckRewardIsReady();
        if (cacheUnit == null)
        {
            UI_Common.Inst.ShowCommonHint(2150);
            return;
        }
        if (cacheUnit.Enhance >= 10)
        {
            UI_Common.Inst.ShowCommonHint(2158);
            return;
        }
        if (GameMain.Inst.GetNpcLv(204).v1 <= cacheUnit.Enhance)
        {
            UI_Common.Inst.ShowCommonHint(2157);
            return;
        }
        string rate = transform.Find("Panel/Item/Rate").GetComponent<UILabel>().text;
        UI_Common.Inst.ShowConfirmWindow(DataTableManager.GetTableString(2154).Replace("%v", rate), new UI_Common.SimpleDel(confirmByVideo), null);
    }

    /// <summary>
    /// Ad readiness is checked again at confirm time; ExcuteEnhance runs as the reward callback,
    /// and hint 2022 shows if no ad is ready.
    /// </summary>
    void confirmByVideo()
    {
        ADManager.Inst.CheckRewardIsReady();
        if (ADManager.Inst.IsAdReady)
        {
            ADManager.Inst.ShowRewardAD(ExcuteEnhance);
        }
        else
        {
            UI_Common.Inst.ShowCommonHint(2022);
        }
    }

    /// <summary>
    /// Same checks as ByVideo, plus a money check against the cost for the current level.
    /// </summary>
    public void ByCoin()
    {
        if (cacheUnit == null)
        {
            UI_Common.Inst.ShowCommonHint(2150);
            return;
        }
        if (cacheUnit.Enhance >= 10)
        {
            UI_Common.Inst.ShowCommonHint(2158);
            return;
        }
        if (GameMain.Inst.GetNpcLv(204).v1 <= cacheUnit.Enhance)
        {
            UI_Common.Inst.ShowCommonHint(2157);
            return;
        }
        int cost = GetCost(cacheUnit.Enhance);
        if (GameMain.saveData.Money < cost)
        {
            UI_Common.Inst.ShowCommonHint(2003);
            return;
        }
        string rate = transform.Find("Panel/Item/Rate").GetComponent<UILabel>().text;
        UI_Common.Inst.ShowConfirmWindow(DataTableManager.GetTableString(2154).Replace("%v", rate), new UI_Common.SimpleDel(ConfirmByCoin), null);
    }

    /// <summary>
    /// Money is deducted before the roll, so a failed attempt still costs it.
    /// </summary>
    void ConfirmByCoin()
    {
        int cost = GetCost(cacheUnit.Enhance);
        GameMain.saveData.Money -= cost;
        UI_Main.Inst.UpdatePlayerInfo();
        TransformUtil.SetNGUILabel(transform.Find("Panel/Money"), GameMain.saveData.GetMoneyStr());
        ExcuteEnhance();
    }

    /// <summary>
    /// The percent is scaled by 10 and compared with an integer from 0 to 1000. At 90% the
    /// threshold is 900, so 901 of 1001 rolls succeed; at 100% every roll succeeds. Success adds
    /// one to iab.ens and, on reaching 10, marks event 204; failure subtracts one. Both paths
    /// refresh the panel and save.
    /// </summary>
    void ExcuteEnhance()
    {
        int rate = GetSuccedRate(cacheUnit.Enhance) * 10;
        if (Random.Range(0, 1001) <= rate)
        {
            cacheUnit.iab.ens++;
            UI_Common.Inst.ShowFloatHint(2159);
            ParticleManager.Inst.LoadParticle(1040, transform.Find("Panel/Item/Pic").position);
            SoundManager.Inst.PlaySound("s_104");
            if (cacheUnit.iab.ens >= 10)
            {
                UI_Events.CheckEventActive(204);
            }
        }
        else
        {
            UI_Common.Inst.ShowFloatHint(2160);
            cacheUnit.iab.ens--;
            ParticleManager.Inst.LoadParticle(1043, transform.Find("Panel/Item/Pic").position);
            SoundManager.Inst.PlaySound("s_003");
        }
        SetItems(cacheUnit);
        GameMain.Inst.Save();
    }

    #region upgrade
    /// <summary>
    /// Offers an upgrade only below level 10; the price is ParmB of the shop effect for the current
    /// level, shown in the confirm text.
    /// </summary>
    public void Upgrade()
    {        
        int lv=GameMain.Inst.GetNpcLv(204).v1;
        if (lv < 10)
        {
            EffectData e = UI_Main.Inst.GetShopsEffData(204, (ushort)lv);
            UI_Common.Inst.ShowConfirmWindow(DataTableManager.GetTableString(2027).Replace("%v", e.ParmB.ToString("N0") + " z ") + "\n" + DataTableManager.GetTableString(2155), new UI_Common.SimpleDel(ConfirmUpgrade), null);
        }
        else
        {
            UI_Common.Inst.ShowCommonHint(2115);
        }
    }

    /// <summary>
    /// Money is checked again at confirm time. On success, the NPC level rises by one and is copied
    /// to house 2004's Home_Lv. Enter runs either way, which also clears the chosen item.
    /// </summary>
    void ConfirmUpgrade()
    {
        int lv = GameMain.Inst.GetNpcLv(204).v1;
        EffectData e = UI_Main.Inst.GetShopsEffData(204, (ushort)lv);
        if (GameMain.saveData.Money < e.ParmB)
        {
            UI_Common.Inst.ShowCommonHint(2003);
        }
        else
        {
            GameMain.saveData.Money -= e.ParmB;
            UI_Main.Inst.UpdatePlayerInfo();
            GameMain.Inst.GetNpcLv(204).v1 = (ushort)(GameMain.Inst.GetNpcLv(204).v1 + 1);
            GameMain.Inst.GetHouseSaveData(2004).Home_Lv = GameMain.Inst.GetNpcLv(204).v1;
            UI_Common.Inst.ShowFloatHint(2051);
            SoundManager.Inst.PlaySound("money2");
        }
        Enter();
        GameMain.Inst.Save();
    }

    
    #endregion

    #region rent
    /// <summary>
    /// The payout is Cur_Coin times MoneyRate, truncated to int for AddMoney; e.g. 150 coins at
    /// rate 1.5 add 225. CheckRateStates runs first so that MoneyRate is current.
    /// </summary>
    public void OnRent()
    {
        print("GetRent");
        if (CurHs.Cur_Coin > 0)
        {
            GameMain.Inst.CheckRateStates();
            GameMain.Inst.AddMoney((int)(CurHs.Cur_Coin * GameMain.Inst.MoneyRate), false);
            UI_Common.Inst.ShowFloatHint(DataTableManager.GetTableString(2019) + " " + (CurHs.Cur_Coin * GameMain.Inst.MoneyRate).ToString("N0"));
            CurHs.ResetTime();
            UpdateRentPanel();
            SoundManager.Inst.PlaySound("money2");
            TransformUtil.SetNGUILabel(transform.Find("Panel/Money"), GameMain.saveData.GetMoneyStr());
            // A roll from 0 to 99: below 20 plays dialogue 44, 20 to 39 plays dialogue 45, and
            // otherwise neither plays, so each dialogue has a 20% chance.
            int result = Random.Range(0, 100);
            if (result < 20)
            {
                DialogueProcess.Inst.ShowDialogue(44);
            }
            else if (result < 40)
            {
                DialogueProcess.Inst.ShowDialogue(45);
            }
        }
        else
        {
            UI_Common.Inst.ShowFloatHint(DataTableManager.GetTableString(2020));
        }
        UI_Main.Inst.UpdatePlayerInfo();
        GameMain.Inst.Save();
    }
    #endregion
}
