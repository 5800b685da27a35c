/*
 * Runs the tutorial sequences. CheckHasMissions finds the first teaching mission whose save is
 * active, and ExcuteMission plays the matching step chain on a single instance that
 * CheckInstActive creates on demand. Each chain alternates dialogues and highlighted masks, and
 * every dialogue end, item hint, spring finish or mask click calls the next step method as a
 * callback. A chain records completion by setting its mission's save state to 1 and saving the
 * game. Most chains end with Close, which clears Inst so that a later CheckInstActive builds a
 * fresh copy.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 設計為只生成一次
/// </summary>
public class UI_Teaching : MonoBehaviour {
    /// <summary>
    /// In this class, Wake sets it and Close clears it; null means no tutorial object exists.
    /// </summary>
    public static UI_Teaching Inst;

    /// <summary>
    /// CheckInstActive calls this by hand, since Unity does not call a method named Wake, so the
    /// instance registers itself and stays hidden until ExcuteMission shows it.
    /// </summary>
    private void Wake() {
        Inst = this;
        gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update() {
    }

    public static void CheckInstActive() {
        if (Inst == null) {
            // Builds the prefab under the UI root and calls Wake on its component at once, so Inst
            // is set before this method returns.
            var gobj = NGUITools.AddChild(GameMain.Inst._UIRoot, Resources.Load("UIPrefab/UI_Teaching") as GameObject);
            gobj.GetComponent<UI_Teaching>().Wake();
        }
    }

    /// <summary>
    /// Hides every child group of the tutorial root, then shows only the named group and returns it
    /// so callers can find the masks inside it.
    /// </summary>
    private Transform ShowEventGroup(string groupName) {
        var trans = transform.Find(groupName);
        TransformUtil.HideAllChilds(transform);
        TransformUtil.SetActive(trans, true);
        return trans;
    }

    MissionData GetMissionData(ushort ID) {
        return DataTableManager.GetMissionData(ID);
    }

    /// <summary>
    /// Returns the ID of the first teaching mission whose save reports active, or 0 when none does;
    /// for example, with missions 1 and 2 where only 2 is active, the result is 2.
    /// </summary>
    public static ushort CheckHasMissions() {
        var list = DataTableManager.GetMissionTeachGroup();
        for (int i = 0; i < list.Count; i++) {
            if (list[i].GetSaves().CheckActive()) {
                return list[i].ID;
            }
        }
        return 0;
    }

    /// <summary>
    /// 觸發該事件
    /// </summary>
    /// <param name="eventID"></param>
    public void ExcuteMission(int eventID) {
        print("觸發 Event " + eventID);
        gameObject.SetActive(true);
        TransformUtil.HideAllChilds(transform);
        switch (eventID) {
            //開始遊戲，寶箱
            case 1:
                GoStep_1();
                break;
            //開始遊戲，領獎
            case 2:
                GoStep_2();
                break;
            //遊戲2，換衣服
            case 3:
                GoStep_3();
                break;
            case 4:
                GoStep_4();
                break;
            case 5:
                GoStep_5();
                break;
        }
    }

    #region 第一次2D小遊戲
    private void GoStep_1() {
        var mdata = GetMissionData(1);
        DialogueProcess.Inst.ShowDialogue(mdata.Dialog1, GoStep_1_1);
    }

    private void GoStep_1_1() {
        var mdata = GetMissionData(1);
        //給予獎勵
        var item = ItemManager.CreateItem(2602, 50);
        ItemManager.AddItem(item);
        UI_Common.Inst.ShowGetItemHint(new List<ItemUnit>() { item }, GoStep_1_2);
        mdata.GetSaves().SetState(1);
        UI_Main.Inst.UpdatePlayerInfo();
        GameMain.Inst.Save();
    }

    private void GoStep_1_2() {
        ExcuteMission(2);
    }
    #endregion

    #region 3Ｄ戰鬥
    private void GoStep_2() {
        var mdata = GetMissionData(2);
        DialogueProcess.Inst.ShowDialogue(mdata.Dialog1, GoStep_2_1);
    }

    private void GoStep_2_1() {
        var trans = ShowEventGroup("Step_2");

        TransformUtil.HideAllChilds(trans);
        TransformUtil.SetActive(trans.Find("Mask1"), true);
        TransformUtil.PlayerTweener(trans.Find("Mask1"));
        // The true argument makes NGUI drop this handler after its first click, so handlers do not
        // pile up when a mask is shown again.
        EventDelegate.Add(trans.Find("Mask1/Event").GetComponent<UIEventTrigger>().onClick, Click_GoStep_2_1, true);
    }

    public void Click_GoStep_2_1() {
        // Presses the main screen's Go button in code, so the real UI moves forward in step with
        // the mask.
        UI_Main.Inst.ClickGo(UI_Main.Inst.transform.Find("Status/Go").gameObject);

        var trans = ShowEventGroup("Step_2");

        TransformUtil.HideAllChilds(trans);

        TransformUtil.SetActive(trans.Find("Mask2"), true);
        TransformUtil.PlayerTweener(trans.Find("Mask2"));
        EventDelegate.Add(trans.Find("Mask2/Event").GetComponent<UIEventTrigger>().onClick, Click_GoStep_2_2, true);
    }

    public void Click_GoStep_2_2() {
        var trans = ShowEventGroup("Step_2");

        TransformUtil.HideAllChilds(trans);

        TransformUtil.SetActive(trans.Find("Mask3"), true);
        TransformUtil.PlayerTweener(trans.Find("Mask3"));

        // Opens the info panel for the first stage item while Mask3 highlights it.
        UI_Main.Inst._StagePanel.ShowStageInfo(UI_Main.Inst._StagePanel._Items[0]);
         
        EventDelegate.Add(trans.Find("Mask3/Event").GetComponent<UIEventTrigger>().onClick, Click_GoStep_2_3, true);
    }

    public void Click_GoStep_2_3() {
        var trans = ShowEventGroup("Step_2");

        TransformUtil.HideAllChilds(trans);

        UI_Main.Inst._StagePanel.EnterStageInfo();

        var mdata = GetMissionData(2);
        DialogueProcess.Inst.ShowDialogue(mdata.Dialog2, Click_GoStep_2_4);

        // The machine object stays inactive while Dialog2 plays; Click_GoStep_2_4 turns it back on
        // when the dialogue ends.
        MachineMain.Inst.SetActive(false);
    }

    public void Click_GoStep_2_4() {
        MachineMain.Inst.SetActive(true);
        var trans = ShowEventGroup("Step_2");

        TransformUtil.HideAllChilds(trans);

        TransformUtil.SetActive(trans.Find("Mask4"), true);
        TransformUtil.PlayerTweener(trans.Find("Mask4"));

        EventDelegate.Add(trans.Find("Mask4/Event").GetComponent<UIEventTrigger>().onClick, Click_GoStep_2_5, true);
    }

    public void Click_GoStep_2_5() {
        var trans = ShowEventGroup("Step_2");

        TransformUtil.HideAllChilds(trans);
        // A balance of zero or below is raised to 5 before the coin click; for example, Money -2
        // becomes 5 while Money 3 stays 3.
        if (GameMain.saveData.Money <= 0) {
          GameMain.saveData.Money = 5;
        }
        UI_Stage.Inst.ClickCoin(UI_Stage.Inst.transform.Find("Status/Coin").gameObject);
        GetMissionData(2).GetSaves().SetState(1);
        GameMain.Inst.Save();
    }
    #endregion

    #region 衣服設定
    private void GoStep_3() {
        var mdata = GetMissionData(3);
        DialogueProcess.Inst.ShowDialogue(mdata.Dialog1, GoStep_3_1);
    }

    private void GoStep_3_1() {
        var trans = ShowEventGroup("Step_3");

        TransformUtil.HideAllChilds(trans);

        TransformUtil.SetActive(trans.Find("Mask1"), true);
        TransformUtil.PlayerTweener(trans.Find("Mask1"));

        EventDelegate.Add(trans.Find("Mask1/Event").GetComponent<UIEventTrigger>().onClick, Click_GoStep_3_1, true);
    }

    private void Click_GoStep_3_1() {
        GameMain.Inst.ShowUISingle(UIMember.UI_Items, false);
        UI_Items.Inst.Enter();

        var trans = ShowEventGroup("Step_3");

        TransformUtil.HideAllChilds(trans);

        TransformUtil.SetActive(trans.Find("Mask2"), true);
        TransformUtil.PlayerTweener(trans.Find("Mask2"));

        EventDelegate.Add(trans.Find("Mask2/Event").GetComponent<UIEventTrigger>().onClick, Click_GoStep_3_2, true);
    }

    private void Click_GoStep_3_2() {
        var trans = ShowEventGroup("Step_3");

        TransformUtil.HideAllChilds(trans);

        UI_Items.Inst.SellAllDoll();

        // Both confirm answers lead to Click_GoStep_3_3, so declining the sale still completes
        // mission 3.
        UI_Common.Inst.onConfirmNo += Click_GoStep_3_3;
        UI_Common.Inst.onConfirmYes += Click_GoStep_3_3;
    }

    public void Click_GoStep_3_3() {
        var mdata = GetMissionData(3);
        DialogueProcess.Inst.ShowDialogue(mdata.Dialog2);

        mdata.GetSaves().SetState(1);
        GameMain.Inst.Save();

        // Destroy only takes effect at the end of the frame, and the next line uses only UI_Items,
        // so that line still runs after Close.
        Close();

        
        // When the items screen is closed later, control returns to the main screen's Enter.
        UI_Items.Inst.onItemClose = UI_Main.Inst.Enter;
    }
    #endregion

    #region 主畫面
    private void GoStep_4() {
        var mdata = GetMissionData(4);
        DialogueProcess.Inst.ShowDialogue(mdata.Dialog1, GoStep_4_1);
    }

    private void GoStep_4_1() {
        // Setting a target and enabling SpringPanel makes NGUI spring the scroll view toward that
        // position.
        UI_Main.Inst._scrollView.GetComponent<SpringPanel>().target = new Vector3(-2437, -164, 0);
        UI_Main.Inst._scrollView.GetComponent<SpringPanel>().enabled = true;

        var trans = ShowEventGroup("Step_4");
        TransformUtil.HideAllChilds(trans);
        TransformUtil.SetActive(trans.Find("Mask1"), true);
        TransformUtil.PlayerTweener(trans.Find("Mask1"));

        EventDelegate.Add(trans.Find("Mask1/Event").GetComponent<UIEventTrigger>().onClick, GoStep_4_2, true);
    }

    private void GoStep_4_2() {
        var trans = ShowEventGroup("Step_4");
        TransformUtil.HideAllChilds(trans);
        // Presses the add button of Scene1 in the main scroll grid in code.
        UI_Main.Inst.ClickAdd(UI_Main.Inst.transform.Find("Scroll View/Grid/Scene1").gameObject);

        GetMissionData(4).GetSaves().SetState(1);
        GameMain.Inst.Save();
        Close();
    }
    #endregion

    #region 開羅的連動
    private void GoStep_5() {
        var mdata = GetMissionData(5);
        DialogueProcess.Inst.ShowDialogue(mdata.Dialog1, GoStep_5_1);
        UI_Main.Inst._Felis.SetActive(true);
    }

    //移動畫面
    private void GoStep_5_1() {
        // The spring's onFinished callback starts GoStep_5_2 only once the scroll reaches x 3, so
        // the next dialogue waits for the move to finish.
        UI_Main.Inst._scrollView.GetComponent<SpringPanel>().target = new Vector3(3, -164, 0);
        UI_Main.Inst._scrollView.GetComponent<SpringPanel>().onFinished = GoStep_5_2;
        UI_Main.Inst._scrollView.GetComponent<SpringPanel>().enabled = true;

        var trans = ShowEventGroup("Step_5");
        TransformUtil.HideAllChilds(trans);
        // Mask1 gets no tweener or click handler here, because this step moves on when the spring
        // finishes rather than on a tap.
        TransformUtil.SetActive(trans.Find("Mask1"), true);
    }

    //移動結束，對話
    private void GoStep_5_2() {
        var mdata = GetMissionData(5);
        DialogueProcess.Inst.ShowDialogue(mdata.Dialog2, GoStep_5_3);
        // Clearing onFinished stops later spring moves of the main scroll view from running this
        // step again.
        UI_Main.Inst._scrollView.GetComponent<SpringPanel>().onFinished = null;

        var trans = ShowEventGroup("Step_5");
        TransformUtil.HideAllChilds(trans);
    }

    //給予連動獎勵
    private void GoStep_5_3() {
        // Grants one of item 4001, then marks mission 5 done and saves; closing the hint runs
        // GoStep_5_4.
        var item = ItemManager.CreateItem(4001, 1);
        ItemManager.AddItem(item);
        UI_Common.Inst.ShowGetItemHint(item, GoStep_5_4);

        GetMissionData(5).GetSaves().SetState(1);
        GameMain.Inst.Save();
    }

    //連動對話
    private void GoStep_5_4() {
        var mdata = GetMissionData(5);
        DialogueProcess.Inst.ShowDialogue(mdata.Dialog3, GoStep_5_5);

        var trans = ShowEventGroup("Step_5");
        TransformUtil.HideAllChilds(trans);

        // Close runs while Dialog3 is still showing; GoStep_5_5 makes only a static call, so it
        // still works once this object is gone.
        Close();
    }

    private void GoStep_5_5() {
        UI_DayReward.LoginCheck();
    }
    #endregion

    /// <summary>
    /// Clearing Inst before destroying the object lets the next CheckInstActive create a new
    /// tutorial object.
    /// </summary>
    public void Close() {
        Inst = null;
        Destroy(gameObject);
    }
}
