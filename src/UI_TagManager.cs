/*
 * Lists tags from effect group 53. Each one is enabled when CheckTagCondictions holds, and the
 * entry whose ID matches the saved Tag_id is moved under _Point. CheckTagCondictions chooses its
 * test by ParmB. CheckTagEnables unlocks the money-based tags, types 2 and 3, by setting their
 * save's v1 to 1, which is the value CheckTagCondictions reads for them. Both are static, so other
 * screens can test tags without this one being open.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UI_TagManager : MonoBehaviour
{
	public static UI_TagManager Inst;
	public UIGrid _grid;
	public List<TagItems> _items = new List<TagItems> ();
	public Transform _Point;
	#region INIT
	void Awake ()
	{
		Inst = this;
		// The grid's first child acts as the template for the list.
		_items.Add (_grid.transform.GetChild (0).GetComponent<TagItems> ());
	}

	// Update is called once per frame
	void Update ()
	{
	}
	#endregion

	public void Show ()
	{
		UI_Common.Inst.SetMenuActive (false);
		List<EffectData> dataList = DataTableManager.GetEffectGroup (53);
		CommonFunction.CommonInitSize<TagItems> (dataList.Count, _items, _grid);
		for (int i = 0; i < _items.Count; i++) {
			if (i < dataList.Count) {
				_items [i].Init (dataList [i]);
				_items [i].SetEnable (CheckTagCondictions (dataList [i]));
				if (dataList [i].ID == GameMain.saveData.Tag_id) {
					_items [i].SetAsParent (_Point);
				}
			} else {
				// Items beyond the data count are hidden rather than removed.
				_items [i].SetActive (false);
			}
		}
		_grid.Reposition ();

		TransformUtil.SetNGUILabel (transform.Find ("Panel/Title/Text"), 2127);
	}

	public void Close ()
	{
		gameObject.SetActive (false);
		UI_Common.Inst.SetMenuActive (true);
	}
		
	/// <summary>
	/// ParmC is cast to int and used as the threshold. Type 6 and any unknown ParmB return false.
	/// </summary>
	public static bool CheckTagCondictions (EffectData data)
	{
		//stage1=0,lv=1,get=2,pay=3,eq=4,npcLv=5,equip10=6
		if (data.ParmB == 0) {
			return true;
		} else if (data.ParmB == 1) {
			return GameMain.saveData.Lv >= (int)data.ParmC;
		} else if (data.ParmB == 2) {
			return GameMain.Inst.GetTagSaves (data.ID).v1 == 1;
		} else if (data.ParmB == 3) {
			return GameMain.Inst.GetTagSaves (data.ID).v1 == 1;
		} else if (data.ParmB == 4) {
			int value = GameMain.Inst.EquipsRecord.Values.Where (i => i.v1 >= 1).ToList ().Count;
			return value >= (int)data.ParmC;
		} else if (data.ParmB == 5) {
			int value = GameMain.Inst.NpcLv.Values.Where (i => i.v1 > 0).ToList ().Count;
			return value >= (int)data.ParmC;
		} else if (data.ParmB == 6) {
			return false;
		} else if (data.ParmB == 7) {
			return GameMain.Inst.GetNpcLv ((ushort)data.ParmC).v2 == 2;
		}		
		return false;
	}

	public string GetCheckTagCondictionsStr (EffectData data)
	{
		if (data.ParmB == 6) {
			// Type 6 text is filled from GetEvaRateStr(ParmC); every other type shows ParmC
			// formatted with digit grouping.
			return DataTableManager.GetTableString (data.Discript).Replace ("%v", GameMain.Inst.GetEvaRateStr (data.ParmC) + "");
		}
		return DataTableManager.GetTableString (data.Discript).Replace ("%v", data.ParmC.ToString ("N0") + "");
	}
	public void ClickPanel ()
	{
		float y = GameMain.GetUICamClickPos ().y;
		for (int i = 0; i < _items.Count; i++) {
			// Only active items are tested, and the first one whose range covers the click's y
			// handles it.
			if (_items [i].IsActive && _items [i].IsInRange (y)) {
				print (_items [i]._content.text);
				_items [i].CheckClickEvent ();
				break;
			}
		}
	}

	/// <summary>
	/// Returns true if any tag is newly unlocked in this call. Tags whose v1 is already non-zero
	/// are left as they are.
	/// </summary>
	public static bool CheckTagEnables ()
	{
		bool isGet = false;

		List<EffectData> dataList = DataTableManager.GetEffectGroup (53);
		for (int i = 0; i < dataList.Count; i++) {
			EffectData data = dataList [i];
			//0=無條件 1=等級 2=金錢歸0啟動 3=達到金額啟動
			if (data.ParmB == 2) {
				// Example: with money at 0 and v1 at 0, v1 becomes 1. A later call leaves it
				// alone, even after money rises.
				if (GameMain.saveData.Money == 0 && GameMain.Inst.GetTagSaves (data.ID).v1 == 0) {
					GameMain.Inst.GetTagSaves (data.ID).v1 = 1;
					isGet = true;
				}
			} else if (data.ParmB == 3) {
				// Example: with ParmC at 1000 and money at 1500, the tag unlocks. Dropping below
				// 1000 later does not lock it again.
				if (GameMain.saveData.Money >= data.ParmC && GameMain.Inst.GetTagSaves (data.ID).v1 == 0) {
					GameMain.Inst.GetTagSaves (data.ID).v1 = 1;
					isGet = true;
				}
			}
		}
		return isGet;
	}
}
