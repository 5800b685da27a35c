/*
 * Shows the ranking panel. ShowRank either fills pooled RankingItems rows from a JSON ranking or
 * shows a fallback text, and then fills the player's own row from save data. Awake seeds the pool
 * with the grid's first child, and OnPanelClick scales the first active row under the click
 * height.
 */
using System.Collections.Generic;
using UnityEngine;

public class UI_Town : MonoBehaviour {
    public static UI_Town Inst;
    public UIGrid _Grid;
    public RankingItems _Self;
    public List<RankingItems> rankItems = new List<RankingItems>();
    void Awake() {
        Inst = this;
        // The grid's first child becomes the first pooled row, and ShowRank resizes the pool from
        // there.
        rankItems.Add(_Grid.transform.GetChild(0).GetComponent<RankingItems>());
    }

    // Update is called once per frame
    void Update() {
    }

    public void Enter() {
        UI_Common.Inst.SetMenuActive(false);
        TransformUtil.SetNGUILabel(transform.Find("Rank/Title/Label"), 2082);
    }
    public void Close() {
        gameObject.SetActive(false);
        UI_Common.Inst.SetMenuActive(true);
    }

    public void ShowRank(string data) {
        UI_Common.Inst.SetMenuActive(false);
        TransformUtil.SetNGUILabel(transform.Find("Rank/Title/Label"), 2082);
        transform.Find("Rank/Scroll View").GetComponent<UIScrollView>().ResetPosition();
        TransformUtil.SetNGUILabel(transform.Find("Rank/Text"), 2087);
        int myNo = -1;
        // The literal response "7" is handled as having no ranking data: only the fallback text is
        // shown, and no JSON is parsed.
        if (data == "7") {
            TransformUtil.SetActive(transform.Find("Rank/Text"), true);
            TransformUtil.SetActive(transform.Find("Rank/Scroll View"), false);
        } else {
            TransformUtil.SetActive(transform.Find("Rank/Scroll View"), true);
            TransformUtil.SetActive(transform.Find("Rank/Text"), false);
            RankingInfo rankData = JsonUtility.FromJson<RankingInfo>(data);
            // The loops below index rankItems by list position, so this call must leave at least
            // list.Length rows.
            CommonFunction.CommonInitSize(rankData.RankList.Length, rankItems, _Grid);
            var list = rankData.RankList;

            // Every pooled row is hidden first, so rows beyond the new list length stay hidden.
            for (int i = 0; i < rankItems.Count; i++) {
                rankItems[i].SetActive(false);
            }
            if (list.Length == 0) {
                TransformUtil.SetActive(transform.Find("Rank/Text"), true);
                TransformUtil.SetActive(transform.Find("Rank/Scroll View"), false);
            } else {
                for (int i = 0; i < list.Length; i++) {
                    print(list[i].Uid + "  " + list[i].Name);
                    if (i < list.Length) {
                        rankItems[i].Init(list[i]);
                        rankItems[i].SetNo(i + 1);
                        // Rank numbers start at 1; for example, the player's UID at index 2 gives
                        // myNo 3, and myNo stays -1 if the player is not in the list.
                        if (list[i].Uid == GameMain.saveData.UID) {
                            myNo = i + 1;
                        }
                    }
                }
            }
            

        }

        _Grid.Reposition();

        RankingData self = new RankingData();
        self.Name = GameMain.saveData.PlayerName;
        self.Money = GameMain.saveData.Money;
        self.Lv = GameMain.saveData.Lv;

        // Equip slot indices map 0 to claw, 1 to head up, 3 to head down and 2 to cloth.
        self.EquipClaw = GameMain.Inst.GetEquipUnit(0).Id;
        self.EquipHead_Up = GameMain.Inst.GetEquipUnit(1).Id;
        self.EquipHead_Down = GameMain.Inst.GetEquipUnit(3).Id;
        self.EquipHead_Cloth = GameMain.Inst.GetEquipUnit(2).Id;

        self.Tag_id = (ushort)GameMain.saveData.Tag_id;
        self.Face_id = (ushort)GameMain.saveData.Face_id;

        // A listed player gets string 2149 followed by the rank number; otherwise string 2148 is
        // shown on its own.
        _Self._no.text = myNo != -1 ? DataTableManager.GetTableString(2149) + myNo : DataTableManager.GetTableString(2148);
        print(myNo + "@@");
        _Self.Init(self);
    }

    public void OnPanelClick() {
        float clickY = GameMain.GetUICamClickPos().y;
        // Rows are checked in order using only the click's Y position, and only the first active
        // row in range is scaled.
        for (int i = 0; i < rankItems.Count; i++) {
            if (rankItems[i].IsActive &&
                rankItems[i].IsInRange(clickY)) {
                TransformUtil.PlayerTweenScale(rankItems[i].transform);
                break;
            }
        }
    }
}
