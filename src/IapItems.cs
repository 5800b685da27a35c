/*
 * Shop entry for one in-app purchase, filled from an effect-table row whose ParmA is the item,
 * ParmH the name string and Discript the description. Tapping runs CheckBuy, which blocks a
 * one-time item (ParmE 1) that is already owned, then asks for confirmation before passing the
 * row's ID to UI_IAP.
 */
using UnityEngine;

public class IapItems : MonoBehaviour {
	public UISprite _pic;
	public UILabel _name;
	public UILabel _dis;
	public UILabel _Price;

	public EffectData eData=null;

	public bool IsAtive{
		get{
			return this.gameObject.activeSelf;
		}
	}

	public void Init(EffectData edata)
	{
		eData=edata;
		ItemData td=DataTableManager.GetItemData(edata.ParmA);
		_pic.spriteName=td.Art;
		_name.text=DataTableManager.GetTableString((ushort)edata.ParmH);
		_dis.text=DataTableManager.GetTableString(edata.Discript);
		SetActive(true);
	}

	public void SetPrice(string price)
	{
		_Price.text=price;
	}

	public void SetActive(bool value)
	{
		this.gameObject.SetActive(value);
	}

	public bool IsInRange(float y)
	{
		// Counts as in range within 0.16 world units vertically.
		return Mathf.Abs(this.transform.position.y-y)<= 0.16f;
	}
	
	public void CheckBuy()
	{
		if(eData.ParmE==1&&ItemManager.CheckHasItem(eData.ParmA))
		{
			UI_Common.Inst.ShowCommonHint((ushort)2066,null);
		}
		else{
			UI_Common.Inst.ShowConfirmWindow(_name.text+"\n[FFFF00]"+DataTableManager.GetTableString(2036),ConfirmBuy);
		}
	}

	public void ConfirmBuy()
	{
		UI_IAP.Inst.BuyItem(eData.ID);
	}
}
