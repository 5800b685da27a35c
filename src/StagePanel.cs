/*
 * Drives the stage-select panel and its detail view. Stage groups parsed from the data table fill
 * the grid. Clicking an item opens _stageInfo with that stage's dolls, clear count, refresh price
 * and clear reward. The clear reward can be claimed once after the stage is cleared. Every stage's
 * save entry can be reset for 500 coins or a rewarded ad.
 */
using UnityEngine;
using System.Collections.Generic;

public class StagePanel : MonoBehaviour 
{
    public UIGrid _Grid;

    public List<StagePanel_Items> _Items = new List<StagePanel_Items>();
    private List<StageDataGroup> stageGroup;

    public Transform _stageInfo;
    private StagePanel_Items cacheSI;

    private List<Transform> _slotItems = new List<Transform>();

    /// <summary>
    /// The first grid child serves as the template. Items are matched to stage groups by index, so
    /// there must be no more items than groups.
    /// </summary>
    public void Wake()
    {
        _Items.Add(_Grid.GetChild(0).GetComponent<StagePanel_Items>());
        stageGroup = DataTableManager.ParseStageDataGorup();
        CommonFunction.CommonInitSize(stageGroup.Count, _Items, _Grid);
        Vector3 cacheScale = Vector3.one;
        for (int i = 0; i < _Items.Count; i++)
        {
            _Items[i].Init(stageGroup[i].list);
            _Items[i].transform.localScale = cacheScale;
        }
        _Grid.Reposition();
        _slotItems.Add(_stageInfo.Find("Grid").GetChild(0));
    }

    void Update () {
    }

    /// <summary>
    /// Each item is reinitialised so stage data changed since the last visit shows up.
    /// </summary>
    public void Enter()
    {
        for (int i = 0; i < _Items.Count; i++)
        {
            _Items[i].Init(stageGroup[i].list);
        }
        TransformUtil.SetNGUILabel(transform.Find("Title/Label"), 2123);
    }

    /// <summary>
    /// Only the first item whose area contains the click responds.
    /// </summary>
    public void OnPanelClick()
    {
        Vector3 pos = GameMain.GetUICamClickPos();

        for (int i = 0; i < _Items.Count; i++)
        {
            if (_Items[i].IsClickInRange(pos))
            {
                _Items[i].transform.PlayerTweenScale();
                ShowStageInfo(_Items[i]);
                break;
            }
        }
    }

    /// <summary>
    /// Hides the grid and fills the detail view. The selection is kept in cacheSI for the claim and
    /// enter buttons.
    /// </summary>
    public void ShowStageInfo(StagePanel_Items _si)
    {
        cacheSI = _si;
        _stageInfo.SetActive(true);
        SetActive(false);
        var sdata = GameMain.Inst.GetStageSaveData(_si.StageLv);
        var grid = _stageInfo.Find("Grid");

        //描述
        _stageInfo.Find("Label").GetComponent<UILabel>().text =
            DataTableManager.GetTableString(2011).Replace("%a", " " + _si.StageLv);
        _stageInfo.Find("Title/Label").GetComponent<UILabel>().text =
            DataTableManager.GetTableString(2012);
        _stageInfo.Find("TimeText").GetComponent<UILabel>().text =
            DataTableManager.GetTableString(2108).Replace("%v", sdata.GetTimeStamp());
        TransformUtil.SetNGUILabel(_stageInfo.Find("Enter/Label"), 2177);

       //角色
        var dolls_inStage = sdata.GetAppearDolls();
        CommonFunction.CommonInitSize(dolls_inStage.Count, _slotItems, grid.GetComponent<UIGrid>());
        // Every slot is hidden first, then only the first N are shown, so extra slots from earlier
        // stages stay out of view.
        for (int i = 0; i < _slotItems.Count; i++)
        {
            _slotItems[i].SetActive(false);
        }
        for (int i = 0; i < dolls_inStage.Count; i++)
        {
            var slot = _slotItems[i];
            slot.SetActive(true);
            ItemData data = DataTableManager.GetItemData(dolls_inStage[i]);
            slot.Find("Pic").GetComponent<UISprite>().spriteName = data.Art;
            // Dolls not yet in IllasRecord are drawn black.
            slot.Find("Pic").GetComponent<UISprite>().color = GameMain.Inst.IllasRecord.ContainsKey(data.ID) ? Color.white : Color.black;
            TransformUtil.SetNGUILabel(slot.Find("Label"), (data.Weight).ToString()+"g");
        }
        grid.GetComponent<UIGrid>().Reposition();
       //第幾次破關
        TransformUtil.SetNGUILabel(_stageInfo.Find("Compelete"), DataTableManager.GetTableString(2032) + sdata.clearTimes);
        //刷新
        TransformUtil.SetNGUILabel(_stageInfo.Find("Label2"), DataTableManager.GetTableString(2052).Replace("%v", cacheSI.stageDatas[0].Price+string.Empty));
        //破關獎勵
        if (cacheSI.stageDatas[0].ClearItem == 0)//沒有獎勵
        {
            _stageInfo.Find("ClearItem").SetActive(false);
        }
        else
        {
            _stageInfo.Find("ClearItem").SetActive(true);
            var item_data = DataTableManager.GetItemData(cacheSI.stageDatas[0].ClearItem);
            TransformUtil.SetNGUILabel(_stageInfo.Find("ClearItem/Label"), 2062);
            _stageInfo.Find("ClearItem/Pic").GetComponent<UISprite>().spriteName = item_data.Art;
            // A zero amount leaves the label empty instead of showing "x0".
            _stageInfo.Find("ClearItem/Amount").GetComponent<UILabel>().text = cacheSI.stageDatas[0].ClearItemAmount!=0? "x" + cacheSI.stageDatas[0].ClearItemAmount:string.Empty;
            _stageInfo.Find("ClearItem/Get/Label").GetComponent<UILabel>().text = !sdata.IsGet ? DataTableManager.GetTableString(2018) : DataTableManager.GetTableString(2063);
        }

    }

