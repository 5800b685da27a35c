/*
 * Runtime wrapper around a saved ItemAbility: stack size, lock, enhancement level and unique id
 * live in the ability, while name, art, stats and stack limit are looked up from the item table by
 * id on every access. Str and Luk grow by 30% per enhancement level, and Combine fills a stack up
 * to its table limit.
 */
using UnityEngine;

public class ItemUnit  {
	public ItemAbility iab;
	
	public ItemUnit()
	{
		this.iab=new ItemAbility();
	}

	public ItemUnit(ItemAbility ab)
	{
		this.iab=ab;
	}

	public string Name
	{
		get
		{
			return DataTableManager.GetTableString(iData.NameID);
		}
	}

	public int Uid
	{
		get{
			return iab.uid;
		}
	}
	public ushort Id
	{
		get{
			return iab.id;
		}
	}
	
	public ItemData iData
	{
		get{
			return DataTableManager.GetItemData(this.Id);
		}
	}

	public int Amount{
		get{
			return iab.amount;
		}
	}

	public string Art{
		get{
			return iData.Art;
		}
	}

	public string Dis
	{
		get
		{
			return DataTableManager.GetTableString(iData.Discript);
		}
	}
	public byte Kind
	{
		get{
			return iData.Kind;
		}
	}
	public ushort Str
	{
		get{
			// E.g. Str 100 at +2 gives 100 × 1.6 = 160; the cast truncates any fraction.
			return (ushort)(iData.Str*(1+iab.ens*0.3f));
		}
	}
	public ushort Spd
	{
		get{
			return iData.Spd;
		}
	}
	public ushort Luk
	{
		get{
			return (ushort)(iData.Luk*(1+iab.ens*0.3f));
		}
	}

	public bool IsLocked{
		get{
			return iab.isLock;
		}
	}

	public uint Price{
		get{
			return iData.Price;
		}
	}

	public ushort Enhance{
		get{
			return iab.ens;
		}
	}

	public string EnhanceStr{
		get{
			string s=Enhance!=0?"+"+Enhance:string.Empty;
			return s;
		}
	}

	/// <summary>
	/// Adds the given amount to this stack up to its limit and returns what is left over.
	/// </summary>
	/// <param name="value">Amount to add.</param>
	public int Combine(int value)
	{
		// Room left in the stack; e.g. a limit of 99 holding 95, given 10, fills to 99 and returns
		// 6.
		int dif=iData.StackAmount-iab.amount;
		if(value <= dif)
		{
			iab.amount+=value;
			return 0;
		}
		else
		{
			iab.amount=iData.StackAmount;
			return value-dif;
		}
	}

	public bool CombineAble(ItemUnit compare)
	{
		return compare.Id==this.Id && iab.amount < iData.StackAmount;
	}

	public bool CheckIsEquiped()
	{
		byte kind=Kind;
		if(kind==1||kind==2||kind==3||kind==4)
		{
			// Kinds 1 to 4 map to equipment slots 0 to 3; the item counts as equipped when that
			// slot holds its Uid.
			int eItemID=GameMain.Inst.GetEquipID(kind-1);
			return eItemID==Uid;
		}
		return false;
	}

	public bool CheckIsEquipment()
	{
		byte kind=Kind;
		return kind==1||kind==2||kind==3||kind==4;
	}

	public void SetLock(bool value)
	{
		iab.isLock=value;
	}
}

[System.Serializable]
public class ItemAbility{
	public int uid;
	public ushort id;
	public int amount;
	public bool isLock;
	public ushort ens;//强化

	public ItemAbility()
	{
	}

	/// <summary>
	/// Each generated ability takes a new uid from the save data; amount, lock and enhancement keep
	/// their defaults.
	/// </summary>
	public static ItemAbility ItemAbilityGerarator(ItemData ida)
	{
		ItemAbility ia=new ItemAbility();
		ia.uid=GameMain.saveData.GetNewUid();
		ia.id=ida.ID;
		return ia;
	}
}
