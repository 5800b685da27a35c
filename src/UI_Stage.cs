/*
 * Runs one claw-machine stage screen. Enter takes the stage's data list, sets up MachineMain, the
 * background, the price and the status labels. ClickCoin charges the price and starts a countdown
 * of Sec seconds. Update runs that countdown and calls GoStartCatch when it reaches zero, and the
 * Catch button can do this earlier. IsStart and EndCatch decide when a coin is accepted and when
 * joystick input moves the claw. The refresh paths, through an ad or 100 coins, clear the stage's
 * save entry and rebuild the dolls, and SetSwitch mirrors the control layout to match the saved LR
 * value.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_Stage : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake, so it refers to the most recently awakened instance.
	/// </summary>
	public static UI_Stage Inst;
	public MyJoyStick joyStick;
	public ushort stageLv;
	/// <summary>
	/// Seconds left in the current round. It only counts down while IsStart is true.
	/// </summary>
	float Timer;
	public bool IsStart;
	public UILabel _DisplayTimer;
	/// <summary>
	/// A coin starts a round only while this is true. ClickCoin clears it and ResetToBegin sets it
	/// again.
	/// </summary>
	public bool EndCatch=true;
	/// <summary>
	/// Of this list, only element 0 is read, for Lv, Price, Sec and MachineID.
	/// </summary>
	public List<StageData> sDataList;
	/// <summary>
	/// Keyed by child name under "Backgrounds". Enter shows the one named "Bg_" + MachineID and
	/// hides the rest.
	/// </summary>
	Dictionary<string, GameObject> allbgs = new Dictionary<string, GameObject>();

	public MovePlayer movePlayer;
	public UILabel _playerStatus;
	#region INIT
	void Awake ()
	{
		Inst = this;
		joyStick.onMoveCrow += new MyJoyStick.DelMovement (OnCrowMove);

		Transform bgs = transform.Find ("Backgrounds");
		for (int i = 0; i < bgs.childCount; i++) {
			GameObject obj = bgs.GetChild (i).gameObject;
			// Dictionary.Add throws if two background children share a name.
			allbgs.Add (obj.name, obj);
		}
	}
	// Update is called once per frame
	void Update ()
	{
		if (IsStart && Timer > 0) {
			Timer -= GameMain.CacheDeltaTime;
			_DisplayTimer.text = Timer.ToString ("0.0");
			// Example: with Timer at 0.02 and a delta of 0.03, Timer drops to -0.01, is clamped to
			// 0, and GoStartCatch fires once; clearing IsStart stops it firing again next frame.
			if (Timer <= 0) {
				Timer = 0;
				MachineMain.Inst.GoStartCatch ();
				IsStart = false;
			}
		}
	}
	#endregion

	#region FUNCTION
	/// <summary>
	/// sData must be non-empty, because element 0 is read straight away.
	/// </summary>
	public void Enter (List<StageData> sData)
	{
		ActiveIllaNewTag (false);
		stageLv = sData [0].Lv;

		print ("進入關卡--Lv" + stageLv);
		sDataList = sData;
		IsStart = false;
		Timer = 0;
		// When no MachineMain instance exists yet, one is made from the "MachineMain" resource
		// prefab and Wake is called on it before the Inst calls below.
		if (MachineMain.Inst == null) {
			GameObject obj = Instantiate (Resources.Load ("MachineMain")) as GameObject;
			obj.GetComponent<MachineMain> ().Wake ();	
		}
		// The machine stays inactive while it is reconfigured and is switched back on after
		// ResetToBegin.
		MachineMain.Inst.SetActive (false);
		MachineMain.Inst.MoveCrow (-0.00030f);
		MachineMain.Inst.Enter (stageLv);
		TransformUtil.SetActive (transform.Find ("Status/Coin/msg"), true);
		transform.Find ("Status/Coin/msg/Label").GetComponent<UILabel> ().text = DataTableManager.GetTableString (2002);
		TransformUtil.SetNGUILabel (transform.Find ("Status/Coin/Price"), "$" + sData [0].Price.ToString ("N0"));
		UpdateStatus ();
		ResetToBegin ();
		MachineMain.Inst.SetActive (true);
		foreach (GameObject bgobj in allbgs.Values) {
			bgobj.SetActive (false);
		}
		// Throws KeyNotFoundException if no background child matches the stage's MachineID.
		allbgs ["Bg_" + sData [0].MachineID].SetActive (true);
		MachineMain.Inst.LoadValues ();
		UpdatePlayerInfo ();
		SetSwitch (GameMain.saveData.LR);
	}

	public void UpdatePlayerInfo ()
	{
		movePlayer.LoadAll ();
		_playerStatus.text = DataTableManager.GetTableString (2029) + " " + MachineMain.Inst.Str + "\n" +
		DataTableManager.GetTableString (2094) + " " + MachineMain.Inst.Luk;
	}

	public void ClickCoin (GameObject bt)
	{
		TransformUtil.PlayerTweenScale (bt.transform);
		// This money check runs before the round-state test, so it hides the machine and shows the
		// hint even during a round. ReOpenMachine shows the machine again once the hint closes.
		if (GameMain.saveData.Money < sDataList [0].Price) {
			MachineMain.Inst.SetActive (false);
			UI_Common.Inst.ShowCommonHint (DataTableManager.GetTableString (2003), ReOpenMachine);
			return;
		}
		// A second click during a running round only refreshes the status labels.
		if (!IsStart && EndCatch) {
			GameMain.saveData.ClawCount++;

			IsStart = true;
			EndCatch = false;
			Timer = sDataList [0].Sec;

			Transform coinEff = bt.transform.Find ("CoinEff");
			TransformUtil.PlayerAllTweener (coinEff);
			TransformUtil.SetActive (coinEff, true);
			SoundManager.Inst.PlaySound ("money2");

			Transform startEff = transform.Find ("StartEff");
			TransformUtil.SetActive (startEff, true);
			TransformUtil.PlayerAllTweener (startEff);

			// Example: with 500 money and a price of 100, Money becomes 400 before UpdateStatus
			// redraws it.
			GameMain.saveData.Money -= sDataList [0].Price;
			TransformUtil.SetActive (transform.Find ("Status/Coin/msg"), false);
		}
		UpdateStatus ();
	}

	public void ReOpenMachine ()
	{
		MachineMain.Inst.SetActive (true);
	}

	#endregion

	#region Button
	public void Catch (GameObject bt)
	{
		// Ends the round early only if the machine is not already catching. Clearing IsStart stops
		// Update from calling GoStartCatch a second time.
		if (!MachineMain.Inst.StartCatch) {
			if (IsStart) {
				MachineMain.Inst.GoStartCatch ();
				IsStart = false;
			}
		}
		// Pressed look; UnCatch restores the scale to one.
		bt.transform.localScale = Vector3.one * 0.9f;
		SoundManager.Inst.PlaySound ("button");
	}

	public void UnCatch (GameObject bt)
	{
		bt.transform.localScale = Vector3.one;
	}

	void OnCrowMove (float x, float y, float dis)
	{
		if (!MachineMain.Inst.StartCatch) {
			if (IsStart) {
				// Only the x axis is used, negated and scaled, so x = 1 gives MoveCrow(-0.03). The
				// y and dis values are ignored.
				MachineMain.Inst.MoveCrow (-x * 0.03f);
			}
		}
	}

	public void DisableSelf (GameObject bt)
	{
		bt.SetActive (false);
	}
	#endregion

	public void ExitCatch (GameObject bt)
	{
		TransformUtil.PlayerTweenScale (bt.transform);
		// The stage info and game are saved while the confirm window opens, so they are saved
		// whether the player confirms or cancels.
		UI_Common.Inst.ShowConfirmWindow (DataTableManager.GetTableString (2001), ConfirmExit, NoExit);
		MachineMain.Inst.SetActive (false);
		MachineMain.Inst.SaveStageInfos ();
		GameMain.Inst.Save ();
	}

	void NoExit ()
	{
		MachineMain.Inst.SetActive (true);
	}

	/// <summary>
	/// Returns to the main UI, closes the machine and refreshes the main screen's player info.
	/// </summary>
	void ConfirmExit ()
	{
		UI_Common.Inst.SetMenuActive (true);
		GameMain.Inst.ShowUISingle (UIMember.UI_Main, true);
		MachineMain.Inst.Close ();
		UI_Main.Inst.PlayInfoAWhile (2.0f);
		UI_Main.Inst.UpdatePlayerInfo ();
		UI_Main.Inst.ClickGo (null);
	}

	public void ResetToBegin ()
	{
		TransformUtil.SetActive (transform.Find ("Status/Coin/msg"), true);
		EndCatch = true;
	}

	public void RefreshStage ()
	{
		MachineMain.Inst.SetActive (false);
		// Choosing yes runs GoAd; choosing no reactivates the machine.
		UI_Common.Inst.ShowConfirmWindow (DataTableManager.GetTableString (2008), GoAd, MachineMain.Inst.ReActive);

		ADManager.Inst.CheckRewardIsReady ();
	}

	public void RefreshStageByCoin ()
	{
		MachineMain.Inst.SetActive (false);
		// The cost of 100 is written here for the text and again in GoCoin; both must change
		// together.
		UI_Common.Inst.ShowConfirmWindow (DataTableManager.GetTableString (2009).Replace ("%v", "100"), GoCoin, MachineMain.Inst.ReActive);
	}

	void GoCoin ()
	{
		// Exactly 100 money is enough, for example 100 leaves 0.
		if (GameMain.saveData.Money >= 100) {
			GameMain.saveData.Money -= 100;

			ConfirmRefreshStage ();
			UpdateStatus ();
			SoundManager.Inst.PlaySound ("money2");
		} else {
			UI_Common.Inst.ShowCommonHint (DataTableManager.GetTableString (2003), MachineMain.Inst.ReActive);
		}
	}

	void GoAd ()
	{
		if (ADManager.Inst.IsAdReady) {
			// The stage refresh only happens through the callback passed to ShowRewardAD.
			ADManager.Inst.ShowRewardAD (ConfirmRefreshStage);
		} else {
			string msg = DataTableManager.GetTableString (2010);
			UI_Common.Inst.ShowCommonHint (msg, MachineMain.Inst.ReActive);
		}
	}

	void ConfirmRefreshStage ()
	{
		MachineMain.Inst.SetActive (false);
		MachineMain.Inst.RemoveDollAll ();
		// The stage's save entry is cleared before new dolls are made for the same stageLv.
		GameMain.Inst.StageSaves [stageLv].InitArray (0);
		MachineMain.Inst.NewCreateDolls (stageLv);

		UI_Common.Inst.ShowCommonHint ("Stage Refresh !", MachineMain.Inst.ReActive);
	}

	public void UpdateStatus ()
	{
		transform.Find ("Money/Label").GetComponent<UILabel> ().text = "x" + GameMain.saveData.Money.ToString ("N0");
		transform.Find ("Lv/lv").GetComponent<UILabel> ().text = "Lv." + GameMain.saveData.Lv;
		transform.Find ("Lv/exp").GetComponent<UILabel> ().text = "(" + GameMain.saveData.exp + " /" + GameMain.saveData.GetNextExp (GameMain.saveData.Lv) + ")";

		// The fill is exp / next-level exp. For example, 30 of 120 gives 0.25.
		transform.Find ("Lv/Progress").GetComponent<UISprite> ().fillAmount = 1.0f / GameMain.saveData.GetNextExp (GameMain.saveData.Lv) * GameMain.saveData.exp;
	}

	#region Item

	public void ShowItem ()
	{
		GameMain.Inst.ShowUISingle (UIMember.UI_Items, false);
		UI_Items.Inst.Enter ();
		MachineMain.Inst.SetActive (false);
		// The close callback is set after Enter. Items and Illas share OnCloseItemAndIllas.
		UI_Items.Inst.onItemClose = OnCloseItemAndIllas;
	}

	public void ShowIllas ()
	{
		GameMain.Inst.ShowUISingle (UIMember.UI_Illas, false);
		UI_Illas.Inst.Enter ();
		MachineMain.Inst.SetActive (false);
		UI_Illas.Inst.onIllaClose = OnCloseItemAndIllas;
		ActiveIllaNewTag (false);
	}

	void OnCloseItemAndIllas ()
	{
		MachineMain.Inst.ReActive ();
		UI_Common.Inst.SetMenuActive (false);
		UpdateStatus ();
		// After items or Illas close, the machine comes back and the status and equipped claw are
		// reloaded, since money or equipment may have changed.
		MachineMain.Inst.LoadEquipClaw ();
	}
	#endregion

	public void ActiveIllaNewTag (bool value)
	{
		TransformUtil.SetActive (transform.Find ("Status/Illas/New"),value);
	}

	public void ShowHint (Vector3 pos)
	{
		transform.Find ("Status/Hint").position = UICamera.currentCamera.ScreenToWorldPoint (pos);
		// The hint is placed at the screen point converted to world space, then shifted 0.15 units
		// left.
		transform.Find ("Status/Hint").Translate (-0.15f, 0.00f, 0.00f);

		TransformUtil.SetActive (transform.Find ("Status/Hint"), true);
		TransformUtil.PlayerAllTweener (transform.Find ("Status/Hint"));
	}

	public void ClickSwitch ()
	{
		// Toggles LR between 0 and 1; any non-zero value becomes 0.
		if (GameMain.saveData.LR == 0) {
			GameMain.saveData.LR = 1;
		} else
			GameMain.saveData.LR = 0;

		SetSwitch (GameMain.saveData.LR);
		UI_Common.Inst.ShowFloatHint (2189);
	}

	/// <summary>
	/// s indexes two-element arrays, so only 0 and 1 are valid. The two entries give mirrored
	/// layouts, for example the joystick at x 36 or x 848.
	/// </summary>
	void SetSwitch (byte s)
	{
		int[] x = { -23, 23 };
		transform.Find ("Status/Switch/Bt").localPosition = new Vector3 (x [s], 0.0f, 0.0f);

		Vector3[] invs = { new Vector3 (36.0f, -87.0f, 0.0f), new Vector3 (848.0f, -87.0f, 0.0f) };
		Vector3[] cataches = { new Vector3 (320.0f, 25.0f, 0.0f), new Vector3 (574.0f, 25.0f, 0.0f) };
		Vector3[] counters = { new Vector3 (625.0f, 35.0f, 0.0f), new Vector3 (286.0f, 35.0f, 0.0f) };
		Vector3[] btns = { new Vector3 (901.0f, 66.0f, 0.0f), new Vector3 (-44.0f, 66.0f, 0.0f) };
		Vector3[] msgs = { new Vector3 (4, 2, 0), new Vector3 (4, 165, 0) };

		transform.Find ("Status/JoyStick").localPosition = invs [s];
		transform.Find ("Status/Catch").localPosition = cataches [s];
		transform.Find ("Status/Counter").localPosition = counters [s];
		transform.Find ("Status/Coin").localPosition = btns [s];
		transform.Find ("Status/Coin/msg").localPosition = msgs [s];
	}
}
