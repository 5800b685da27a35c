/*
 * Runs the claw-machine stage: it restores or generates a stage's dolls from save data, fits the
 * camera to the screen ratio and drives one catch per GoStartCatch call. Each frame Update runs
 * the delegate in onCatchEvent, which moves through three phases: OnStartCatch lowers the claw,
 * OnRevertCatch raises it, and OnCatchBack carries it back to StartPoint. Dolls within reach are
 * parented to the claw and kept in cacheDoll. While the claw moves, CheckRate and CheckLuk can
 * drop them. Doll objects are pooled in _dolls and reused through GetNewDoll, and SaveStageInfos
 * writes their IDs, positions and rotations back to the stage save.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine.Purchasing;

public class MachineMain : MonoBehaviour {

    public static MachineMain Inst;
    public int StageID;

    public Transform _crowBase;
    public Transform _Base;

    public Transform _MainCrow;
    public Chain chain;
    public Transform StartPoint;
    /// <summary>
    /// Cached in Wake from the chain's children; shifting their connectedAnchor x is what lengthens
    /// or shortens the chain.
    /// </summary>
    private HingeJoint2D[] hingeJoints;
    /// <summary>
    /// How far the claw is lowered: 0 when raised, and OnStartCatch stops lowering once it reaches
    /// 5.
    /// </summary>
    private float disY;

    public bool StartCatch= false;
    /// <summary>
    /// Holds the current phase method; Update calls it only while StartCatch is true.
    /// </summary>
    private OnCatchEvent onCatchEvent;
    private delegate void OnCatchEvent();

    public Transform _DollsPool;
    public GameObject _DollCopy;
    /// <summary>
    /// Pool of every doll object this machine has created, active or not.
    /// </summary>
    private List<DollInst> _dolls = new List<DollInst>();

    public Transform _ClawPool;

    /// <summary>
    /// Doll templates keyed by child name under "DollPrefab"; GetDollSprite clones from here.
    /// </summary>
    public Dictionary<string, GameObject> MainSprites = new Dictionary<string, GameObject>();

    public float Speed = 1f;//角色的速度
    public float Str = 1f;//角色的強度
    public int Luk = 1;//幸運
    public int Wet = 1;//重量,能抓幾個

    /// <summary>
    /// Dolls held by the claw during the current catch.
    /// </summary>
    private List<DollInst> cacheDoll = new List<DollInst>();

    /// <summary>
    /// Sums movement per frame, not seconds, and sets how often held dolls are rolled for a drop.
    /// </summary>
    private float checkRateTimer = 0f;

    public Camera _Cam;

    //検知加速作弊
    private DateTime CheckSpeedHack;

    /// <summary>
    /// Must run before Enter or any catch, because it sets Inst and caches the joints, pools and
    /// templates. The template parent is hidden so its children never show in the scene.
    /// </summary>
    public void Wake()
    {
        Inst = this;
        hingeJoints = chain.GetComponentsInChildren<HingeJoint2D>();
        _DollsPool = transform.Find("Dolls");
        _ClawPool = transform.Find("Claws");

        Transform DollSprite = transform.Find("DollPrefab");
        for (int i = 0; i < DollSprite.childCount; i++)
        {
            Transform cho = DollSprite.GetChild(i);
            MainSprites.Add(cho.name, cho.gameObject);
        }
        DollSprite.SetActive(false);
        
    }

    void Update() {
        if (StartCatch)
        {
            onCatchEvent();
        }
        // The claw body eases toward the last chain link each frame, so it trails the chain. A
        // higher Speed raises the Lerp factor.
        _MainCrow.position = Vector3.Lerp(_MainCrow.position, chain.transform.GetChild(chain.transform.childCount - 1).position, GameMain.CacheDeltaTime * 30f * Speed);
        if (Input.GetKeyDown("q")) {
            print(_Cam.aspect);
        }
    }

    public void Enter(int sLv) {
        StageID = sLv;
        var sdata = GameMain.Inst.GetStageSaveData(sLv);
        if (sdata.dolls.Length <= 0) {
            NewCreateDolls((ushort)sLv);
        }
        else
        {
            LoadDolls((ushort)sLv);
        }

        LoadEquipClaw();

        // Picks the orthographic size from the screen shape: aspect 0.5 gives 3.3, that one exact
        // width/height ratio gives 3.6, and any other shape gives 3.
        if (_Cam.aspect == 0.5f) {
            _Cam.orthographicSize = 3.3f;
            print("--9:18--");
        }
        else if (Screen.width / (double)Screen.height == 0.4618226600985222) {
            print("--1125:2436--");
            _Cam.orthographicSize = 3.6f;
        }
        else {
            print("--9:16--");
            _Cam.orthographicSize = 3f;
        }
        
    }




    /// <summary>
    /// Saved arrays are parallel by index. A saved coordinate of exactly 0 on either axis counts as
    /// no saved position, and such a doll is placed at random inside PosGroup.
    /// </summary>
    public void LoadDolls(ushort slv) {
        var sdata = GameMain.Inst.GetStageSaveData(slv);
        for (int i = 0; i < sdata.dolls.Length; i++) {
            DollInst newDoll = GetNewDoll();
            newDoll.Init(sdata.dolls[i]);
            if (sdata.posX[i] == 0 || sdata.posY[i] == 0)
            {
                newDoll.transform.position = RanPosition();
            }
            else
            {
                newDoll.SetPos(sdata.posX[i], sdata.posY[i], sdata.RotZ[i]);
            }

        }
    }


    /// <summary>
    /// Resets the stage's save entry, spawns its dolls, writes their new positions back and
    /// persists the whole save.
    /// </summary>
    public void NewCreateDolls(ushort lv) {
        var sdata = GameMain.Inst.GetStageSaveData(lv);
        sdata.Init(lv);
        LoadDolls(lv);
        Inst.SaveStageInfos();
        GameMain.Inst.Save();
    }

    /// <summary>
    /// Weighted pick over Rate1. With rates 3 and 1 the sum is 4 and the roll is 0..3: rolls 0–2
    /// return 0, and roll 3 returns 1. An empty list or all-zero rates gives -1.
    /// </summary>
    public int RandDollndex(List<StageData> lists) {
        int sum = 0;
        for (int i = 0; i < lists.Count; i++) {
            sum += lists[i].Rate1;
        }

        int randValue = UnityEngine.Random.Range(0, sum);
        int sumT = 0;
        int index = -1;
        for (int i = 0; i < lists.Count; i++) {
            sumT += lists[i].Rate1;
            if (sumT > randValue) {
                index = i;
                break;
            }

        }
        return index;
    }

    /// <summary>
    /// Reuses the first inactive pooled doll. Only when none is free does it create one, parent it
    /// to the pool at 0.4 scale and Wake it before activating it.
    /// </summary>
    public DollInst GetNewDoll() {
        for (int i = 0; i < _dolls.Count; i++) {
            if (!_dolls[i].IsActive) {
                _dolls[i].SetActive(true);
                return _dolls[i];
            }
        }
        DollInst newDoll = Instantiate(_DollCopy).GetComponent<DollInst>();
        newDoll.transform.parent = _DollsPool;
        newDoll.transform.localScale = Vector3.one * 0.4f;
        _dolls.Add(newDoll);
        newDoll.Wake();
        newDoll.SetActive(true);

        return newDoll;
        
    }

    /// <summary>
    /// Lowers 3 units per second, so a full drop from 0 to 5 takes about 1.7 s. On reaching 5 it
    /// closes the claw, switches to raising and tests which dolls are caught.
    /// </summary>
    private void OnStartCatch() {
        if (disY >= 5)
        {
            CloseCrow();
            onCatchEvent = OnRevertCatch;
            CheckDollsInRange();
        }
        else
        {
            disY += GameMain.CacheDeltaTime * 3;
        }
        for (int i = 0; i < hingeJoints.Length; i++)
        {
            // Every joint gets the same anchor, 0.525 plus the current drop.
            hingeJoints[i].connectedAnchor = new Vector2(0.525f + disY, 0);
        }
    }

    //中斷抓取
    public void InterrupCrow() {
        // Skips the rest of the descent and goes straight to the close-and-raise step at the
        // current depth.
        CloseCrow();
        onCatchEvent = OnRevertCatch;
        CheckDollsInRange();
    }

    /// <summary>
    /// Raises 2 units per second. At 0 it resets the timer and hands over to OnCatchBack.
    /// </summary>
    private void OnRevertCatch() {
        var dd = GameMain.CacheDeltaTime * 2f;
        disY -= dd;
        if (disY <= 0)
        {
            disY = 0f;
            checkRateTimer = 0f;
            onCatchEvent = OnCatchBack;
        }
        for (int i = 0; i < hingeJoints.Length; i++)
        {
            hingeJoints[i].connectedAnchor = new Vector2(0.525f + disY, 0); 
        }

        checkRateTimer += dd;
        // The timer grows by the raise distance, so each held doll is rolled once per 2 units,
        // about once a second. A full raise from 5 gives two rolls.
        if (checkRateTimer > 2f)
        {
            checkRateTimer = 0;
            // Iterates backwards because UnCatch removes dolls from cacheDoll.
            for (int i = cacheDoll.Count - 1; i >= 0; i--)
            {
                var doll = cacheDoll[i];
                if (CheckRate(doll.Weight))
                {
                    // A doll drops when the rate roll passes and the luck roll fails. A passed
                    // luck roll only shows a hint at the claw's screen position.
                    if (!CheckLuk(Luk))
                    {
                        UnCatch(doll);
                    }
                    else
                    {
                        UI_Stage.Inst.ShowHint(_Cam.WorldToScreenPoint(_MainCrow.position));
                    }
                }
            }
        }

    }

    /// <summary>
    /// Moves the base by -2·Speed per second, through MoveCrow's clamp, until its x is within 0.1
    /// of StartPoint. A drop roll happens every 1 unit of travel.
    /// </summary>
    private void OnCatchBack() {
        float dis;
        var curPos = _crowBase.position;
        dis = Mathf.Abs(curPos.x - StartPoint.position.x);
        if (dis > 0.1f)
        {
            var dd = 2f * GameMain.CacheDeltaTime* Speed;
            MoveCrow(-dd);

            checkRateTimer += dd;
            if (checkRateTimer>1f)
            {
                checkRateTimer = 0;
                for (int i = cacheDoll.Count - 1; i >= 0; i--)
                {
                    var doll = cacheDoll[i];
                    if (CheckRate(doll.Weight))
                    {
                        if (!CheckLuk(Luk))
                        {
                            UnCatch(doll);
                        }
                        else
                        {
                            UI_Stage.Inst.ShowHint(_Cam.WorldToScreenPoint(_MainCrow.position));
                        }
                    }
                }
            }

        }
        else
        {
            // On arrival the catch ends: the claw returns to neutral, every held doll is handed
            // back to the pool as released, and the state is cleared for the next catch.
            StartCatch = false;
            ReleaseCrow();
            print("Catch Finished!");
            for (int i = 0; i < cacheDoll.Count; i++)
            {
                cacheDoll[i].SetParent(_DollsPool);
                cacheDoll[i].SetRelease();
            }
            cacheDoll.Clear();
            checkRateTimer = 0f;
        }
       
    }

    /// <summary>
    /// Checks active dolls nearest-first.
    /// </summary>
    public void CheckDollsInRange()
    {
        var cTimePass = DateTime.Now - CheckSpeedHack;
        var mSec = cTimePass.TotalMilliseconds;
        var pos = _MainCrow.position;
        List<DollInst> sorted = _dolls.Where(i => i.IsActive).OrderBy(k => k.GetDis(pos)).ToList();
        // If 500 ms or less have passed since GoStartCatch, it sends the request and returns with
        // nothing caught, though the claw still rises.
        if (mSec <= 500)
        {
            print("--");
            CorutineInstance.Inst.SendSpeedHackRequest();
            return;
        }
       
        // Catches up to Wet dolls in reach. With Wet 2 the first hit raises the count to 2, and
        // the second hit stops the loop. A Wet of 1 or less still catches one doll.
        int currentWet = 1;
        for (int i = 0; i < sorted.Count; i++)
        {
            if (sorted[i].CheckDis(pos))
            {
                print("中");
                SetCatch(sorted[i]);
                if (currentWet >= Wet)
                {
                    break;
                }
                else
                {
                    currentWet++;
                }
            }
        }
    }

    /// <summary>
    /// Local x is clamped to [-1, 1.5] and y and z are reset to 0. _Base then copies the resulting
    /// world position.
    /// </summary>
    public void MoveCrow(float x) {
        var nX = _crowBase.localPosition.x + x;
        float fix = Mathf.Clamp(nX, -1f, 1.5f);
        _crowBase.localPosition = new Vector3(fix, 0f, 0f);
        _Base.position = _crowBase.position;
    }

    /// <summary>
    /// The L and R tweens on the equipped claw (child 0 of "Inst") rotate to ±40°.
    /// </summary>
    public void CloseCrow() {

        TweenRotation LTR = _MainCrow.Find("Inst").GetChild(0).Find("L").GetComponent<TweenRotation>();
        TweenRotation RTR = _MainCrow.Find("Inst").GetChild(0).Find("R").GetComponent<TweenRotation>();
        
        RotateCrowTo(RTR, new Vector3(0f, 0f, 40f));
        RotateCrowTo(LTR, new Vector3(0f, 0f, -40f));
    }

    /// <summary>
    /// Opens to ∓30°, the reverse of CloseCrow's direction.
    /// </summary>
    public void OpenCrow() {

        TweenRotation LTR = _MainCrow.Find("Inst").GetChild(0).Find("L").GetComponent<TweenRotation>();
        TweenRotation RTR = _MainCrow.Find("Inst").GetChild(0).Find("R").GetComponent<TweenRotation>();
        
        RotateCrowTo(RTR, new Vector3(0f, 0f, -30f));
        RotateCrowTo(LTR, new Vector3(0f, 0f, 30f));
    }

    /// <summary>
    /// Returns both claw halves to 0° and resets the stage UI.
    /// </summary>
    public void ReleaseCrow() {
        
        TweenRotation LTR = _MainCrow.Find("Inst").GetChild(0).Find("L").GetComponent<TweenRotation>();
        TweenRotation RTR = _MainCrow.Find("Inst").GetChild(0).Find("R").GetComponent<TweenRotation>();
       
        RotateCrowTo(RTR, Vector3.zero);
        RotateCrowTo(LTR, Vector3.zero);
        UI_Stage.Inst.ResetToBegin();
    }


    /// <summary>
    /// Each tween starts from the previous target angle, not the current one, then restarts
    /// forward.
    /// </summary>
    private void RotateCrowTo(TweenRotation tr, Vector3 to) {
        tr.from = tr.to;
        tr.to = to;
        tr.ResetToBeginning();
        tr.PlayForward();
    }
    
    public void SetActive(bool value) {
        gameObject.SetActive(value);
    }

    public void ReActive() {
        SetActive(true);
    }

    /// <summary>
    /// The start time is recorded even if a catch is already running. Stats and UI refresh on every
    /// call, but a new descent starts only when idle.
    /// </summary>
    public void GoStartCatch() {
        CheckSpeedHack = DateTime.Now;
        LoadValues();
        UI_Stage.Inst.UpdatePlayerInfo();
        if (!StartCatch) {
            OpenCrow();
            onCatchEvent = OnStartCatch;
            StartCatch = true;
        }
    }

    public void LoadValues() {
        var equipID = GameMain.Inst.GetEquipID(0);
        // Without an equipped claw in the bag the default claw's values apply, as in LoadEquipClaw.
        var mclaw = (equipID == 0 || !GameMain.Inst.ItemPack.ContainsKey(equipID)) ? DataTableManager.GetItemData(3001) : GameMain.Inst.ItemPack[equipID].iData;
        // Spd is a percentage: 150 gives Speed 1.5. The claw's Weight is truncated into how many
        // dolls one catch may hold.
        Speed = mclaw.Spd / 100f;
        Str = GameMain.Inst.GetStr();
        Luk = GameMain.Inst.GetLuk();
        Wet = (int)mclaw.Weight;
    }

    public void SetCatch(DollInst doll) {
        // Parenting the doll to the claw makes it follow the claw's motion.
        doll.SetParent(_MainCrow);
        doll.SetCatch();
        cacheDoll.Add(doll);

    }

    public void UnCatch(DollInst doll) {
        doll.SetParent(_DollsPool);
        doll.SetRelease();
        cacheDoll.Remove(doll);
    }

    /// <summary>
    /// The bounds come from the L and R children (x) and the D and U children (y) under PosGroup,
    /// with z fixed at 0.
    /// </summary>
    private Vector3 RanPosition() {
        Transform PosGroup = transform.Find("PosGroup");
        float rand_X = UnityEngine.Random.Range(PosGroup.Find("L").position.x, PosGroup.Find("R").position.x);
        float rand_Y = UnityEngine.Random.Range(PosGroup.Find("D").position.y, PosGroup.Find("U").position.y);
        return new Vector3(rand_X, rand_Y, 0);
    }

    
    /// <summary>
    /// Returns a new clone each call. An unknown name logs an error and returns null.
    /// </summary>
    public GameObject GetDollSprite(string dName) {
        if (MainSprites.ContainsKey(dName))
        {
            var s =Instantiate(MainSprites[dName]);
            return s;
        }
        Debug.LogError("Sprite不存在:" + dName);
        return null;
    }
    
    public void Close()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Removes the doll from the pool for good, not just deactivating it.
    /// </summary>
    public void RemoveDoll(DollInst inst) {
        _dolls.Remove(inst);
        Destroy(inst.gameObject);
    }

    public void RemoveDollAll()
    {
        for (int i = 0; i < _dolls.Count; i++)
        {
            Destroy(_dolls[i].gameObject);
        }
        _dolls.Clear();
    }

    /// <summary>
    /// Rebuilds the stage's four parallel arrays from scratch, one slot per pooled doll, storing
    /// ID, world x/y and local z rotation.
    /// </summary>
    public void SaveStageInfos()
    {
        GameMain.Inst.StageSaves[StageID].dolls = new ushort[_dolls.Count];
        GameMain.Inst.StageSaves[StageID].posX = new float[_dolls.Count];
        GameMain.Inst.StageSaves[StageID].posY = new float[_dolls.Count];
        GameMain.Inst.StageSaves[StageID].RotZ = new float[_dolls.Count];
        for (int i = 0; i < _dolls.Count; i++)
        {
            GameMain.Inst.StageSaves[StageID].dolls[i] = _dolls[i].ID;
            GameMain.Inst.StageSaves[StageID].posX[i] = _dolls[i].transform.position.x;
            GameMain.Inst.StageSaves[StageID].posY[i] = _dolls[i].transform.position.y;
            GameMain.Inst.StageSaves[StageID].RotZ[i] = _dolls[i].transform.localEulerAngles.z;
        }
    }

    /// <summary>
    /// When no dolls remain the stage is cleared: it refills, counts the clear, hides the machine
    /// and awards experience. For example, Reward 100 at ExpRate 1.5 gives round(150) = 150.
    /// Closing the hint calls ReActive to show the machine again.
    /// </summary>
    public void CheckStage()
    {

        if (_dolls.Count <= 0)
        {
            NewCreateDolls((ushort)StageID);
            GameMain.Inst.GetStageSaveData(StageID).clearTimes += 1;
            SetActive(false);
            var getExp = UI_Stage.Inst.sDataList[0].Reward;
            var real_exp = Mathf.RoundToInt((getExp * (GameMain.Inst.ExpRate)));
            GameMain.saveData.ComputerLv(real_exp);
            UI_Common.Inst.ShowCommonHint(DataTableManager.GetTableString(2031) + real_exp, ReActive);
            UI_Stage.Inst.UpdateStatus();
        }

    }

    /// <summary>
    /// Equip slot 0 falls back to item 3001 when the slot is empty or the item is not in the bag.
    /// </summary>
    public void LoadEquipClaw()
    {
        var equipID = GameMain.Inst.GetEquipID(0);
        if (equipID ==0 || !GameMain.Inst.ItemPack.ContainsKey(equipID))
        {
            SetEquipClaw(DataTableManager.GetItemData(3001));
        }
         else
        {
            SetEquipClaw(GameMain.Inst.ItemPack[equipID].iData);
        }
    }

    /// <summary>
    /// Any claw already under "Inst" is destroyed and replaced by a fresh copy of the item's art.
    /// </summary>
    public void SetEquipClaw(ItemData idata) {
        var clawInst = GetClawInst(idata.Art);
        Transform parent = _MainCrow.Find("Inst");
        if (parent.childCount >0)
        {
            Destroy(parent.GetChild(0).gameObject);
        }
        clawInst.parent = parent;
        clawInst.ResetLocalPos();
    }

    public Transform GetClawInst(string c_name)
    {
        // Clones the template named c_name from the Claws pool, leaving the template in place.
        GameObject pool_claw = Instantiate(_ClawPool.Find(c_name).gameObject);
        return pool_claw.transform;
    }

    /// <summary>
    /// Logs a warning for each item whose Art has no doll template.
    /// </summary>
    public void CheckAllDollInst()
    {
        Debug.LogWarning("---CheckAllDollInst---");
        List<ItemData> lis = DataTableManager.GetIllasItem();
        for (int i = 0; i < lis.Count; i++)
        {
            if (!MainSprites.ContainsKey(lis[i].Art))
            {
                Debug.LogWarning("沒有怪物:" + lis[i].Art);
            };
        }
    }

    /// <summary>
    /// Returns true when a roll r in 0..1000 is at least rate = 1000/weight·Str. With weight 50 and
    /// Str 1 the rate is 20, so 981 of 1001 rolls pass. The 960 cap keeps at least 41 rolls
    /// passing. Weight 0 never passes.
    /// </summary>
    public bool CheckRate(int weight)
    {
        if (weight == 0)
        {
            return false;
        }
        var rate = (1000f / weight) * Str;
        rate = Mathf.Min(960f, rate);//最小機率4%
        var r = UnityEngine.Random.Range(0, (1000 + 1));
        print("Check catch  - r=" + r + "  rate=" + rate);
        return r >= rate ;
    }

    /// <summary>
    /// Returns true when a roll in 0..699 is at most luk, with luk capped at 500. Luk 1 passes on 2
    /// of 700 rolls, and luk 500 on 501. Luk 0 never passes.
    /// </summary>
    public bool CheckLuk(int luk)
    {
        if (luk == 0)
        {
            return false;
        }
        luk = Mathf.Min(500, luk);
        var r = UnityEngine.Random.Range(0, (700));
        return r <= luk;
    }
}
