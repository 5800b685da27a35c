/*
 * Acts as the persistent game controller: Awake publishes the instance through Inst, loads the
 * player save, wakes sound and login, and prebuilds the item UI. LoadData copies each saved array
 * into a keyed dictionary that the rest of the game reads and edits, and Save rebuilds the arrays
 * from those dictionaries before writing JSON. Between those two calls, the dictionaries and the
 * static saveData are the working state. The class also computes derived player values (evaluation
 * rate, attack, luck, money and exp multipliers) and caches UI prefab instances by their UIMember
 * name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameMain : MonoBehaviour
{
	public static GameMain Inst;
	/// <summary>
	/// Holds the loaded save for the whole session; it is null until LoadData runs in Awake, so
	/// nothing may read it earlier.
	/// </summary>
	public static PlayerSaveData saveData;
	/// <summary>
	/// Copied from Time.deltaTime once per frame in Update.
	/// </summary>
	public static float CacheDeltaTime;
	public GameObject _UIRoot;
	/// <summary>
	/// Cache of instantiated UI prefabs, keyed by UIMember name; each GameObject is also renamed to
	/// that key.
	/// </summary>
	public Dictionary<string,GameObject> UIInst= new Dictionary<string, GameObject>();
	public SoundManager soundManager;
	public enum BuildSymbol{
		Debug,
		Release,
	}
	public BuildSymbol buildSymbol;
	public string Version;
	public int BuildVersion;
	public UpdateInfo updateInfo;
	public bool EnableAji;
	Chain chain;

	//Credential/專屬序號/不需存檔
	public Dictionary<ushort,EffectValues> Record_IAP= new Dictionary<ushort, EffectValues>();
	//失敗回復，不需存檔
	public Dictionary<string,IapFailRecord> IapFailRecords= new Dictionary<string, IapFailRecord>();
	public Dictionary<ushort,EffectValues> IllasRecord= new Dictionary<ushort, EffectValues>();
	public Dictionary<ushort, EffectValues> EquipsRecord= new Dictionary<ushort, EffectValues>();
	public Dictionary<ushort, EffectValues> ShopSaves= new Dictionary<ushort, EffectValues>();
	public Dictionary<ushort, EffectValues> TagSaves= new Dictionary<ushort,EffectValues>();
	public Dictionary<ushort, EffectValues> NpcLv= new Dictionary<ushort,EffectValues>();
	public Dictionary<int, ItemUnit> ItemPack= new Dictionary<int, ItemUnit>();
	//Stage 存檔
	public Dictionary<int, StageSave> StageSaves= new Dictionary<int, StageSave>();
	public Dictionary<ushort,HouseSave> HouseSaves= new Dictionary<ushort, HouseSave>();
	public Dictionary<string, UpdateFileInfo> FileDatas= new Dictionary<string, UpdateFileInfo>();
	public Dictionary<ushort, MissionSave> MissionSaves= new Dictionary<ushort,MissionSave>();
	/// <summary>
	/// MoneyRate and ExpRate are reset and recomputed only by CheckRateStates, capped at 6.
	/// </summary>
	public float MoneyRate =1;
	public float ExpRate = 1;

	public void Awake()
	{
		// Inst is assigned first because the calls below may reach GameMain.Inst.
		Inst = this;

		_UIRoot = GameObject.Find("UI Root");
		DontDestroyOnLoad(gameObject);
		// The UI root is kept across scene loads together with this object, so cached UI children
		// in UIInst stay valid.
		DontDestroyOnLoad(_UIRoot);

		// LoadData must run before CheckDayTick and the UI wake calls, which read saveData and the
		// dictionaries.
		LoadData();

		soundManager = transform.GetChild(0).GetComponent<SoundManager>();
		soundManager.Wake();

		GameObject.Find("UI_Login").GetComponent<UI_Login>().WakeLogin();

/*0621.UI_Items 改由製造誕生，否則會在Load之前建立讀取空的存檔*/
		GameObject go=LoadUIPrefab(UIMember.UI_Items);
		go.GetComponent<UI_Items>().Wake();
		go.SetActive(false);

		CheckDayTick();
	}

	void Update()
	{
		CacheDeltaTime = Time.deltaTime;

		if(Input.GetKeyDown(KeyCode.Escape))
		{
			// The save happens as soon as the confirm window opens, before the player answers;
			// ExitGame saves again if they confirm.
			UI_Common.Inst.ShowConfirmWindow(DataTableManager.GetTableString(2169),ExitGame,null); // 你確定要離開嗎?
			GameMain.Inst.Save();
		}
	}

	void ExitGame()
	{
		GameMain.Inst.Save();
		Application.Quit();
	}

	/// <summary>返回個人評價字串</summary>
	/// <remarks>他評價在Char_Panel :UpdateStr()</remarks>
	public string GetEvaRateStr() 
	{
		// The 0..1 rate is scaled to a percentage for the grade thresholds, e.g. 0.87 becomes 87.
		float r = GetEvaRateValue()*100f;

		return GetEvaRateStr(r);
	}

	/// <summary>依照傳入整數，回傳評價字串，用在個人、第三者</summary>
	public string GetEvaRateStr(float r)
	{
		// Thresholds are checked from highest to lowest, and the first match wins: 87 fails 99, 95
		// and 90, then passes 85, giving "A"; anything under 25 is "F".
		float v = r;
		if(v>=99f) return "SSS";

		if(v>=95f) return "SS";

		if(v>=90) return "S";

		if(v>=85) return "A";

		if(v>=75) return "B";

		if(v>=65) return "C";

		if(v>=40) return "D";

		if(v>=25) return "E";

		return "F";
	}

	/// <summary>角色評價-只取得快取 用於wave</summary>
	public float GetEvaRateValueCache()
	{
		// Zero doubles as the "not computed" marker, so a true rate of 0 is recomputed on every
		// call.
		if(cacheEvaRate == 0f)GetEvaRateValue();
		return cacheEvaRate;
	}

	float cacheEvaRate = 0f;

	/// <summary>角色評價-取值</summary>
	/// <returns>The eva rate value.</returns>
	public float GetEvaRateValue()
	{
		//全圖鑑     繪卷讀取數/總數
		int ilsAll = DataTableManager.GetIllasItem().Count;
		// Each part below is a 0..1 ratio of unlocked entries to a table total; each assumes its
		// total is nonzero.
		float ils = 1f/ilsAll*Inst.IllasRecord.Count;
		
		//全裝備     裝備解鎖數/總數
		int equiAll= DataTableManager.GetEquipsItem().Count;
		float equi = 1f/equiAll*Inst.EquipsRecord.Count;
		
		//10套眷屬   眷屬解鎖數/10套
		int npcAmount = 10;
		int npcLv=0;
		foreach(EffectValues l in Inst.NpcLv.Values)
		{
			// Only NPC entries whose v1 is above 0 count toward the fixed total of 10.
			if(l.v1>0)
				npcLv++;
		}
		float np = 1f/npcAmount*npcLv;
		
		//等級       主角等級/100
		int lvAll = 100;
		float lv = 1f/lvAll*GameMain.saveData.Lv;
		// Level is capped so that levels above 100 contribute at most 1.
		lv = Mathf.Min(lv,1f);
		
		//戰鬥場閱歷 全關達成(勝利過)奬勵的取得數量
		int stageAmount = DataTableManager.ParseStageDataGorup().Count;
		float st= 1f/stageAmount*Inst.GetClearStage();
		
		//解鎖小地           小地開啟數/總數
		List<EffectData> efd = DataTableManager.GetEffectGroup(53);
		int efdCount = 0;
		for(int i = 0; i< efd.Count;i++)
		{
			if(UI_TagManager.CheckTagCondictions(efd[i])) efdCount++;
		}
		float ef = 1f/efd.Count*efdCount;

		// The six ratios have equal weight; for example, all ratios at 0.5 give 0.5.
		cacheEvaRate = (ils + equi + np + lv + st + ef)/6;


		return cacheEvaRate;
	}

	/// <summary>取得攻擊力 = 1+lv*1.4+各部位裝備</summary>
	public int GetStr()
	{
		int ewstr = 0;
		// Slot 0 is checked against ItemPack; slots 1-3 are read whenever their id is nonzero, so
		// a nonzero id must exist in ItemPack. Example: Lv 10 with equipment Str 5 and 3 gives 1 +
		// 14 + 8 = 23.
		if(ItemPack.ContainsKey(GetEquipID(0)))ewstr += ItemPack[GetEquipID(0)].Str;
		if(GetEquipID(1)!=0)ewstr += ItemPack[GetEquipID(1)].Str;
		if(GetEquipID(2)!=0)ewstr += ItemPack[GetEquipID(2)].Str;
		if(GetEquipID(3)!=0)ewstr += ItemPack[GetEquipID(3)].Str;
		return (int)(1+ GameMain.saveData.Lv*1.4f + ewstr);
	}
	
	/// <summary>取得幸運值</summary>
	public int GetLuk()
	{
		int ewluk = 0;
		// Luck comes only from the four equipped items; level adds nothing.
		if(ItemPack.ContainsKey(GetEquipID(0)))ewluk += ItemPack[GetEquipID(0)].Luk;
		if(GetEquipID(1)!=0)ewluk += ItemPack[GetEquipID(1)].Luk;
		if(GetEquipID(2)!=0)ewluk += ItemPack[GetEquipID(2)].Luk;
		if(GetEquipID(3)!=0)ewluk += ItemPack[GetEquipID(3)].Luk;
		return ewluk;
	}

	/// <summary>累積通關關卡數計算</summary>
	public int GetClearStage()
	{
		int maxAll = DataTableManager.ParseStageDataGorup().Count;

		int haveCleared = 0;
		foreach(StageSave ss in Inst.StageSaves.Values)
		{
			// A stage counts once if it has been cleared at least once, whatever its clear count.
			if(ss.clearTimes > 0) haveCleared++;
		}
		return haveCleared;
	}

	void OnApplicationQuit()
	{
		Save();
	}

	private void LoadData()
	{
		// A JSON save under this PlayerPrefs key takes priority; otherwise the other loader is
		// used.
		if(PlayerPrefs.HasKey("PlayerSaveJ")) //如果有json
		{
			print("Json Save Data 轉換");

			saveData = SaveLoadData.LoadDataJ();
		}
		else
			saveData = SaveLoadData.LoadData();

		IllasRecord.Clear();
		for(int i = 0;i<saveData.IllasRecord.Length;i++)
		{
			// Dictionary.Add throws if a saved array holds two records with the same key.
			IllasRecord.Add(saveData.IllasRecord[i].ID,saveData.IllasRecord[i]);
		}

		EquipsRecord.Clear();
		for(int i = 0;i<saveData.EquipsRecord.Length;i++)
		{
			EquipsRecord.Add(saveData.EquipsRecord[i].ID,saveData.EquipsRecord[i]);
		}

		ShopSaves.Clear();
		for(int i = 0;i<saveData.ShopSaves.Length;i++)
		{
			ShopSaves.Add(saveData.ShopSaves[i].ID,saveData.ShopSaves[i]);
		}

		TagSaves.Clear();
		for(int i = 0;i<saveData.TagSaves.Length;i++)
		{
			TagSaves.Add(saveData.TagSaves[i].ID,saveData.TagSaves[i]);
		}

		NpcLv.Clear();
		for(int i = 0;i<saveData.NpcLv.Length;i++)
		{
			NpcLv.Add(saveData.NpcLv[i].ID,saveData.NpcLv[i]);
		}

		ItemPack.Clear();
		for(int i = 0;i<saveData.ItemPack.Length;i++)
		{
			// Items are wrapped in ItemUnit and keyed by uid, not by item id, so stacks of the
			// same id stay separate.
			ItemPack.Add(saveData.ItemPack[i].uid,new ItemUnit(saveData.ItemPack[i]));
		}
		//存檔 StageSaves
		StageSaves.Clear();
		for(int i = 0;i<saveData.stageSaves.Length;i++)
		{
			StageSaves.Add(saveData.stageSaves[i].ID,saveData.stageSaves[i]);
		}

		HouseSaves.Clear();
		for(int i = 0;i<saveData.houseSave.Length;i++)
		{
			HouseSaves.Add(saveData.houseSave[i].ID,saveData.houseSave[i]);
		}

		MissionSaves.Clear();
		for(int i = 0;i<saveData.missionSaves.Length;i++)
		{
			MissionSaves.Add(saveData.missionSaves[i].ID,saveData.missionSaves[i]);
		}

		//IapFailRecord
		IapFailRecords.Clear();
		for(int i = 0;i<saveData.IapFailRecords.Length;i++)
		{
			IapFailRecords.Add(saveData.IapFailRecords[i].transectionID,saveData.IapFailRecords[i]);
		}

		FileDatas.Clear();
		for(int i=0;i<saveData.Datas.Length;i++)
		{
			FileDatas.Add(saveData.Datas[i].FileName,saveData.Datas[i]);
		}
	}

	public string Save()
	{
		// Each dictionary is written back as a fresh array in its enumeration order; Record_IAP is
		// not copied into saveData here.
		saveData.IllasRecord=new EffectValues[IllasRecord.Count];
		IllasRecord.Values.CopyTo(saveData.IllasRecord,0);

		saveData.EquipsRecord=new EffectValues[EquipsRecord.Count];
		EquipsRecord.Values.CopyTo(saveData.EquipsRecord,0);

		saveData.ShopSaves=new EffectValues[ShopSaves.Count];
		ShopSaves.Values.CopyTo(saveData.ShopSaves,0);

		saveData.TagSaves=new EffectValues[TagSaves.Count];
		TagSaves.Values.CopyTo(saveData.TagSaves,0);

		saveData.NpcLv=new EffectValues[NpcLv.Count];
		NpcLv.Values.CopyTo(saveData.NpcLv,0);

		saveData.ItemPack=new ItemAbility[ItemPack.Count];
		int i = 0;
		foreach(ItemUnit iu in ItemPack.Values)
		{
			// Only the ItemAbility inside each ItemUnit is stored, which is the form LoadData
			// wraps again.
			saveData.ItemPack[i]= iu.iab;
			i++;
		}

		//Stages
		saveData.stageSaves=new StageSave[StageSaves.Count];
		StageSaves.Values.CopyTo(saveData.stageSaves,0);

		saveData.houseSave=new HouseSave[HouseSaves.Count];
		HouseSaves.Values.CopyTo(saveData.houseSave,0);

		saveData.missionSaves=new MissionSave[MissionSaves.Count];
		MissionSaves.Values.CopyTo(saveData.missionSaves,0);

		saveData.IapFailRecords=new IapFailRecord[IapFailRecords.Count];
		IapFailRecords.Values.CopyTo(saveData.IapFailRecords,0);

		saveData.Datas = new UpdateFileInfo[FileDatas.Count];
		FileDatas.Values.CopyTo(saveData.Datas,0);

		return SaveLoadData.SaveDataJ(saveData);
	}

	//關卡存檔
	public StageSave GetStageSaveData(int id)
	{
		// These getters create and store a default record for an unknown id, so a lookup also adds
		// that id to the next save.
		if(StageSaves.ContainsKey(id))
		{
			return StageSaves[id];
		}
		else
		{
			StageSaves.Add(id,new StageSave(id));
			return StageSaves[id];
		}
	}

	//住屋存檔
	public HouseSave GetHouseSaveData(ushort id)
	{
		if(HouseSaves.ContainsKey(id))
		{
			return HouseSaves[id];
		}
		else
		{
			HouseSaves.Add(id,new HouseSave(id));
			return HouseSaves[id];
		}
	}

	//Shop
	public EffectValues GetShopSaveData(ushort id)
	{
		if(ShopSaves.ContainsKey(id))
		{
			return ShopSaves[id];
		}
		else
		{
			ShopSaves.Add(id,new EffectValues(id,0,0));
			return ShopSaves[id];
		}
	}


	public EffectValues GetNpcLv(ushort id)
	{
		if(NpcLv.ContainsKey(id))
		{
			return NpcLv[id];
		}
		else
		{
			NpcLv.Add(id,new EffectValues(id,0,0));
			return NpcLv[id];
		}
	}
	
	//任務進度存檔
	public MissionSave GetMissionSaveData(ushort id)
	{
		if(MissionSaves.ContainsKey(id))
		{
			return MissionSaves[id];
		}
		else
		{
			MissionSaves.Add(id,new MissionSave(id));
			return MissionSaves[id];
		}
	}

	//標籤紀錄
	public EffectValues GetTagSaves(ushort id)
	{
		if(TagSaves.ContainsKey(id))
		{
			return TagSaves[id];
		}
		else
		{
			TagSaves.Add(id,new EffectValues(id,0,0));
			return TagSaves[id];
		}
	}

	public void ShowUISingle(UIMember member,bool closeOther = false)
	{
		string uimName = member.ToString();

		LoadUIPrefab(member);

		if(closeOther)
		{
			// Every cached UI is deactivated except the one whose GameObject name matches, which
			// is why LoadUIPrefab renames instances.
			foreach(GameObject g  in UIInst.Values)
			{
				g.SetActive(g.name==uimName);
			}
		}
		else
		{
			// LoadUIPrefab has just added this key, so the entry is present here.
			if(UIInst.ContainsKey(uimName))
				UIInst[uimName].SetActive(true);
		}
		//清除不必要資料  ， 於 ShowUISingle 才觸發清除
		Resources.UnloadUnusedAssets();
	}


	public GameObject LoadUIPrefab(UIMember member)
	{
		string uimName = member.ToString();
		if(UIInst.ContainsKey(uimName))
		{
		}
		else
		{
			// The prefab is loaded from Resources at "UIPrefab/" plus the enum name and attached
			// under the UI root.
			GameObject go = NGUITools.AddChild(_UIRoot,(GameObject) Resources.Load("UIPrefab/"+uimName));
			go.name = uimName;
			UIInst.Add(uimName,go);
		}
		return UIInst[uimName];
	}

	public void DestroyUI(UIMember member)
	{
		string uimName = member.ToString();
		if(UIInst.ContainsKey(uimName))
		{
			GameObject go =UIInst[uimName];
			// Removing the key makes a later LoadUIPrefab create a fresh instance.
			UIInst.Remove(uimName);
			Destroy(go);
		}
	}

	static public Vector3 GetUICamClickPos()
	{
		// Uses the NGUI camera that handled the current event, so this is meant for calls made
		// during UI input.
		return UICamera.currentCamera.ScreenToWorldPoint(Input.mousePosition);
	}

	public int GetTimeSet() //0/1 = 朝/晚
	{
		int hour = DateTime.Now.Hour;
		// From 17:00 through 05:59 the result is 1; from 06:00 through 16:59 it is 0.
		if(hour >= 17 || hour<6)
			return 1;
		else
			return 0;
	}

	/// <summary>登入路上的Tips，於兩字串中間 隨機抓取Key值</summary>
	public string GetTipsStr()
	{
		// The table string must hold two integers separated by '/'; the integer Random.Range
		// excludes its upper bound, so end+1 makes end selectable.
		string[] str = DataTableManager.GetTableString(48001).Split('/');
		int start = int.Parse(str[0]);
		int end = int.Parse(str[1]);
		return DataTableManager.GetTableString((ushort)UnityEngine.Random.Range(start,end+1));// String
	}

	/// <summary>取得金錢，含收益Rate</summary>
	public void AddMoney(int value,bool useRate = true)
	{
		// The scaled amount is truncated, e.g. 15 at rate 1.5 adds 22.
		if(useRate)
			saveData.Money += (int)(value*MoneyRate);
		else
			saveData.Money += value;
	}

	/// <summary>hardCode部位裝備物件id</summary>
	public int GetEquipID(int part)
	{
		// Part indexes map 0 to Calw, 1 to Head, 2 to Cloth and 3 to Head_Mid; any other index
		// throws.
		int[] va=new int[4]{saveData.Equip_Calw,saveData.Equip_Head,saveData.Equip_Cloth,GameMain.saveData.Equip_Head_Mid};
		return va[part];
	}

	/// <summary>hardCode部位裝備物件id</summary>
	public ItemUnit GetEquipUnit(int part)
	{
		int[] va=new int[4]{saveData.Equip_Calw,saveData.Equip_Head,saveData.Equip_Cloth,GameMain.saveData.Equip_Head_Mid};

		if(ItemPack.ContainsKey(va[part]))
		{
			return ItemPack[va[part]];
		}
		else
		{
			// An empty ItemUnit is returned when the slot is empty or its uid is not in ItemPack.
			return new ItemUnit();
		}
	}

	/// <summary>設置某部位裝備</summary>
	public void SetEquipID(int part, int uID)
	{
		switch(part)
		{
		case 0:
			saveData.Equip_Calw=uID;
			break;
		case 1:
			saveData.Equip_Head=uID;
			break;
		case 2:
			saveData.Equip_Cloth=uID;
			break;
		case 3:
			saveData.Equip_Head_Mid=uID;
			break;
		// Parts outside 0-3 are ignored without error.
		default:
			break;
		}
	}

	/// <summary>檢查金幣與經驗加乘狀態更新</summary>
	public void CheckRateStates()
	{
		MoneyRate =1f; ExpRate = 1f;

		//從背包直接查加成
		foreach(ItemUnit iu in ItemPack.Values)
		{
			// Every stack in ItemPack counts once, whatever its amount; for example, items 2501
			// and 2503 give money 4 and exp 2.
			if(iu.Id==2501)MoneyRate *=2f;
			if(iu.Id==2502)ExpRate *=2f;
			if(iu.Id==2503)
			{
				ExpRate*=2;
				MoneyRate*=2;
			}
			if(iu.Id==2504)
			{
				ExpRate*=1.5f;
				MoneyRate*=1.5f;
			}
		}
		//不得大於6倍
		MoneyRate = Mathf.Min(6,MoneyRate);
		ExpRate= Mathf.Min(6,ExpRate);

	}

	//patch存檔，並寫入 FileDatas
	public void UpdateDataInfo(UpdateFileInfo info)
	{
		// New info replaces any earlier entry with the same FileName.
		if(FileDatas.ContainsKey(info.FileName))
		{
			FileDatas[info.FileName] = info;
		}
		else
		{
			FileDatas.Add(info.FileName,info);
		}
	}

	/// <summary>目前標籤String，未設定時改用預設標籤</summary>
	public string GetCurrentTagStr()
	{
		if(saveData.Tag_id==0)
		{
			// The default tag is stored back into saveData, so the next Save keeps it.
			saveData.Tag_id = 1701;
		}
		
		return DataTableManager.GetTableString(DataTableManager.GetEffDataData((uint)saveData.Tag_id).ParmA);
	}

	//之衛計時紀錄，24hr之後，重新整理次數，刪除隔天的紀錄
	public void CheckDayTick()
	{
		DateTime HowDoILookNow=System.DateTime.Now;
		long hh;
		// Times are counted from local midnight, so the stored mark is always a midnight and any
		// later day is at least 24 hours after it.
		DateTime s = new DateTime(HowDoILookNow.Year,HowDoILookNow.Month,HowDoILookNow.Day);
		hh=s.Ticks;
		TimeSpan t = new TimeSpan(hh-GameMain.saveData.DayCheckTicks);
		// When the reset runs, BellCount goes to 0 and the mark moves to today; within the same
		// day the difference is 0 and nothing changes.
		if(t.TotalHours>=24)
		{
			print("---重置時間---");
			GameMain.saveData.DayCheckTicks=hh;
			GameMain.saveData.BellCount=0;
		}
	}
}
