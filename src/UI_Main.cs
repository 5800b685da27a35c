/*
 * Runs the main town screen: a horizontally scrolling strip of scenes, each of which can hold a
 * house or shop, plus a slide-out player status panel and rent collection. Awake caches the child
 * objects, fills _Scenes from the grid's children and hooks the scroll callbacks. Enter refreshes
 * everything when the screen is shown and again after the stage panel closes. CheckScenes turns
 * NPC levels into an unlock chain, where each NPC's level opens the next scene. Unlocking a shop
 * runs through a chain of callbacks: ClickAdd, then a dialogue, then Ask, then a confirm window,
 * then Confirm. For most shops the chosen NPC id is carried through that chain in cacheHomeID.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Only one instance is expected, and it publishes itself through Inst in Awake.
/// </summary>
public class UI_Main : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. The unlock confirm callbacks also reach the player panel through it.
    /// </summary>
    public static UI_Main Inst;

    public StagePanel _StagePanel;
    /// <summary>
    /// The status panel that slides in and out. ClickInfo toggles it and IsShowInfo records which
    /// way it faces.
    /// </summary>
    Transform _info;
    bool IsShowInfo;
    public Transform _Otter;
    public Transform _Sify;
    /// <summary>
    /// Coin popup for the player house, save id 2001. It starts hidden and ClickHouse toggles it.
    /// </summary>
    GetCoinProcess _GetCoin;

    public UIScrollView _scrollView;
    public UIGrid _grid;
    /// <summary>
    /// Rebuilt in Awake so that entry i is grid child i. CheckScenes addresses entries 0 to 10 by
    /// index, so the grid needs at least eleven children.
    /// </summary>
    public List<CacheScenes> _Scenes = new List<CacheScenes>();    

    public MovePlayer movePlayer;
    public bool IsClick;
    /// <summary>
    /// Pointer position at the moment of the press. Update compares it with the release position to
    /// detect a swipe.
    /// </summary>
    public Vector3 StartPos;

    public Transform _EventMsg;

    public GameObject _Felis;

    public GameObject _GetAllBts;

    public UIPanel _ScrollPanel;

    /// <summary>
    /// Enter runs the daily login check only while this is false.
    /// </summary>
    bool DailyChecks;

    void Awake()
    {
        // Assigned first, before any other setup in Awake.
        Inst = this;
        _StagePanel = transform.Find("StagePanel").GetComponent<StagePanel>();
        _StagePanel.SetActive(false);
        _StagePanel.Wake();
        
        _info = transform.Find("Status/Info");
        _scrollView = transform.Find("Scroll View").GetComponent<UIScrollView>();
        _GetCoin = transform.Find("Scroll View/GetCoin").GetComponent<GetCoinProcess>();
        _GetCoin.SetActive(false);

        ADManager.Inst.StartShowBanner();

        // Within this class, Check is called on a house save before its Cur_Coin is read.
        GameMain.Inst.GetHouseSaveData(2001).Check();

        // Clearing first drops any entries set in the inspector, so that list indices match child
        // order exactly.
        _Scenes.Clear();
        for (int i = 0; i < _grid.transform.childCount; i++)
            _Scenes.Add(_grid.GetChild(i).GetComponent<CacheScenes>());

        // Both a drag coming to rest and a centring tween finishing lead to OnSceneDragFinished.
        // Either way, the arrows, the player and the event marker refresh however the scroll ends.
        _scrollView.onStoppedMoving = OnSceneDragFinished;
        _grid.GetComponent<UICenterOnChild>().onFinished = OnSceneDragFinished;

        movePlayer.Wake();

        _EventMsg = transform.Find("Scroll View/Event");

        // The _Felis object is shown only while mission 4 is in the Accept state.
        _Felis.SetActive(GameMain.Inst.GetMissionSaveData(4).State == (int)MissionSaveState.Accept);

        TransformUtil.SetNGUILabel(transform.Find("Status/Iap/Label"), 2182);
        TransformUtil.SetNGUILabel(transform.Find("Status/GetAll/Label"), 2180);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            MoveBack();
        }
        else if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            MoveNext();
        }

        // PPress is set only by PanelPress. Because of that, only a release that follows a press
        // on the panel counts as a swipe.
        if (PPress && Input.GetMouseButtonUp(0))
        {
            Vector3 TempPos = Input.mousePosition;
            float Disx = Mathf.Abs(TempPos.x - StartPos.x);

            print(Mathf.Abs(TempPos.y - StartPos.y));
            // A swipe needs more than 30 px of horizontal travel, less than 300 px of vertical
            // travel, and the common menu active. Example: press at (500,400) and release at
            // (420,450) gives dx 80 and dy 50, which is accepted. A release at (520,400) gives dx
            // 20, so nothing happens.
            if (Disx > 30f && Mathf.Abs(TempPos.y - StartPos.y) < 300f && UI_Common.Inst.IsMenuActive)
            {
                // Dragging toward the left, where the release x is smaller, advances to the next
                // scene. Dragging right goes back.
                if (TempPos.x < StartPos.x)
                {
                    MoveNext();
                    print("MoveNext");
                }
                else
                {
                    MoveBack();
                    print("MoveBack");
                }
            }

            // Clearing PPress means a second mouse-up without a new press is ignored.
            StartPos = Input.mousePosition;

            PPress = false;
        }
    }

    bool PPress;
    /// <summary>
    /// Ensures OnPanelDrag is attached to the panel's clip-move callback only on the first press.
    /// </summary>
    bool IsClpInit;
    public void PanelPress()
    {
        PPress = true;
        print("PanelPress");

        StartPos = Input.mousePosition;

        if (!IsClpInit)
        {
            // onClipMove fires while the panel scrolls, so scene visibility follows the drag
            // continuously.
            _ScrollPanel.onClipMove = OnPanelDrag;
            IsClpInit = true;
        }
    }

    public void PanelRelease()
    {
    }


    public void ShowEvent(ShopProcess shop_inst)
    {
        // One shared marker is reparented under the chosen shop and zeroed to that shop's origin,
        // so at most one shop shows it at a time.
        _EventMsg.parent = shop_inst.transform;
        _EventMsg.localPosition = Vector3.zero;
        TransformUtil.SetActive(_EventMsg, true);
        // The marker's CheckSpecialEvents component is told which NPC the shop belongs to.
        _EventMsg.GetComponent<CheckSpecialEvents>().NpcID = shop_inst.NpcID;
    }

    /// <summary>
    /// Enabled scenes within 2 units of the centre are shown and the others are hidden. Disabled
    /// scenes are left as they are. Example: x = 1.5 is shown and x = -2.3 is hidden.
    /// </summary>
    void OnPanelDrag(UIPanel panel)
    {
        foreach (CacheScenes inst in _Scenes)
        {
            float Dis = Mathf.Abs(inst.x);
            if (inst.IsEnable)
                inst.SetActive(Dis < 2f);
        }
    }

    /// <summary>
    /// Finds the scene lying within 0.9 of the centre and centres the grid on the next entry in the
    /// list, whatever that entry's IsEnable flag is.
    /// </summary>
    public void MoveNext()
    {
        Transform curScene = GetCenterScene();
        // Between scenes (none near the centre) there is nowhere to step from.
        if (curScene == null)
            return;
        // The last enabled scene, as found by FindLastScene, acts as the right boundary, matched
        // by name.
        if (FindLastScene().name == curScene.name)
        {
            print("後面沒有了");
        }
        else
        {
            for (int i = 0; i < _Scenes.Count; i++)
            {
                if (Mathf.Abs(_Scenes[i].x) < 0.9f)
                {
                    _grid.GetComponent<UICenterOnChild>().CenterOn(_Scenes[i + 1].trans);
                    break;
                }
            }
        }
    }

    public void MoveBack()
    {
        Transform curScene = GetCenterScene();
        if (curScene == null)
            return;
        // The left boundary is found by name. This relies on the first grid child being named
        // Scene0; otherwise, at index 0, i - 1 would be -1.
        if (curScene.name == "Scene0")
        {
            print("前面沒有了");
        }
        else
        {
            for (int i = 0; i < _Scenes.Count; i++)
            {
                if (Mathf.Abs(_Scenes[i].x) < 0.9f)
                {
                    _grid.GetComponent<UICenterOnChild>().CenterOn(_Scenes[i - 1].trans);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Returns the first scene whose x is within 0.9 of the centre. It returns null while the strip
    /// rests between scenes.
    /// </summary>
    public Transform GetCenterScene()
    {
        for (int i = 0; i < _Scenes.Count; i++)
        {
            if (Mathf.Abs(_Scenes[i].x) < 0.9f)
            {
                return _Scenes[i].trans;
            }
        }

        return null;
    }

    /// <summary>
    /// Clearing a sprite name hides that arrow. The left arrow hides on Scene0 and the right arrow
    /// hides on the last enabled scene. The player is then walked to the scene's PlayerPoint.
    /// </summary>
    void OnSceneDragFinished()
    {
        Transform trans = GetCenterScene();
        print(trans.name);
        transform.Find("Status/Arrows/Left/Sprite").GetComponent<UISprite>().spriteName = (trans.name == "Scene0") ? string.Empty : "icon_101";
        transform.Find("Status/Arrows/Right/Sprite").GetComponent<UISprite>().spriteName = (trans.name == FindLastScene().name) ? string.Empty : "icon_101";

        // Every scene needs a child named PlayerPoint.
        movePlayer.SendMove(trans.Find("PlayerPoint").position);

        // Finds the shop instantiated by LoadHouse under the scene's House child, if there is one.
        ShopProcess shop_inst = trans.GetComponentInChildren<ShopProcess>();
        if (shop_inst != null && shop_inst.CheckSpecialEvent())
        {
            ShowEvent(shop_inst);
        }
        else
        {
            TransformUtil.SetActive(_EventMsg, false);
        }
    }

    /// <summary>
    /// Scans from the end for the first enabled scene and falls back to the first entry. Example:
    /// eleven scenes with entries 0 to 6 enabled returns entry 6.
    /// </summary>
    Transform FindLastScene()
    {
        for (int i = 0; i < _Scenes.Count; i++)
        {
            if (_Scenes[_Scenes.Count - (i + 1)].IsEnable)
            {
                return _Scenes[_Scenes.Count - (i + 1)].trans;
            }
        }

        return _Scenes[0].trans;
    }

    /// <summary>
    /// Also called from CloseStagePanel, so everything here must be safe to run repeatedly.
    /// </summary>
    public void Enter()
    {
        //Common
        bool HasNew = GameMain.Inst.updateInfo.HasNewVersion();
        if(HasNew)
            UI_Common.Inst.ShowUpdateInfo();

        ShowTitle();
        UpdatePlayerInfo();
        CheckScenes();
        ADManager.Inst.AdjustBanner();

        movePlayer.LoadEquipHead();
        movePlayer.LoadEquipHead_Mid();
        movePlayer.LoadEquipCloth();
        movePlayer.LoadFace();

        GameMain.Inst.CheckRateStates();

        CorutineInstance.Inst.SendInsertDataRequest(null);

        //New
        GameMain.Inst.GetHouseSaveData(2001).Check();
        // The Scene3 Get button is shown only while the player house holds coins after its Check.
        TransformUtil.SetActive(_grid.transform.Find("Scene3/Get"), GameMain.Inst.GetHouseSaveData(2001).Cur_Coin > 0);
        TransformUtil.SetNGUILabel(_grid.transform.Find("Scene3/Get/Label"), 2180);

        if (UI_TagManager.CheckTagEnables())
        {
            UI_Common.Inst.ShowFloatHint(2106);
        }

        CheckTeachEvent();

        // The collect-all button appears when any owned house has coins waiting.
        _GetAllBts.SetActive(CheckAllRent());

        
        // The daily login reward is checked only when no update notice was shown, DailyChecks is
        // false and mission 5 is accepted.
        if (!HasNew && !DailyChecks && GameMain.Inst.GetMissionSaveData(5).State == (int)MissionSaveState.Accept)
        {           
            UI_DayReward.LoginCheck();
        }
    }

    public void CheckTeachEvent()
    {
        // A task id of 0 means there is no pending tutorial mission.
        UInt16 taskID = UI_Teaching.CheckHasMissions();
        if (taskID != 0)
        {
            UI_Teaching.CheckInstActive();
            UI_Teaching.Inst.ExcuteMission(taskID);
        }
    }

    public void ShowTitle()
    {
        // Table string 2017 has its %n placeholder replaced with the player's name.
        transform.Find("Title/Text").GetComponent<UILabel>().text = DataTableManager.GetTableString(2017).Replace("%n", GameMain.saveData.PlayerName);

        transform.Find("Title").GetComponent<FadeInOut>().Show();   
        
    }

    /// <summary>
    /// Opens the panel and schedules ClickInfo to close it after the delay. If the panel is already
    /// open, nothing happens.
    /// </summary>
    public void PlayInfoAWhile(float delay = 2f)
    {
        if (!IsShowInfo)
        {
            ClickInfo();
            // Invoke looks the method up by its string name, so renaming ClickInfo would silently
            // stop the auto-close.
            Invoke("ClickInfo", delay);
        }
    }

    /// <summary>
    /// Toggles the panel's tween direction. The arrow is mirrored by flipping its x scale, and the
    /// Edit tag is visible only while the panel is open.
    /// </summary>
    public void ClickInfo()
    {
        if (IsShowInfo)
        {
            IsShowInfo = false;
            _info.GetComponent<TweenPosition>().PlayReverse();
            _info.Find("Arrow").localScale = new Vector3(1,1,1);

            TransformUtil.SetActive(_info.Find("Tag/Edit"), false);
        }
        else
        {
            IsShowInfo = true;
            _info.GetComponent<TweenPosition>().PlayForward();
            _info.Find("Arrow").localScale = new Vector3(-1, 1, 1);

            TransformUtil.SetActive(_info.Find("Tag/Edit"), true);

        }
        UpdatePlayerInfo();    
        
    }

    public void ClickEdit()
    {
        print("ClickEdit");
        GameMain.Inst.ShowUISingle(UIMember.UI_TagManager);
        UI_TagManager.Inst.Show();
    }

    /// <summary>
    /// Hiding the common menu also disables swipe navigation, because Update requires IsMenuActive.
    /// </summary>
    public void ClickGo(GameObject bt)
    {
        if (bt != null)
            TransformUtil.PlayerTweenScale(bt.transform);

        _StagePanel.SetActive(true);
        UI_Common.Inst.SetMenuActive(false);
        _StagePanel.Enter();
    }

    /// <summary>
    /// Reverses ClickGo, then re-runs Enter so progress made on the stage panel is reflected here.
    /// </summary>
    public void CloseStagePanel(GameObject bt)
    {
        if (bt != null)
            TransformUtil.PlayerTweenScale(bt.transform);

        _StagePanel.SetActive(false);
        UI_Common.Inst.SetMenuActive(true);

        Enter();
    }

    public void UpdatePlayerInfo()
    {
        _info.Find("Name").GetComponent<UILabel>().text = GameMain.saveData.PlayerName;
        _info.Find("Lv/Text").GetComponent<UILabel>().text = "Lv " + GameMain.saveData.Lv;
                
        // Gives exp divided by the next level's requirement. Example: 50 of 200 fills 0.25.
        float fill = 1f / GameMain.saveData.GetNextExp(GameMain.saveData.Lv) * GameMain.saveData.exp;

        _info.Find("Lv/Progress").GetComponent<UISprite>().fillAmount = fill;
        
        _info.Find("Rate").GetComponent<UILabel>().text = GameMain.Inst.GetEvaRateStr();
        // The rate is shown as a percentage with two decimals. Example: 0.1234 becomes "12.34".
        _info.Find("Town").GetComponent<UILabel>().text = DataTableManager.GetTableString(2053).Replace("%v", (GameMain.Inst.GetEvaRateValue() * 100f).ToString("0.00"));

        // The N0 format adds group separators for the current culture and no decimals.
        _info.Find("Money/Label").GetComponent<UILabel>().text = "x" + GameMain.saveData.Money.ToString("N0");
        _info.Find("Statu").GetComponent<UILabel>().text = DataTableManager.GetTableString(2029) + " " + GameMain.Inst.GetStr() + "  " + DataTableManager.GetTableString(2094) + " " + GameMain.Inst.GetLuk();


        // Counts stages cleared at least once against the number of stage groups. Example output:
        // "<text 2176> 3/12".
        int stage_count = DataTableManager.ParseStageDataGorup().Count;

        int all_clear_time = 0;

        foreach (StageSave inst in GameMain.Inst.StageSaves.Values)
        {
            if (inst.clearTimes > 0)
                all_clear_time++;
        }

        _info.Find("Stage/Label").GetComponent<UILabel>().text = DataTableManager.GetTableString(2176) + " " + all_clear_time + "/" + stage_count;

        _info.Find("Tag/statu").GetComponent<UILabel>().text = GameMain.Inst.GetCurrentTagStr();

    }   

    public void ClickOtter()
    {
        TransformUtil.PlayerTweenScale(_Otter);
        // The integer Random.Range excludes its maximum, so the dialogue id is 1, 2 or 3.
        DialogueProcess.Inst.ShowDialogue((ushort)UnityEngine.Random.Range(1,4), null);
    }

    public void ClickSify()
    {
        TransformUtil.PlayerTweenScale(_Sify);
    }

    public void ClickHouse()
    {
        print("ClickHouse");
        UInt16 house_base_id = 2001;

        // Closing the popup also refreshes the Scene3 Get button, since coins may have been taken.
        if (_GetCoin.IsActive )
        {         
            _GetCoin.SetActive(false);
            TransformUtil.SetActive(_grid.transform.Find("Scene3/Get"), GameMain.Inst.GetHouseSaveData(2001).Cur_Coin > 0);
        }
        else{
            _GetCoin.Show(GameMain.Inst.GetHouseSaveData(house_base_id));
            // Places the popup at x = 1220.
            _GetCoin.SetX(1280 - 60);
            
        }
    }

    /// <summary>
    /// Maps the pressed button's name to an NPC id. Scene1 maps to 202 and Scene2 to 203. Scene4 to
    /// Scene7 map to 204 to 207, and Scene8 to Scene10 map to 209 to 211. The unlock dialogue is
    /// offered only while that NPC is at level 0.
    /// </summary>
    public void ClickAdd(GameObject bt)
    {
        print("點擊:" + bt.name);

        if (bt.name == "Scene1")
        {
            if (GameMain.Inst.GetNpcLv(202).v1 == 0)
            {
                EffectData eff = GetShopsEffData(202,(ushort)GameMain.Inst.GetNpcLv(202).v1);
                // ParmC of the effect row is the intro dialogue. When that dialogue ends, its
                // callback opens the price confirmation.
                DialogueProcess.Inst.ShowDialogue((ushort)eff.ParmC, AskUnLockOtter);
            }
        }
        else if (bt.name == "Scene2")
        {
            if (GameMain.Inst.GetNpcLv(203).v1 == 0)
            {
                EffectData eff = GetShopsEffData(203, (ushort)GameMain.Inst.GetNpcLv(203).v1);
                DialogueProcess.Inst.ShowDialogue((ushort)eff.ParmC, AskUnLockSify);
            }
        }
        else if (bt.name == "Scene4")
        {
            if (GameMain.Inst.GetNpcLv(204).v1 == 0)
            {
                // This must be stored before the dialogue, because AskUnLockNpc and
                // ConfirmUnLockNpc read it later.
                cacheHomeID = 204;
                EffectData eff = GetShopsEffData(204, 0);
                DialogueProcess.Inst.ShowDialogue((ushort)eff.ParmC, AskUnLockNpc);

            }
        }
        else if (bt.name == "Scene5")
        {
            if (GameMain.Inst.GetNpcLv(205).v1 == 0)
            {
                cacheHomeID = 205;
                EffectData eff = GetShopsEffData(205, 0);
                DialogueProcess.Inst.ShowDialogue((ushort)eff.ParmC, AskUnLockNpc);

            }
        }
        else if (bt.name == "Scene6")
        {
            if (GameMain.Inst.GetNpcLv(206).v1 == 0)
            {
                cacheHomeID = 206;
                EffectData eff = GetShopsEffData(206, 0);
                DialogueProcess.Inst.ShowDialogue((ushort)eff.ParmC, AskUnLockNpc);

            }
        }
        else if (bt.name == "Scene7")
        {
            if (GameMain.Inst.GetNpcLv(207).v1 == 0)
            {
                cacheHomeID = 207;
                EffectData eff = GetShopsEffData(207, 0);
                DialogueProcess.Inst.ShowDialogue((ushort)eff.ParmC, AskUnLockNpc);
            }
        }
        else if (bt.name == "Scene8")
        {
            if (GameMain.Inst.GetNpcLv(209).v1 == 0)
            {
                cacheHomeID = 209;
                EffectData eff = GetShopsEffData(209, 0);
                DialogueProcess.Inst.ShowDialogue((ushort)eff.ParmC, AskUnLockNpc);
            }
        }
        else if (bt.name == "Scene9")
        {
            if (GameMain.Inst.GetNpcLv(210).v1 == 0)
            {
                cacheHomeID = 210;
                EffectData eff = GetShopsEffData(210, 0);
                DialogueProcess.Inst.ShowDialogue((ushort)eff.ParmC, AskUnLockNpc);
            }
        }
        else if (bt.name == "Scene10")
        {
            if (GameMain.Inst.GetNpcLv(211).v1 == 0)
            {
                cacheHomeID = 211;
                EffectData eff = GetShopsEffData(211, 0);
                DialogueProcess.Inst.ShowDialogue((ushort)eff.ParmC, AskUnLockNpc);
            }
        }
    }

    /// <summary>
    /// Entries 0 to 3 are always enabled. Scene4 needs both 202 and 203 at level 1 or higher. Each
    /// later scene needs the previous NPC in the chain above level 0: 204, 205, 206, 207, 209, then
    /// 210. A scene's Add button shows while its own NPC is at level 0, and its house loads once
    /// that level is above 0.
    /// </summary>
    public void CheckScenes()
    {
        //Common
        _Scenes[0].IsEnable = true;
        Transform grid = transform.Find("Scroll View/Grid");

        //Otter
        int lv = 0;
        lv = GameMain.Inst.GetNpcLv(202).v1;
        // ParseShopLv picks one of three prefabs. Example: level 7 loads Otter_lv2.
        string houseName = "Otter_lv" + ParseShopLv(lv);

        TransformUtil.SetActive(grid.Find("Scene1/Add"), lv == 0);
        _Scenes[2].IsEnable = true;
        if (lv > 0)
        {
            
            Transform temp = LoadHouse(grid.Find("Scene1"), houseName);
            // LoadHouse returns null when the right house is already present, so NpcID is set only
            // on a newly created instance.
            if (temp)
                temp.gameObject.GetComponentInChildren<ShopProcess>().NpcID = 202;
            

        }

        //Sify   
        lv = GameMain.Inst.GetNpcLv(203).v1;
        _Scenes[3].IsEnable = true;
        string houseName2 = "Sify_lv" + ParseShopLv(lv);

        TransformUtil.SetActive(grid.Find("Scene2/Add"), lv == 0);
        if (lv > 0)
        {           
            Transform temp = LoadHouse(grid.Find("Scene2"), houseName2);
            if (temp)
                temp.gameObject.GetComponentInChildren<ShopProcess>().NpcID = 203;
        }
        
        //Player
        int player_house_level = _GetCoin.GetHouseLevel();
        // The player house prefab is chosen from the level that the coin popup reports.
        string player_house_name = "Player_lv" + player_house_level;

        LoadHouse(grid.Find("Scene3"), player_house_name);

        _Scenes[1].IsEnable = true;
        lv = GameMain.Inst.GetNpcLv(204).v1;
        if (GameMain.Inst.GetNpcLv(202).v1 >= 1 && GameMain.Inst.GetNpcLv(203).v1 >= 1)
        {
            TransformUtil.SetActive(grid.Find("Scene4/Add"), lv == 0);
            _Scenes[4].SetActive(true);
            _Scenes[4].IsEnable = true;
            if (lv > 0)
            {
                Transform temp = LoadHouse(grid.Find("Scene4"), "Eli_1");
                if (temp)
                    temp.gameObject.GetComponentInChildren<ShopProcess>().NpcID = 204;
            }
        }
        else
        {
            _Scenes[4].SetActive(false);
        }

        lv = GameMain.Inst.GetNpcLv(205).v1;
        if (GameMain.Inst.GetNpcLv(204).v1 > 0)
        {
            TransformUtil.SetActive(grid.Find("Scene5/Add"), lv == 0);
            _Scenes[5].SetActive(true);
            _Scenes[5].IsEnable = true;
            if (lv > 0)
            {
                Transform temp = LoadHouse(grid.Find("Scene5"), "Bell_1");
                if (temp)
                    temp.gameObject.GetComponentInChildren<ShopProcess>().NpcID = 205;
            }
        }
        else
        {
            _Scenes[5].SetActive(false);
        }


        lv = GameMain.Inst.GetNpcLv(206).v1;
        if (GameMain.Inst.GetNpcLv(205).v1 > 0)
        {
            TransformUtil.SetActive(grid.Find("Scene6/Add"), lv == 0);
            _Scenes[6].SetActive(true);
            _Scenes[6].IsEnable = true;
            if (lv > 0)
            {
                Transform temp = LoadHouse(grid.Find("Scene6"), "Poet");
                if (temp)
                    temp.gameObject.GetComponentInChildren<ShopProcess>().NpcID = 206;
            }
        }
        else
        {
            _Scenes[6].SetActive(false);
        }

        lv = GameMain.Inst.GetNpcLv(207).v1;
        if (GameMain.Inst.GetNpcLv(206).v1 > 0)
        {
            TransformUtil.SetActive(grid.Find("Scene7/Add"), lv == 0);
            _Scenes[7].SetActive(true);
            _Scenes[7].IsEnable = true;
            if (lv > 0)
            {
                // Each run with NPC 207 unlocked also sets NPC 208's level to 1.
                GameMain.Inst.GetNpcLv(208).v1 = 1;

                Transform temp = LoadHouse(grid.Find("Scene7"), "Agani");
                if (temp)
                    temp.gameObject.GetComponentInChildren<ShopProcess>().NpcID = 207;
            }
        }
        else
        {
            _Scenes[7].SetActive(false);
        }

        lv = GameMain.Inst.GetNpcLv(209).v1;
        if (GameMain.Inst.GetNpcLv(207).v1 > 0)
        {
            TransformUtil.SetActive(grid.Find("Scene8/Add"), lv == 0);
            _Scenes[8].SetActive(true);
            _Scenes[8].IsEnable = true;
            if (lv > 0)
            {
                Transform temp = LoadHouse(grid.Find("Scene8"), "Aji");
                if (temp)
                    temp.gameObject.GetComponentInChildren<ShopProcess>().NpcID = 209;
            }
        }
        else
        {
            _Scenes[8].SetActive(false);
        }

        lv = GameMain.Inst.GetNpcLv(210).v1;
        if (GameMain.Inst.GetNpcLv(209).v1 > 0)
        {
            TransformUtil.SetActive(grid.Find("Scene9/Add"), lv == 0);
            _Scenes[9].SetActive(true);
            _Scenes[9].IsEnable = true;
            if (lv > 0)
            {
                Transform temp = LoadHouse(grid.Find("Scene9"), "Tsi");
                if (temp)
                    temp.gameObject.GetComponentInChildren<ShopProcess>().NpcID = 210;
            }
        }
        else
        {
            _Scenes[9].SetActive(false);
        }


        lv = GameMain.Inst.GetNpcLv(211).v1;
        if (GameMain.Inst.GetNpcLv(210).v1 > 0)
        {
            TransformUtil.SetActive(grid.Find("Scene10/Add"), lv == 0);
            _Scenes[10].SetActive(true);
            _Scenes[10].IsEnable = true;
            if (lv > 0)
            {
                Transform temp = LoadHouse(grid.Find("Scene10"), "Takeit");
                if (temp)
                    temp.gameObject.GetComponentInChildren<ShopProcess>().NpcID = 211;
            }
        }
        else
        {
            _Scenes[10].SetActive(false);
        }
    }

    /// <summary>
    /// Keeps a single child under the scene's House object. It instantiates the prefab named
    /// housename from Resources, or replaces the child when its name differs. It returns the new
    /// transform, or null when nothing changed.
    /// </summary>
    Transform LoadHouse(Transform scene, string housename)
    {
        if (scene.Find("House").childCount <= 0)
        {
            GameObject obj = NGUITools.AddChild(scene.Find("House").gameObject, Resources.Load(housename) as GameObject);
            TransformUtil.ResetLocalPos(obj.transform);
            // Naming the object after the prefab lets the name comparison on later calls match.
            obj.transform.name = housename;
            obj.SetActive(true);
            return obj.transform;
        }
        else
        {
            if (scene.Find("House").GetChild(0).name != housename)
            {
                UnityEngine.Object.Destroy(scene.Find("House").GetChild(0).gameObject);
                GameObject obj = NGUITools.AddChild(scene.Find("House").gameObject, Resources.Load(housename) as GameObject);
                TransformUtil.ResetLocalPos(obj.transform);
                obj.transform.name = housename;
                obj.SetActive(true);
                return obj.transform;
            }
        }
        return null;
    }

    /// <summary>
    /// Does a linear search of effect group gID for the row whose ParmA equals Lv, returning null
    /// if none matches. The callers read ParmB as the price, ParmC as the intro dialogue and ParmD
    /// as the follow-up message.
    /// </summary>
    public EffectData GetShopsEffData(byte gID, UInt16 Lv)
    {
        List<EffectData> list = DataTableManager.GetEffectGroup(gID);

        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].ParmA == Lv)
            {
                return list[i];
            }
        }

        return null;
    }


    void AskUnLockOtter()
    {
        EffectData eff = GetShopsEffData(202, (ushort)GameMain.Inst.GetNpcLv(202).v1);

        // Table string 2027 has its %v placeholder replaced with the price from ParmB.
        UI_Common.Inst.ShowConfirmWindow(DataTableManager.GetTableString(2027).Replace("%v", eff.ParmB + string.Empty),
            ConfirmUnLockOtter, NoUnLockOtter);
    }

    /// <summary>
    /// Looks the row up again by the current level. If money is short, hint 2003 is shown.
    /// Otherwise the price is paid and the level goes up. Example: 500 money with a price of 300
    /// leaves 200, and the level goes from 0 to 1. Either way, the scenes are rebuilt and the game
    /// is saved.
    /// </summary>
    void ConfirmUnLockOtter()
    {
        EffectData eff = GetShopsEffData(202, (ushort)GameMain.Inst.GetNpcLv(202).v1);

        Int32 need_money = eff.ParmB;
        UInt16 msg_id = (UInt16)eff.ParmD;

        if (GameMain.saveData.Money < need_money)
        {
            UI_Common.Inst.ShowCommonHint(DataTableManager.GetTableString(2003), null);
        }
        else
        {
            GameMain.saveData.Money -= need_money;

            Inst.UpdatePlayerInfo();

            GameMain.Inst.GetNpcLv(202).v1++;

            ParticleManager.Inst.LoadParticle(1001);

            // A message id of 0 means there is no follow-up dialogue.
            if (msg_id != 0)
                DialogueProcess.Inst.ShowDialogue(msg_id, null);
        }

        CheckScenes();
        GameMain.Inst.Save();

        // Only the Otter path re-checks tutorial missions, and it does so on decline too, through
        // NoUnLockOtter.
        CheckTeachEvent();
    }

    void NoUnLockOtter()
    {
        CheckTeachEvent();
    }

    /// <summary>
    /// Same flow as the Otter unlock for NPC 203, except that declining has no callback.
    /// </summary>
    void AskUnLockSify()
    {
        EffectData eff = GetShopsEffData(203, (ushort)GameMain.Inst.GetNpcLv(203).v1);

        UI_Common.Inst.ShowConfirmWindow(DataTableManager.GetTableString(2027).Replace("%v", eff.ParmB + string.Empty),
            ConfirmUnLockSify, null);
    }

    void ConfirmUnLockSify()
    {
        EffectData eff = GetShopsEffData(203, (ushort)GameMain.Inst.GetNpcLv(203).v1);

        Int32 need_money = eff.ParmB;
        UInt16 msg_id = (UInt16)eff.ParmD;

        if (GameMain.saveData.Money < need_money)
        {
            UI_Common.Inst.ShowCommonHint(DataTableManager.GetTableString(2003), null);
        }
        else
        {
            GameMain.saveData.Money -= need_money;

            Inst.UpdatePlayerInfo();

            GameMain.Inst.GetNpcLv(203).v1++;

            ParticleManager.Inst.LoadParticle(1001);

            if (msg_id != 0)
                DialogueProcess.Inst.ShowDialogue(msg_id, null);
        }

        CheckScenes();
        GameMain.Inst.Save();
    }

    public void ClickIap(GameObject bt)
    {
        TransformUtil.PlayerTweenScale(bt.transform);

        GameMain.Inst.ShowUISingle(UIMember.UI_IAP);
        UI_IAP.Inst.Enter();
    }

    public void ClickBoard()
    {
        Transform trans = transform.Find("BoardPanel");

        TransformUtil.PlayerTweener(trans);
        TransformUtil.PlayerTweener(trans.Find("Main"));

        TransformUtil.SetActive(trans, true);

        TransformUtil.SetNGUILabel(trans.Find("Main/Rank/Text"), 2112);
        TransformUtil.SetNGUILabel(trans.Find("Main/Npc/Text"), 2113);
        TransformUtil.SetNGUILabel(trans.Find("Main/CG/Text"), 2167);
    }

    public void CloseBoardPanel()
    {
        TransformUtil.SetActive(transform.Find("BoardPanel"), false);
    }

    public void ClickRank()
    {
        UI_Common.Inst.ShowLoadingFlower(true, true);
        CorutineInstance.Inst.SendGetRankRequest(ClickBoardBack);
    }
    public void ClickNpc()
    {
        GameMain.Inst.ShowUISingle(UIMember.UI_CharacterList);

        UI_CharacterList.Inst.Enter();
        CloseBoardPanel();
    }

    public void CkickAlbum()
    {
        GameMain.Inst.ShowUISingle(UIMember.UI_Album);
        UI_Album.Inst.Enter();
        CloseBoardPanel();
    }

    void ClickBoardBack(string text)
    {
        GameMain.Inst.ShowUISingle(UIMember.UI_Town);
        UI_Town.Inst.ShowRank(text);
        CloseBoardPanel();
    }

    /// <summary>
    /// Holds the NPC id chosen in ClickAdd until the shared Ask and Confirm callbacks run.
    /// </summary>
    byte cacheHomeID;
    void AskUnLockNpc()
    {
        // Level 0 is used because ClickAdd offers these unlocks only at level 0.
        EffectData eff = GetShopsEffData(cacheHomeID, 0);

        UI_Common.Inst.ShowConfirmWindow(DataTableManager.GetTableString(2027).Replace("%v", eff.ParmB+string.Empty),
            ConfirmUnLockNpc, null);
    }

    /// <summary>
    /// Same pay-and-level-up flow as ConfirmUnLockOtter, applied to whichever NPC cacheHomeID
    /// holds.
    /// </summary>
    void ConfirmUnLockNpc()
    {
        EffectData eff = GetShopsEffData(cacheHomeID, 0);

        Int32 need_money = eff.ParmB;
        UInt16 msg_id = (UInt16)eff.ParmD;

        if (GameMain.saveData.Money < need_money)
        {
            UI_Common.Inst.ShowCommonHint(DataTableManager.GetTableString(2003), null);
        }
        else
        {
            GameMain.saveData.Money -= need_money;

            Inst.UpdatePlayerInfo();

            GameMain.Inst.GetNpcLv(cacheHomeID).v1++;

            ParticleManager.Inst.LoadParticle(1001);

            if (msg_id != 0)
                DialogueProcess.Inst.ShowDialogue(msg_id, null);
        }

        CheckScenes();
        GameMain.Inst.Save();
    }

    /// <summary>
    /// The request is sent before the window opens. ShowPostCallback fills the window once the data
    /// returns.
    /// </summary>
    public void ShowPost()
    {
        print("Click Post");
        CorutineInstance.Inst.SendGetMessageRequest(ShowPostCallback);

        UI_Common.Inst.ShowLoadingFlower(true, true);

        GameMain.Inst.ShowUISingle(UIMember.UI_Post);
    }

    void ShowPostCallback(string data)
    {
        
        GameMain.Inst.ShowUISingle(UIMember.UI_Post);
        UI_Post.Inst.Show(data);
        UI_Post.Inst.gameObject.SetActive(true);
    }

    /// <summary>
    /// Levels 0 to 4 give 1, 5 to 9 give 2, and 10 or more give 3. Negative values also give 1.
    /// </summary>
    int ParseShopLv(int curlv)
    {
        if (curlv < 5)
            return 1;
        else if (curlv < 10)
            return 2;
        else
            return 3;
    }

    public void CliclFelis()
    {
        UInt16[] Msgs = { 49, 50, 51, 52 };
        // Range(0, 4) picks an index from 0 to 3, so each of the four messages can appear.
        DialogueProcess.Inst.ShowDialogue(Msgs[UnityEngine.Random.Range(0, Msgs.Length)], AfterCliclFelis);
    }

    void AfterCliclFelis()
    {
        GameMain.Inst.ShowUISingle(UIMember.UI_Help);
        UI_Help.Inst.Enter();
    }

    /// <summary>
    /// A preview only: it sums the coins of owned houses without resetting them. The rate states
    /// are refreshed first so MoneyRate is current.
    /// </summary>
    public void ClickGetAll()
    {
        int newMoney = 0;
        foreach (HouseSave inst in GameMain.Inst.HouseSaves.Values)
        {
            if (inst.Home_Lv > 0)
            {
                inst.Check();

                newMoney += inst.Cur_Coin;

                
            }
        }
        GameMain.Inst.CheckRateStates();

        // The cast truncates. Example: 1234 coins at a rate of 1.5 gives 1851.
        newMoney = (int)(newMoney * GameMain.Inst.MoneyRate);
        UI_Common.Inst.ShowConfirmWindow(DataTableManager.GetTableString(2164) + "\n[FFFF00]" + newMoney.ToString("N0") + " z", ConfirmClickGetAll, null);
    }

    /// <summary>
    /// Sums again and resets each owned house's timer after reading its coins. The hint shows the
    /// rate-scaled total cast to UInt16, while AddMoney receives the unscaled sum with true as its
    /// flag.
    /// </summary>
    void ConfirmClickGetAll()
    {
        int newMoney = 0;
        foreach (HouseSave inst in GameMain.Inst.HouseSaves.Values)
        {
            if (inst.Home_Lv > 0)
            {
                inst.Check();

                newMoney += inst.Cur_Coin;

                inst.ResetTime();
            }
        }

        ItemUnit item_unit = ItemManager.CreateItem(2602, (UInt16)(newMoney * GameMain.Inst.MoneyRate));
        UI_Common.Inst.ShowGetItemHint(item_unit, null);

        GameMain.Inst.AddMoney(newMoney, true);

        _GetAllBts.SetActive(false);
        UpdatePlayerInfo();

        SoundManager.Inst.PlaySound("money2");
        GameMain.Inst.Save();

    }

    /// <summary>
    /// Returns true at the first owned house that has coins. Houses after it are not Checked in
    /// that call.
    /// </summary>
    public bool CheckAllRent()
    {
        foreach (HouseSave inst in GameMain.Inst.HouseSaves.Values)
        {
            if (inst.Home_Lv > 0)
            {
                inst.Check();

                if (inst.Cur_Coin > 0)
                {
                    return true;
                }
            }
        }
        return false;
    }
}
