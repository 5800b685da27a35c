/*
 * Handles a doll falling into the claw machine's hole: the caught doll becomes an inventory item,
 * the collection record is updated, experience is granted and the catch popup is shown. The
 * machine is disabled while the popup is up and is re-enabled by CloseHint, which also reports a
 * newly opened stage that the trigger flagged in IshasNewStage.
 */
using UnityEngine;
using System.Collections.Generic;

public class HoleTrigger : MonoBehaviour {
	/// <summary>
	/// Set when a catch levels the player up and a new stage opens; read and cleared by CloseHint.
	/// </summary>
	private bool IshasNewStage=false;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	void OnTriggerEnter2D(Collider2D c)
	{
		// Only colliders whose parent holds a DollInst count; anything else is ignored.
		DollInst d=c.transform.parent.GetComponent<DollInst>();
		if(d!=null)
		{
			string hints=DataTableManager.GetTableString(2005);
			MachineMain.Inst.SetActive(false);
			ItemUnit iu; 

			ItemData _item;//...for effect usage

			List<EffectData> eData;//...for effect usage
			int randIndex;//...for effect usage

			// IDs 601 to 603 use an effect group: one randomly picked effect decides the item id
			// (ParmB) and amount (ParmC) given, and these catches are not written to the
			// collection record.
			if(d.ID==601||d.ID==602||d.ID==603)
			{
				_item=DataTableManager.GetItemData(d.ID);

				/////////...rand out one effect according to out infomation
				eData=DataTableManager.GetEffectGroup((byte)_item.Str);//here Str is EffectGroup
				randIndex=CommonFunction.RandEffectIndex(eData);//Randge all kind of effects by eData
				
				iu=ItemManager.CreateItem(eData[randIndex].ParmB,(ushort)eData[randIndex].ParmC);//according to item(main item eg:601)'s effect to create one corresponding IlaEffect

				ItemManager.AddItem(iu);
				
			}
			else
			{
				iu=ItemManager.CreateItem(d.ID,1);
				ItemManager.AddItem(iu);
				// The record's v1 counts catches; a first catch adds an entry and appends the
				// new-entry hint.
				if(GameMain.Inst.IllasRecord.ContainsKey(d.ID))
				{
					GameMain.Inst.IllasRecord[d.ID].v1++;
				}
				else
				{//第一次捕获这个怪物
					GameMain.Inst.IllasRecord.Add(d.ID,new EffectValues(d.ID,1,0));
					hints=hints+"\n"+DataTableManager.GetTableString(2030);
					UI_Stage.Inst.ActiveIllaNewTag(true);
				}

			}

			MachineMain.Inst.RemoveDoll(d);
			MachineMain.Inst.SaveStageInfos();
			IshasNewStage=false;
			// Experience is the created item's rarity value times ExpRate; e.g. rarity 3 at rate
			// 1.5 gives 150.
			int exp=Mathf.RoundToInt(GetMonsterExp(iu.iData.Rare)*GameMain.Inst.ExpRate);
			// Stages are checked for a new one only when ComputerLv returns true.
			if(GameMain.saveData.ComputerLv(exp))
			{
				if(UI_Main.Inst._StagePanel.CheckHasNewStage())
				{
					IshasNewStage=true;
				}
			}
			GameMain.Inst.Save();
			UI_Common.Inst.ShowGetDollHint(hints,iu,CloseHint);
			UI_Stage.Inst.UpdateStatus();
			GameMain.saveData.ClawHit++;
			SoundManager.Inst.PlaySound("s_501");
		}
	}

	void CloseHint()
	{
		if(IshasNewStage)
		{
			UI_Common.Inst.ShowFloatHint(2122);
			IshasNewStage=false;
		}
		MachineMain.Inst.SetActive(true);
		MachineMain.Inst.CheckStage();
	}

	public int GetMonsterExp(byte rare)
	{
		if(rare<=0)return 20;
		// Rarity 1 to 4 maps to 20, 30, 100 and 200; zero returns 20.
		int[] rare_experience=new int[]{20,30,100,200};
		return rare_experience[rare-1];
	}
}
