/*
 * Shows the player status screen on two pages that ClickRecordBt switches between. Page 0 lists
 * the equipment slots and the selectable faces, which Awake builds from effect group 52. Page 1
 * shows seven completion ratios and their plain average. ClickEquip hides this screen and opens
 * UI_Items filtered by slot kind, and CloseItem brings the screen back and redraws the slots.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_Status : MonoBehaviour
{
	public static UI_Status Inst;
	public Transform[] _Equips;
	public UIGrid _faceGrid;
	public Transform _FacePanel;
	public Transform _EquipPanel;
	public Transform _RecoedPanel;


	/// <summary>
	/// Starts with the grid's first child as its template. CommonInitSize gets fs.Count, and the
	/// loop then indexes the list up to fs.Count.
	/// </summary>
	public List<FaceItems> faceItems = new List<FaceItems> ();
	/// <summary>
	/// 0 shows the equipment and face panels, 1 shows the record panel. Only ClickRecordBt changes
	/// it.
	/// </summary>
	int page;
	#region INIT
	// Use this for initialization
	void Awake ()
	{
		Inst = this;//faceItem
		faceItems.Add (_faceGrid.transform.GetChild (0).GetComponent<FaceItems> ());

		List<EffectData> fs = DataTableManager.GetEffectGroup (52);
		CommonFunction.CommonInitSize<FaceItems> (fs.Count, faceItems, _faceGrid);

		for (int i = 0; i < fs.Count; i++) {
			faceItems [i].Init (fs [i]);
		}
		_faceGrid.Reposition ();

		TransformUtil.SetNGUILabel (transform.Find ("Bt/Text"), 2144);
	}

	void Update ()
	{
	}
	#endregion
	public void Enter ()
	{
		UI_Common.Inst.SetMenuActive (false);
		gameObject.SetActive (true);
		UI_Main.Inst.PlayInfoAWhile (0.0f);

		TransformUtil.SetNGUILabel (transform.Find ("Panel/Title/Text"), 2047);

		if (page == 0) {
			InitEquips ();
			// A zero face id is replaced by a fixed default before the face items check their lock
			// and mask state.
			if (GameMain.saveData.Face_id == 0)
				GameMain.saveData.Face_id = 5001;

			for (int i = 0; i < faceItems.Count; i++) {
				faceItems [i].CheckLock ();
				faceItems [i].CheckMask ();
			}
			TransformUtil.SetNGUILabel (transform.Find ("FacePanel/Title/Text"), 2126);

			TransformUtil.SetActive (_FacePanel, true);
			TransformUtil.SetActive (_EquipPanel, true);
			TransformUtil.SetActive (_RecoedPanel, false);
		} else {
			TransformUtil.SetActive (_FacePanel, false);
			TransformUtil.SetActive (_EquipPanel, false);
			TransformUtil.SetActive (_RecoedPanel, true);
			InitRecord ();
		}
	}

	public void Close ()
	{
		gameObject.SetActive (false);
		UI_Common.Inst.SetMenuActive (true);
	}

	#region Equip
	/// <summary>
	/// Clicks the equip.
	/// </summary>
	/// <param name="bt">Bt.</param>
	public void ClickEquip (GameObject bt)
	{
		GameMain.Inst.ShowUISingle (UIMember.UI_Items, false);
		// The button's name must parse as a byte, and the kind is that number plus one, so a
		// button named "0" opens kind 1. A non-numeric name throws.
		byte eType = (byte)(byte.Parse (bt.name) + 1);
		UI_Items.Inst.ShowItemWithKind (eType);
		UI_Items.Inst.onItemClose = CloseItem;
		gameObject.SetActive (false);
	}

	void CloseItem ()
	{
		gameObject.SetActive (true);
		UI_Common.Inst.SetMenuActive (false);
		InitEquips ();
	}

	public void InitEquips ()
	{
		string[] title = { DataTableManager.GetTableString (2039), DataTableManager.GetTableString (2059), DataTableManager.GetTableString (2060), DataTableManager.GetTableString (2041) };
		// Slot i shows equipment type type[i], so slots 2 and 3 show types 3 and 2. The title
		// array follows slot order, and _Equips must hold at most four slots.
		int[] type = { 0, 1, 3, 2 };

		for (int i = 0; i < _Equips.Length; i++) {
			int itemid = GameMain.Inst.GetEquipID (type [i]);
			_Equips [i].Find ("Title").GetComponent<UILabel> ().text = title [i];
			// Item id 0 means an empty slot. An id missing from ItemPack is only logged, and that
			// slot keeps what it showed before.
			if (itemid == 0)  {
				_Equips [i].Find ("Pic").GetComponent<UISprite> ().spriteName = "";
				_Equips [i].Find ("Name").GetComponent<UILabel> ().text = DataTableManager.GetTableString (2038);
				_Equips [i].Find ("En").GetComponent<UILabel> ().text = "";
			} else if (GameMain.Inst.ItemPack.ContainsKey (itemid)) {
				ItemUnit itm = GameMain.Inst.ItemPack [itemid];
				_Equips [i].Find ("Pic").GetComponent<UISprite> ().spriteName = itm.Art;
				_Equips [i].Find ("Name").GetComponent<UILabel> ().text = itm.Name;
				_Equips [i].Find ("En").GetComponent<UILabel> ().text = itm.EnhanceStr;
			} else
				print (i + "/裝備有誤 id:" + itemid);
		}
	}
	#endregion
	public void ClickFacePanel ()
	{
		Vector3 p = GameMain.GetUICamClickPos ();
		for (int i = 0; i < faceItems.Count; i++) {
			// The first face item whose range contains the click handles it. The loop stops there,
			// so overlapping items never both fire.
			if (faceItems [i].IsInClickRange (p)) {
				print (faceItems [i]._face.spriteName);
				faceItems [i].OnClickCheck ();
				break;
			}
		}
	}

	public void ClickRecordBt ()
	{
		if (page == 0) {
			TransformUtil.SetNGUILabel (transform.Find ("Bt/Text"), 2145);
			page = 1;
		} else {
			page = 0;
			TransformUtil.SetNGUILabel (transform.Find ("Bt/Text"), 2144);
		}
		TransformUtil.PlayerTweenScale (transform.Find ("Bt"));
		// Enter redraws the page that was just chosen.
		Enter ();
	}

	#region Recoed
	void InitRecord ()
	{

		Transform gird = _RecoedPanel.Find ("Grid");

		#region illas
		int max = DataTableManager.GetIllasItem ().Count;
		// Example: 20 recorded out of 50 gives 0.4, shown as "40.00%".
		float value = 1.0f / max * GameMain.Inst.IllasRecord.Count;
		TransformUtil.SetNGUILabel (gird.GetChild (0).Find ("Label"), 2138);
		gird.GetChild (0).Find ("Percent").GetComponent<UILabel> ().text = (value * 100).ToString ("0.00") + "%";
		gird.GetChild (0).Find ("Progress").GetComponent<UISprite> ().fillAmount = value;
		#endregion
		#region machine
		int max_equip = DataTableManager.GetEquipsItem ().Count;
		float value_equip = 1.0f / (max_equip) * GameMain.Inst.EquipsRecord.Count;
		TransformUtil.SetNGUILabel (gird.GetChild (1).Find ("Label"), 2139);
		gird.GetChild (1).Find ("Percent").GetComponent<UILabel> ().text = (value_equip * 100).ToString ("0.00") + "%";
		gird.GetChild (1).Find ("Progress").GetComponent<UISprite> ().fillAmount = value_equip;
		#endregion
		#region NPC
		// NPCs with v1 > 0 count against a fixed total of 10, so this ratio is not clamped and can
		// pass 1. n_value counts those that also have v2 == 2.
		int maxNpc = 10;
		int value_npc = 0;
		int n_value = 0;
		foreach (EffectValues item in GameMain.Inst.NpcLv.Values) {
			if (item.v1 > 0) {
				value_npc++;
				if (item.v2 == 2)
					n_value++;
			}
		}
		TransformUtil.SetNGUILabel (gird.GetChild (2).Find ("Label"), 2140);
		UILabel npcPercent = gird.GetChild (2).Find ("Percent").GetComponent<UILabel> ();
		float valueNpc = (1.0f / maxNpc * value_npc);
		npcPercent.text = ((valueNpc) * 100).ToString ("0.00") + "%";
		gird.GetChild (2).Find ("Progress").GetComponent<UISprite> ().fillAmount = valueNpc;
		#endregion

		#region player lv
		int maxPlayerLv = 100;
		float valuePLv = 1.0f / maxPlayerLv * GameMain.saveData.Lv;
		// Clamped, so level 120 still shows 100.00%.
		valuePLv = Mathf.Min (valuePLv, 1.0f);
		TransformUtil.SetNGUILabel (gird.GetChild (3).Find ("Label"), 2141);
		UILabel plv = gird.GetChild (3).Find ("Percent").GetComponent<UILabel> ();
		plv.text = ((valuePLv) * 100).ToString ("0.00") + "%";
		gird.GetChild (3).Find ("Progress").GetComponent<UISprite> ().fillAmount = valuePLv;
		#endregion

		#region creare mode
		// Cleared stages divided by the number of entries ParseStageDataGorup returns.
		float valueMode = 1.0f / DataTableManager.ParseStageDataGorup ().Count * GameMain.Inst.GetClearStage ();
		TransformUtil.SetNGUILabel (gird.GetChild (4).Find ("Label"), 2142);
		UILabel mode = gird.GetChild (4).Find ("Percent").GetComponent<UILabel> ();
		mode.text = ((valueMode) * 100).ToString ("0.00") + "%";
		gird.GetChild (4).Find ("Progress").GetComponent<UISprite> ().fillAmount = valueMode;
		#endregion
		#region tag
		List<EffectData> ts = DataTableManager.GetEffectGroup (53);
		int t_value = 0;
		// Counts the tags from group 53 whose conditions are currently met, using the same test as
		// the tag screen.
		for (int i = 0; i < ts.Count; i++) {
			if (UI_TagManager.CheckTagCondictions (ts [i]))
				t_value++;
		}
		float valueTag = 1.0f / ts.Count * t_value;
		TransformUtil.SetNGUILabel (gird.GetChild (5).Find ("Label"), 2143);
		UILabel tag = gird.GetChild (5).Find ("Percent").GetComponent<UILabel> ();
		tag.text = ((valueTag) * 100).ToString ("0.00") + "%";
		gird.GetChild (5).Find ("Progress").GetComponent<UISprite> ().fillAmount = valueTag;
		#endregion
		#region N role
		// Each counted NPC adds one ninth, so 9 of them give about 100%.
		float valueNNpc = (0.11111111f * n_value);
		TransformUtil.SetNGUILabel (gird.GetChild (6).Find ("Label"), 2168);
		UILabel nrole = gird.GetChild (6).Find ("Percent").GetComponent<UILabel> ();
		nrole.text = ((valueNNpc) * 100).ToString ("0.00") + "%";
		gird.GetChild (6).Find ("Progress").GetComponent<UISprite> ().fillAmount = valueNNpc;
		#endregion

		string value10Rate = GameMain.Inst.GetEvaRateStr ();
		TransformUtil.SetNGUILabel (_RecoedPanel.Find ("Rate"), value10Rate);
		TransformUtil.SetNGUILabel (_RecoedPanel.Find ("Rate/Eff"), value10Rate);
		TransformUtil.PlayerAllTweener (_RecoedPanel.Find ("Rate/Eff"));
		TransformUtil.SetActive (_RecoedPanel.Find ("Rate/Eff"), true);

		// An unweighted mean of the seven ratios. For example, if six are 0.5 and one is 1.0, the
		// result is about 0.571, shown as 57.14.
		float totalPersent = (value + value_equip + valueNpc + valuePLv + valueMode + valueTag + valueNNpc) / 7.0f;
		_RecoedPanel.Find ("Text").GetComponent<UILabel> ().text = DataTableManager.GetTableString (2053).Replace ("%v", (totalPersent * 100).ToString ("0.00"));
		TransformUtil.SetNGUILabel (_RecoedPanel.Find ("Title/Text"), 2146);
	}
	#endregion
}
