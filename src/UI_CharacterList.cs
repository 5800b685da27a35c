/*
 * Shows the character list. Awake clones the first grid child until there is one row per ID in
 * cha_def and caches the rows in order. Enter colours each row by the NPC's met state and CG
 * unlock, and OnPanelClick finds the clicked row by height. ShowEventCG then opens the event CG
 * only for unlocked characters.
 */
using UnityEngine;
using System.Collections.Generic;


public class UI_CharacterList : MonoBehaviour {

	public static UI_CharacterList Inst;

	public UIGrid _Grid;

	//202~211
	public ushort[] cha_def = new ushort[]{ 202, 203,204,205,206,207,
		208,209,210,211 }; 
	/// <summary>
	/// pic and cha_Name line up with cha_def by index, ten entries each.
	/// </summary>
	string[] pic = new string[] { "otter", "sify", "Eli", "Bell",
		"poet", "agani", "atani", "Aji", "brown", "takit" };
	//19521~19530
	ushort[] cha_Name = new ushort[] { 19525, 19526, 19521, 19522,
		 19527, 19528, 19529, 19523, 19524, 19530 };

	List<Transform> _items = new List<Transform>();

	void Awake()
	{
		Inst = this;
		// Adds Length - 1 clones, so a grid that starts with one template child ends with ten
		// rows.
		int iCnt = cha_def.Length - 1;
		GameObject go = _Grid.transform.GetChild (0).gameObject;
		for (int i = 0; i < iCnt; i++)
			NGUITools.AddChild (_Grid.gameObject, go);
		for (int i = 0; i < _Grid.transform.childCount; i++) {
			_items.Add (_Grid.transform.GetChild(i));
		}
		_Grid.Reposition ();
	}

	void Update () {
		
	}

	public void Enter()
	{
		UI_Common.Inst.SetMenuActive (false);
		TransformUtil.SetNGUILabel (transform.Find ("Panel/Title/Text"), 2114);
		for (int i = 0; i < _items.Count; i++) {
			EffectValues val = GameMain.Inst.GetNpcLv(cha_def [i]);


			//黑白
			_items[i].Find("Pic").GetComponent<UISprite> ().color = GameMain.Inst.GetNpcLv(cha_def[i]).v1 <= 0 ? Color.black : Color.white;
			_items [i].Find ("Pic").GetComponent<UISprite> ().spriteName = pic [i];
			// An NPC with v1 at 0 or below is drawn with a black picture and a gray name.
			_items[i].Find("Content").GetComponent<UILabel> ().color = GameMain.Inst.GetNpcLv(cha_def[i]).v1 <= 0 ? Color.gray : Color.white;
			TransformUtil.SetNGUILabel (_items[i].Find ("Content"), DataTableManager.GetTableString(cha_Name[i]));
			_items [i].Find ("Cg").GetComponent<UISprite> ().spriteName = "cg_" + cha_def [i];
			// The lock shows and the CG is greyed unless v2 is 2.
			TransformUtil.SetActive (_items [i].Find ("Lock"), val.v2 != 2);
			_items [i].Find ("Cg").GetComponent<UISprite> ().color = val.v2 != 2 ? Color.gray : Color.white;

		}
	}

	public void Close()
	{
		UI_Common.Inst.SetMenuActive (true);
		gameObject.SetActive (false);
	}

	public void OnPanelClick()
	{
		float disY;
		Vector3 pos = GameMain.GetUICamClickPos ();
		disY = pos.y;
		for (int i = 0; i < _items.Count; i++) {
			// Matches rows by y alone within 0.1, and the first match wins.
			if (Mathf.Abs ( this._items[i].transform.position.y - disY) < 0.1f) {
				TransformUtil.PlayerTweenScale (_items[i]);
				ShowEventCG (cha_def [i]);
				break;
			}
		}
	}


	//跳出CG
	public void ShowEventCG(ushort id)
	{
		print ("Event ID:" + id);
		EffectValues val = GameMain.Inst.GetNpcLv (id);
		// Only v2 == 2 opens the event UI; otherwise hint 2161 shows.
		if (val.v2 == 2) {
			GameMain.Inst.LoadUIPrefab (UIMember.UI_Events);
			UI_Events.Inst.Show (id);
			UI_Events.Inst.onClose = CloseEvent;
		}
		else
			UI_Common.Inst.ShowFloatHint (2161);
	}


	void CloseEvent()
	{
		// Keeps the main menu hidden after the event closes, because the list is still open.
		UI_Common.Inst.SetMenuActive (false);
	}
}
