using UnityEngine;
using System.Collections.Generic;

public class ItemManager {

	public ItemManager()
	{

	}

	/// <summary>
	/// 暫時性，道具生成
	/// </summary>
	/// <returns>The item.</returns>
	/// <param name="ID">I.</param>
	/// <param name="Amount">Amount.</param>
	public static ItemUnit CreateItem (ushort ID , ushort Amount) //假生成道具
	{
		ItemData itd = DataTableManager.GetItemData(ID);
		ItemAbility itb = ItemAbility.ItemAbilityGerarator(itd);
		ItemUnit IU = new ItemUnit(itb);
		IU.iab.amount = (Amount<itd.StackAmount)?Amount:itd.StackAmount;
		return IU;
	}

	/// <summary>
	/// 吃掉道具物件 ， 作ItemManager.AddItem(格納容器.GetCollectionItems())
	/// </summary>
	/// <returns><c>true</c>, if item was added, <c>false</c> otherwise.</returns>
	/// <param name="uItem">U item.</param>
	public static bool AddItem(ItemUnit IU)
	{

		if(IU.Id == 0 )
		{
			Debug.Log("ID為0的道具");
			return false;
		}
		//增加錢
		if(IU.Id == 2602)
		{
			GameMain.Inst.AddMoney(IU.Amount);

			//更新UI
			UI_Main.Inst.UpdatePlayerInfo();
			return true;
		}
		switch(IU.Kind)
		{
		case 1:
		case 2:
		case 3:
		case 4:
			if(GameMain.Inst.EquipsRecord.ContainsKey(IU.Id))
			{
				GameMain.Inst.EquipsRecord[IU.Id].v1 ++;
			}
			else
			{
				GameMain.Inst.EquipsRecord.Add(IU.Id,new EffectValues(IU.Id,1,1));
			}	
			break;
		}

		foreach(ItemUnit iu in GameMain.Inst.ItemPack.Values)
		{
			if(iu.CombineAble(IU))
			{
				int exAmount = iu.Combine(IU.Amount);
				if(exAmount!=0)
				{
					IU.iab.amount = exAmount;
					GameMain.Inst.ItemPack.Add(IU.Uid,IU);
				}
				return true;
			}

		}

		GameMain.Inst.ItemPack.Add(IU.Uid,IU);

		return true;
	}

	/// <summary>
	/// //刪除道具 By UID
	/// </summary>
	/// <returns><c>true</c>, if item was deleted, <c>false</c> otherwise.</returns>
	/// <param name="uid">Uid.</param>
	public static bool DeleteItem(int uid)
	{
		if(GameMain.Inst.ItemPack.ContainsKey(uid))
		{
			GameMain.Inst.ItemPack.Remove(uid);
			return true;
		}
		else
		{
			Debug.Log("[ERROR]錯誤 UID不存在:" + uid);
			return false;
		}
	}


	/// <summary>
	/// 掃描道具，有此ID嗎?
	/// </summary>
	/// <returns><c>true</c>, if has item was checked, <c>false</c> otherwise.</returns>
	/// <param name="ID">I.</param>
	public static bool CheckHasItem(ushort id)//掃描道具，有此ID嗎?
	{
		foreach(ItemUnit iu in GameMain.Inst.ItemPack.Values) //遍武現有表格
		{
			if(iu.Id == id)return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// 查詢道具總數
	/// </summary>
	/// <returns>The item totaly.</returns>
	/// <param name="ID">Id.</param>
	/// <param name="check">If set to <c>true</c> 判斷此道具是否為裝備中或是caned 狀態</param>
	public static int GetItemTotaly(ushort id,bool check=false)//查詢道具總數
	{
		int am = 0 ;
		foreach(ItemUnit iu  in GameMain.Inst.ItemPack.Values)
		{
			if(iu.Id == id )
			{
				if(check)
				{
					if(iu.CheckIsEquiped()||iu.IsLocked)
					{
						Debug.Log("裝備或上鎖 略");
						continue;
					}
				}
				am += iu.Amount;
			}
			
		}
		
		
		return am;
	}
	
	//透過ID使用道具
	public static void UseItemTotaly(ushort ID , int Amount,bool check=false)//透過ID使用道具
	{
		
		if(ItemManager.GetItemTotaly(ID,check) < Amount){Debug.Log("道具數量不足, ID " +ID +"   數量 "+Amount);return;}
		
		List<int> allUeseUID = new List<int>();
		foreach(ItemUnit iu  in GameMain.Inst.ItemPack.Values)
		{
			if(iu.Id == ID)
			{
				if(check)
				{
					if(!iu.IsLocked&&!iu.CheckIsEquiped())
						allUeseUID.Add(iu.Uid);
				}
				else
				allUeseUID.Add(iu.Uid);
			}
			
		}
		
		int leftAmount = Amount;
		
		for(int i = 0;i<allUeseUID.Count;i++)
		{
			if(leftAmount >= GameMain.Inst.ItemPack[allUeseUID[i]].iab.amount)
			{
				leftAmount -= GameMain.Inst.ItemPack[allUeseUID[i]].iab.amount;
				//刪掉
				UseItem( allUeseUID[i] , GameMain.Inst.ItemPack[allUeseUID[i]].iab.amount);
			}
			else
			{
				GameMain.Inst.ItemPack[allUeseUID[i]].iab.amount -= (ushort)leftAmount;
				break;
			}
		}
		
	}//===========================  UseItem

	/// <summary>
	/// 使用道具 By UID
	/// </summary>
	/// <returns>剩餘 -1 為找不到這個品</returns>
	/// <param name="uid">Uid.</param>
	public static int UseItem(int uid)
	{
		if(GameMain.Inst.ItemPack.ContainsKey(uid))
		{
			GameMain.Inst.ItemPack[uid].iab.amount --;
			
			if(GameMain.Inst.ItemPack[uid].iab.amount == 0)
			{ 
				GameMain.Inst.ItemPack.Remove(uid);
				return 0;
			}
			else
			{
				return GameMain.Inst.ItemPack[uid].iab.amount;
			}
		}
		else
		{
			Debug.LogError("找不到道具 UID:"+uid);
			return -1;
		}
			
	}

	/// <summary>
	/// 使用道具 By UID with amount 
	/// </summary>
	/// <returns>The item.</returns>
	/// <param name="uid">Uid.</param>
	public static void UseItem(int uid , int Amount)//透過UID使用道具
	{
		if(GameMain.Inst.ItemPack.ContainsKey(uid))
		{
			GameMain.Inst.ItemPack[uid].iab.amount -= Amount;
			
			if(GameMain.Inst.ItemPack[uid].iab.amount == 0)
			{ 
				GameMain.Inst.ItemPack.Remove(uid);
				
			}
				
		}
		else
			Debug.LogError("找不到道具 UID:"+uid);
		
	}//===========================  UseItem
}
