/*
 * Panel that shows a house's stored coins against its cap and the countdown to the next coin, and
 * lets the player collect them, wind the house's clock back by watching a rewarded ad, or pay
 * money to raise the house's level. Show must run first because it binds the HouseSave that
 * Update, the click handlers and GetHomeCost all read. Each button path changes the HouseSave or
 * the save data, then calls Show again to redraw and saves the game.
 */
using UnityEngine;

public class GetCoinProcess : MonoBehaviour {
	public UILabel _time;
	public UILabel _amount;
	public UILabel _title;
	public UILabel _get;
	private HouseSave CurHs=null;
	/// <summary>
	/// Collects frame time so the labels refresh once a second rather than every frame.
	/// </summary>
	private float timer=0F;

	public bool IsActive{
		get{
			return this.gameObject.activeSelf;
		}
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		timer+=GameMain.CacheDeltaTime;
		if(timer >= 1F)
		{
			timer=0F;
			_amount.text=CurHs.Cur_Coin +"/"+CurHs.GetCoinMax();
			
			_time.text= CurHs.GetCounterStr();
		}
	}

	public void Show(HouseSave hs)
	{
		CurHs=hs;
		// Check brings Cur_Coin up to date from elapsed time before the labels read it.
		hs.Check();
		this.gameObject.SetActive(true);
		_amount.text=hs.Cur_Coin +"/"+hs.GetCoinMax();

		_time.text= hs.GetCounterStr();

		// The title string id is 21000 plus the stage 1 to 3 from GetHouseLevel; e.g. level 7
		// gives stage 2 and id 21002.
		_title.text=DataTableManager.GetTableString(((ushort)(21000+GetHouseLevel())));
		_get.text=DataTableManager.GetTableString(2018);
		ADManager.Inst.CheckRewardIsReady();
		// The video button is shown only if the ad reports ready at the moment the panel opens.
		TransformUtil.SetActive(transform.Find("Video"),ADManager.Inst.IsAdReady);
		TransformUtil.SetNGUILabel(transform.Find("Upgrade/Lv"),"Lv."+hs.Home_Lv.ToString()+" / 150\n[FFFF00]"+DataTableManager.GetTableString(2181)+" "+GetHomeCost().ToString("N0")+" z[-]");
		TransformUtil.SetNGUILabel(transform.Find("Upgrade/Text"),2091);
	}

	public void ClickGet()
	{
		if (CurHs.Cur_Coin>0)
		{
			GameMain.Inst.CheckRateStates();
			GameMain.Inst.AddMoney(CurHs.Cur_Coin,true);
			UI_Common.Inst.ShowFloatHint(DataTableManager.GetTableString(2019)+" "+(CurHs.Cur_Coin*GameMain.Inst.MoneyRate).ToString("N0"));
			// ResetTime zeroes the coins and restarts the clock from now, so the next coin takes a
			// full cooldown.
			CurHs.ResetTime();
			Show(CurHs);
			SoundManager.Inst.PlaySound("money2");
		}
		else
		{
			UI_Common.Inst.ShowFloatHint(DataTableManager.GetTableString(2020));
		}
		// Player info and the save run on both branches, even when nothing was collected.
		UI_Main.Inst.UpdatePlayerInfo();
		GameMain.Inst.Save();
	}

	public void SetActive(bool value)
	{
		this.gameObject.SetActive(value);
	}

	public void SetX(float x)
	{
		this.transform.localPosition=new Vector3(x,this.transform.localPosition.y,this.transform.localPosition.z);
	}

	public void ClickVideoButton()
	{
		ADManager.Inst.CheckRewardIsReady();
		UI_Common.Inst.ShowConfirmWindow(DataTableManager.GetTableString(2021),ConfirmVideoButton);
	}
	void ConfirmVideoButton()
	{
		if(ADManager.Inst.IsAdReady)
		{
			ADManager.Inst.ShowRewardAD(AfterReward);
		}
		else{
			UI_Common.Inst.ShowCommonHint(DataTableManager.GetTableString(2022),null);
		}
	}
	//广告回调
	void AfterReward()
	{
		int ms=GetVideoMins();
		// Moves the house's start time back by the video's minutes, so the Check inside AddMinutes
		// counts that time as elapsed; coins still stop at GetCoinMax.
		CurHs.AddMinutes(-ms);
		UI_Common.Inst.ShowFloatHint(DataTableManager.GetTableString(2023));
		Show(CurHs);
		GameMain.saveData.Video_count++;
		GameMain.Inst.Save();
	}

	int GetVideoMins()
	{
		// Starts at 30, grows by 10 per video watched and is capped at 480; e.g. 5 videos give 80.
		return Mathf.Min(480,30+GameMain.saveData.Video_count*10);
	}

	public void ClickUpgrade()
	{
		// 150 is the level cap, the same as the "/ 150" shown in Show.
		if(CurHs.Home_Lv>=150)
		{
			//最高等级了
			UI_Common.Inst.ShowCommonHint(2115,null);
		}
		else
		{
			UI_Common.Inst.ShowConfirmWindow(DataTableManager.GetTableString(2050).Replace("%v",GetHomeCost()+" z")+"\n"+DataTableManager.GetTableString(2090),ConfirmClickUpgrade);
		}
	}

	void ConfirmClickUpgrade()
	{
		int cost=GetHomeCost();
		// Money is checked and deducted only here, after the confirm dialog, using the cost at
		// confirm time.
		if(GameMain.saveData.Money<cost)
		{
			UI_Common.Inst.ShowCommonHint(2003,null);
		}
		else
		{
			GameMain.saveData.Money-=cost;
			UI_Main.Inst.UpdatePlayerInfo();
			CurHs.Home_Lv++;
			Show(CurHs);
			UI_Common.Inst.ShowFloatHint(2051);
			// Levels 5 and 15 are where GetHouseLevel moves to stage 2 and 3, so the panel closes
			// and the scene is rechecked with a particle effect.
			if(CurHs.Home_Lv==5)
			{
				SetActive(false);
				UI_Main.Inst.CheckScenes();
				ParticleManager.Inst.LoadParticle(1001);
			}
			else if(CurHs.Home_Lv==15)
			{
				SetActive(false);
				UI_Main.Inst.CheckScenes();
				ParticleManager.Inst.LoadParticle(1001);
			}
			SoundManager.Inst.PlaySound("money2");
			GameMain.Inst.Save();
		}
	}

	public int GetHomeCost()
	{
		// Cost is 30 times level to the power 1.3, rounded; e.g. level 1 costs 30 and level 10
		// costs about 599.
		return Mathf.RoundToInt(Mathf.Pow(CurHs.Home_Lv,1.3f)*30f);
	}

	public int GetHouseLevel()
	{
		// This can run before Show, so it loads house 2001's save data when nothing is bound yet.
		if(CurHs==null)
		{
			CurHs=GameMain.Inst.GetHouseSaveData(2001);
		}
		if(CurHs.Home_Lv >=15)
		{
			return 3;
		}
		else if(CurHs.Home_Lv >=5)
		{
			return 2;
		}
		else
		{
			return 1;
		}
	}
}
