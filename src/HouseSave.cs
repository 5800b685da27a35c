/*
 * Saved state of one house that fills with coins over time: Ticks marks the start of the current
 * fill period and Cur_Coin is recomputed from it as whole cooldowns elapsed, capped at a table
 * value plus five per level. Check must run before Cur_Coin is read; GetCounterStr and AddMinutes
 * call it themselves.
 */
using UnityEngine;
using System;

[System.Serializable]
public class HouseSave {

	public ushort ID;
	public int Home_Lv=1;
	public int Cur_Coin;
	/// <summary>
	/// DateTime ticks of the fill start; zero means unset, and Check then sets it to now.
	/// </summary>
	public long Ticks;

	public HouseSave(ushort id)
	{
		ID=id;
	}

	public EffectData effectData
	{
		get
		{
			return DataTableManager.GetEffDataData(ID);
		}
	}

	public int GetCoinMax()
	{
		// E.g. ParmB 20 at level 3 gives a cap of 35.
		return effectData.ParmB+Home_Lv*5;
	}

	public int GetCoin()
	{
		int coin=Cur_Coin;
		Cur_Coin=0;
		return coin;
	}

	public int GetCD()
	{
		return effectData.ParmA;
	}

	public string GetCounterStr()
	{
		Check();
		
		if(Cur_Coin>=GetCoinMax())
		{
			return "--:--";
		}
		
		DateTime t=new DateTime(Ticks);
		
		// The next coin is due (Cur_Coin+1) cooldowns after the start; e.g. 2 coins with a
		// 5-minute cooldown is due 15 minutes after Ticks.
		double mins=(Cur_Coin+1)*GetCD();
		t=t.AddMinutes(mins);
		double s=(t-DateTime.Now).TotalSeconds;
		int m=(int)(s/60);
		int sec=(int)(s%60);
		return m.ToString("00")+":"+sec.ToString("00");
	}

	public void Check()
	{
		if(Ticks==0)
		{
			Ticks=DateTime.Now.Ticks;
		}

		int max=GetCoinMax();

		double mins= ((DateTime.Now)-new DateTime(Ticks)).TotalMinutes;
		if(Cur_Coin < max)
		{
			// Coins are rebuilt from total elapsed time on every call rather than added on, so
			// repeated calls do not double count; at the cap the value is left alone.
			double curmins=(mins)/GetCD();
			Cur_Coin=(int)curmins;
			Cur_Coin=Mathf.Min(Cur_Coin,max);
		}
	}

	public void ResetTime()
	{
		Ticks= System.DateTime.Now.Ticks;
		Cur_Coin=0;
	}

	public string GetTitleStr()
	{
		return DataTableManager.GetTableString(effectData.Discript);
	}

	public void AddMinutes(int m)
	{
		DateTime t=new DateTime(Ticks);
		Debug.Log("CurrentTimes:"+t.ToString());
		t=t.AddMinutes(m);
		this.Ticks=t.Ticks;
		Debug.Log("ModifiedTimes:"+t.ToString());
		Check();
	}
}
