/*
 * Inventory grid cell showing one ItemUnit: its art, stack count, equipped label, lock icon,
 * enhancement suffix and a selection frame that Init clears. Position checks against a drag point
 * let the grid find the tapped or nearest slot, and trans and gobj are used in place of transform
 * and gameObject.
 */
using UnityEngine;

public class ItemSlot : MonoBehaviour {
	public ItemUnit iUnit;
	/// <summary>
	/// Holds the item's Uid, not its table id.
	/// </summary>
	public int ID;
	public UISprite _pic;
	public UILabel _amount;
	public UILabel _equiped;
	public GameObject _lock;
	public GameObject _Sel;
	public UILabel _enhance;
	public Transform trans;
	public GameObject gobj;

	public bool IsActive{
		get{
			return gobj.activeSelf;
		}
	}

	public void Init(ItemUnit iu)
	{
		ID=iu.Uid;
		iUnit=iu;
		ItemData td=iu.iData;
		_pic.spriteName=td.Art;
		_amount.text="x"+iu.Amount;

		SetActive(true);
		_equiped.text=DataTableManager.GetTableString(2045);
		_equiped.gameObject.SetActive(iu.CheckIsEquiped());
		_lock.SetActive(iu.IsLocked);
		_enhance.text=iu.EnhanceStr;
		SetSelActive(false);
	}

	public void SetEmpty()
	{
	}

	public void Refresh()
	{
	}

	public float GetMagnitude(Vector3 Dragpos)
	{
		return (trans.position - Dragpos).magnitude;
	}

	public void SetSelActive(bool value)
	{
		_Sel.SetActive(value);
	}

	public void SetActive(bool value)
	{
		// Calls SetActive only when the state actually changes.
		if(value!= gobj.activeSelf)
		{
			gobj.SetActive(value);
		}
	}

	public bool IsInClickRange(Vector3 Dragpos)
	{
		// The hit box is plus or minus 0.09 around a centre shifted 0.01 left of and 0.01 above
		// the slot.
		float xdis=Mathf.Abs(Dragpos.x-trans.position.x+0.01F);
		float ydis=Mathf.Abs(Dragpos.y-trans.position.y-0.01F);
		return xdis<0.09F && ydis<0.09F;//点击这个区域里算是有效
	}

	public bool CheckHorizon()
	{
		return Mathf.Abs(trans.position.x)<1.5F;//判定是否在孔范围内
	}
	
	public bool CheckVerticle(float y)
	{
		return Mathf.Abs(trans.position.y-y) <1.5F;//判定是否在孔范围内
	}
}
