/*
 * Collection-book cell for one item: entries present in IllasRecord show in full colour, absent
 * ones as a black silhouette, and a New tag marks entries whose v2 flag is still 0. Clicking a
 * recorded entry pays a one-time reward of 10 money and sets v2 to 1, so neither the reward nor
 * the tag comes back.
 */
using UnityEngine;

public class Illas_items : MonoBehaviour {//Item Prefab
	public ushort ID;
	public UILabel _No;
	public UISprite _Pic;
	public GameObject _New;

	public ItemData iData=null;
	/// <summary>
	/// A cell with ID 0 is treated as empty.
	/// </summary>
	public bool Disable{
		get{
			return ID==0;
		}
	}

	public bool IsCloth
	{
		get{
			return iData.Kind==1||iData.Kind==2||iData.Kind==3||iData.Kind==4;//不是道具（道具没图鉴）
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Init(ItemData idata)
	{
		this.ID=idata.ID;
		this.gameObject.SetActive(true);
		this.iData=idata;
		_Pic.spriteName=idata.Art;
		if(GameMain.Inst.IllasRecord.ContainsKey(this.ID))
		{
			_Pic.color=Color.white;
			_New.SetActive(GameMain.Inst.IllasRecord[ID].v2==0);
		}
		else
		{
			_Pic.color=Color.black;
			_New.SetActive(false);
		}
	}

	public void SetNo(int i)
	{
		_No.text=i.ToString("000");
	}

	public bool IsInClickRange(Vector3 Dragpos)
	{
		// The hit box is plus or minus 0.15 on each axis, with its centre shifted 0.02 to the left
		// of the cell.
		float xdis=Mathf.Abs(Dragpos.x-this.transform.position.x+0.02F);
		float ydis=Mathf.Abs(Dragpos.y-this.transform.position.y);
		return xdis<0.15F && ydis<0.15F;//点击这个区域里算是有效
	}
	
	public bool CheckVerticleRange(float y)
	{
		return Mathf.Abs(this.transform.position.y-y) <1.5F;
	}

	public bool ClickEvent()
	{
		if(GameMain.Inst.IllasRecord.ContainsKey(iData.ID))
		{
			print("Click:"+iData.ID);
			if(GameMain.Inst.IllasRecord[ID].v2==0)
			{
				UI_Common.Inst.ShowFloatHint("[FFFF00]"+DataTableManager.GetTableString(2019)+" 10");
				GameMain.Inst.AddMoney(10,true);
				UI_Main.Inst.UpdatePlayerInfo();
			}
			GameMain.Inst.IllasRecord[ID].v2=1;
			// Returns whether the entry has been caught; the false branch shows the not-caught
			// hint first.
			return true;
		}
		else{
			UI_Common.Inst.ShowCommonHint(2092,null);
			return false;
		}
	}

	public void SetActive(bool value)
	{
		this.gameObject.SetActive(value);
	}

	public void CheckIlla()
	{
		if(GameMain.Inst.IllasRecord.ContainsKey(ID))
		{
			_Pic.color=Color.white;
		}
		else
		{
			_Pic.color=Color.black;
		}
	}

	/// <summary>
	/// Same as CheckIlla, but checks EquipsRecord.
	/// </summary>
	public void CheckEquipIlla()
	{
		if(GameMain.Inst.EquipsRecord.ContainsKey(ID))
		{
			_Pic.color=Color.white;
		}
		else
		{
			_Pic.color=Color.black;
		}
	}
}