    /// <summary>
    /// The reward needs at least one clear and can be claimed only once. A successful claim adds
    /// the item, marks IsGet, saves and redraws the view so the button text updates.
    /// </summary>
    public void ClickClearItem()
    {
        var sdata = cacheSI.stageDatas[0];
        var s_savedata = GameMain.Inst.GetStageSaveData(sdata.Lv);
        if (sdata.ClearItem == 0)
        {
            return;
        }
        var item_data = DataTableManager.GetItemData(sdata.ClearItem);
        if (s_savedata.clearTimes > 0)
        {
            if (s_savedata.IsGet)
            {
                UI_Common.Inst.ShowFloatHint(2063);
            }
            else
            {
                var unit = ItemManager.CreateItem(item_data.ID, sdata.ClearItemAmount);
                ItemManager.AddItem(unit);
                UI_Common.Inst.ShowGetItemHint(new List<ItemUnit>() { unit });
                s_savedata.IsGet = true;
                UI_Main.Inst.UpdatePlayerInfo();
                GameMain.Inst.Save();
                ShowStageInfo(cacheSI);
            }
        }
        else
        {
            UI_Common.Inst.ShowFloatHint(2064);
        }
    }

    public void BackStageInfo()
    {
        _stageInfo.SetActive(false);
        SetActive(true);
        Enter();
    }
    
    /// <summary>
    /// The view is hidden only when GoStage reports that the stage started.
    /// </summary>
    public void EnterStageInfo()
    {
        if (cacheSI.GoStage())
        {
            _stageInfo.SetActive(false);
            SetActive(false);
        }
    }


    public void SetActive(bool value)
    {
        gameObject.SetActive(value);
    }

    public void RefreshAllStages()
    {
        UI_Common.Inst.ShowConfirmWindow(DataTableManager.GetTableString(2109), ConfirmRefreshAllStages);
        // Readiness is checked while the dialog is open and again on confirm, so IsAdReady is
        // fresh when it is read.
        ADManager.Inst.CheckRewardIsReady();
    }

    public void RefreshAllStagesByCoin()
    {
        UI_Common.Inst.ShowConfirmWindow(DataTableManager.GetTableString(2009).Replace("%v", "500"), GoCoin);
    }

    private void GoCoin()
    {
        // The balance must cover the full 500: 520 leaves 20, while 499 only shows the hint.
        if (GameMain.saveData.Money >= 500)
        {
            GameMain.saveData.Money -= 500;
            SoundManager.Inst.PlaySound("money2");
            AfterRefreshAllStages();
        }
        else
        {
            UI_Common.Inst.ShowCommonHint(DataTableManager.GetTableString(2003));
        }
    }

    private void ConfirmRefreshAllStages()
    {
        ADManager.Inst.CheckRewardIsReady();
        if (ADManager.Inst.IsAdReady)
        {
            ADManager.Inst.ShowRewardAD(AfterRefreshAllStages);
        }else
        {
            UI_Common.Inst.ShowCommonHint(2111);
        }
    }

    /// <summary>
    /// Resets the save entry of each group's first stage, then redraws the grid.
    /// </summary>
    private void AfterRefreshAllStages()
    {
        var newStage = DataTableManager.ParseStageDataGorup();
        for (int i = 0; i < newStage.Count; i++)
        {
            GameMain.Inst.GetStageSaveData(newStage[i].list[0].Lv).Init(newStage[i].list[0].Lv);
        }
        Enter();
        UI_Common.Inst.ShowFloatHint(2110);
    }

    /// <summary>
    /// Returns true if any item meets its condition at the player's current level.
    /// </summary>
    public bool CheckHasNewStage()
    {
        for (int i = 0; i < _Items.Count; i++)
        {
            if (_Items[i].CheckCondicion(GameMain.saveData.Lv))
            {
                return true;
            }
        }
        return false;
    }
}
