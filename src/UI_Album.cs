/*
 * Shows the CG album. Enter pairs each ID in cha_def with the grid child at the same index;
 * entries with v2 == 2 show texture cg_ID and a date stamped on their first view, and others show
 * "? ? ?". CacheIsEnd is true only when every entry is unlocked, which ClickEnding requires. The
 * Ending entry appears once more than three are unlocked.
 */
using UnityEngine;

public class UI_Album : MonoBehaviour {

	public Transform _grid;

	/// <summary>
	/// Nine IDs, so _grid needs at least nine children; 208 is not listed here.
	/// </summary>
	public ushort[] cha_def = new ushort[] { 202, 203, 204, 205, 206,
		207, 209, 210, 211 };

	public static UI_Album Inst;

	public bool CacheIsEnd = true;

	void Awake()
	{
		Inst = this;
	}

	void Update () {
		
	}

	public void Enter()
	{
		UI_Common.Inst.SetMenuActive (false);
		gameObject.SetActive (true);
		TransformUtil.SetNGUILabel (transform.Find ("Panel/Title/Text"), 2167);

		int unlock = 0;
		CacheIsEnd = true;

		for (int i = 0; i < cha_def.Length; i++) {
			Transform pic = _grid.GetChild (i);
			EffectValues val = GameMain.Inst.GetNpcLv(cha_def [i]);
			if (val.v2 == 2) {
				TransformUtil.SetActive (pic.Find ("Texture"), true);
				pic.Find ("Texture").GetComponent<UITexture> ().mainTexture = Resources.Load ("Texture/cg_" + val.ID) as Texture;
				// The date is stamped only once, when v4 is empty, as year/month/day without zero
				// padding.
				if (val.v4 == string.Empty) {
					var now = System.DateTime.Now;
					val.v4 = now.Year + "/" + now.Month + "/" + now.Day;
				}
				++unlock;
				pic.Find ("Content").GetComponent<UILabel> ().text = val.v4;
			} else {
				CacheIsEnd = false;
				TransformUtil.SetActive (pic.Find ("Texture"), false);
				pic.Find ("Content").GetComponent<UILabel> ().text = "? ? ?";
			}
		}

		TransformUtil.SetActive (transform.Find (
			"Panel/Scroll View/Grid/Ending"), unlock > 3);
	}

	public void ClickEnding()
	{
		// CacheIsEnd comes from the last Enter, so the ending needs every album entry unlocked.
		if (!CacheIsEnd) {
			UI_Common.Inst.ShowFloatHint (2191);
			return;
		}


		GameObject res = GameMain.Inst.LoadUIPrefab (UIMember.UI_Ending);
		res.GetComponent<UI_Ending>().ShowEnding();
	}

	public void Close()
	{
		UI_Common.Inst.SetMenuActive (true);
		gameObject.SetActive (false);
	}
}
