/*
 * Drives one stage-level entry in the stage list. Init fills the label, lock, badges and a doll
 * picture from that level's StageSave. IsClickInRange does the hit test, and GoStage opens the
 * stage UI unless the entry is locked.
 */
using UnityEngine;
using System.Collections.Generic;

public class StagePanel_Items : MonoBehaviour
{

    public UISprite _pic;
    public UILabel _label;
    public GameObject _lock;
    public GameObject _new;
	public GameObject _newText;
    public List<StageData> stageDatas;
    public ushort StageLv;


    public void Init(List<StageData> sData)
    {
        stageDatas = sData;
        // The level comes from the first row, so sData must not be empty.
        StageLv = sData[0].Lv;
        _label.text = "Lv." + StageLv;
		// The entry is locked while the player level is below the stage level.
		_lock.SetActive(GameMain.saveData.Lv<StageLv);
        _pic.spriteName = string.Empty;

        base.gameObject.SetActive(true);
		StageSave stageSave = GameMain.Inst.GetStageSaveData(StageLv);
		// The reward badge shows when the stage was cleared at least once, has a clear item and
		// that item is not collected yet; it is set before the expiry reroll.
		_new.SetActive(!stageSave.IsGet && sData[0].ClearItem != 0 && stageSave.clearTimes > 0);
        // An expired stage gets its new dolls before the new-doll badge reads them.
        if (stageSave.CheckExpire())
            stageSave.Init(StageLv);
		List<ushort> appearIllas = stageSave.GetAppearDolls ();
		bool newIllas = false;
		// Any appearing doll missing from IllasRecord counts as a new doll.
		for (int i = 0; i < appearIllas.Count; i++) {
			if (!GameMain.Inst.IllasRecord.ContainsKey (appearIllas[i])) {
				newIllas = true;
				break;
			}
		}
		// The new-doll text stays hidden while the entry is locked.
		_newText.SetActive ( GameMain.saveData.Lv < StageLv ? false : newIllas);
        List<ushort> dolls = stageSave.GetAppearDolls();
        if (dolls.Count > 0)
        {
            // Picks a random appearing doll's art on each Init; with no dolls the sprite stays
            // empty.
            ItemData idata = DataTableManager.GetItemData(dolls[UnityEngine.Random.Range(0, dolls.Count)]);
            _pic.spriteName = idata.Art;
        }
    }
	public bool IsClickInRange(Vector3 pos)
    {
        float disX, disY;
        Vector3 posA = transform.position;
        disX = Mathf.Abs(posA.x - pos.x);
        disY = Mathf.Abs(transform.position.y - pos.y);
        // Square hit box of 0.13 world units around the entry, strict on x and inclusive on y.
        return (disX < 0.13f && disY <= 0.13f);
    }

	public bool GoStage()
    {
        if (_lock.activeSelf)
        {
            UI_Common.Inst.ShowCommonHint("你還不夠格呢ZZZ");
			return false;
        }
        
        GameMain.Inst.LoadUIPrefab(UIMember.UI_Stage);
        GameMain.Inst.ShowUISingle(UIMember.UI_Stage, true);
        UI_Stage.Inst.Enter(stageDatas);
		return true;
    }
	public bool CheckCondicion(int lv)
	{
		// True only for a locked entry that level lv would unlock.
		if (_lock.activeSelf && lv >= StageLv)
			return true;
		return false;
	}
}
