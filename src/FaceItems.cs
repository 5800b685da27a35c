/*
 * Drives one selectable face icon. Init takes an effect record whose ParmA is the item shown.
 * CheckLock shows the lock when ParmB names a tag condition that is not yet met. CheckMask masks
 * every face except the one saved as current. OnClickCheck either shows the unlock hint or selects
 * this face, saves it and refreshes the status screen and the player's face.
 */
using UnityEngine;

public class FaceItems : MonoBehaviour {
    public UISprite _face;
    public GameObject _mask;    
    public GameObject _lock;
    public EffectData eData;
    public ushort ID;
    public void Init(EffectData edata) {
        eData = edata;
        ID = eData.ParmA;
        _face.spriteName = DataTableManager.GetItemData(eData.ParmA).Art;
        SetActive(true);
        _lock.SetActive(false);
    }
    public void CheckLock() {
       /// 假如有鎖定條件 確認是否達成條件
        _lock.SetActive(eData.ParmB == 0 ? false : !UI_TagManager.CheckTagCondictions(
            DataTableManager.GetEffDataData(eData.ParmB)));
    }
    public void CheckMask() {
        _mask.SetActive(GameMain.saveData.Face_id == ID ? false : true);
    }
    public void SetActive(bool value) {
        gameObject.SetActive(value);
    }
    public bool IsInClickRange(Vector3 Dragpos) {
        float XX = Dragpos.x;
        // The hit box has a half-width of 0.15 and its centre sits 0.02 left of the icon. With the
        // icon at x 1.00, a drag at x 1.10 gives |1.10 - 1.00 + 0.02| = 0.12, which is inside.
        XX = Mathf.Abs(XX - transform.position.x + 0.02f);
        float YY = Mathf.Abs(Dragpos.y - transform.position.y);
        return (XX < 0.15f && YY < 0.15f);
    }
    public void OnClickCheck() {
        //顯示鎖定訊息
        if (_lock.activeSelf) {
            EffectData ed = DataTableManager.GetEffDataData(eData.ParmB);
            // The text with ID 2107 has its %v replaced by the string whose ID is the condition's
            // ParmA.
            UI_Common.Inst.ShowCommonHint(DataTableManager.GetTableString(2107).Replace
                ("%v",DataTableManager.GetTableString(ed.ParmA)), null);
        } else {
            UI_Common.Inst.ShowFloatHint(2103);
         GameMain.saveData.Face_id = ID;
           UI_Status.Inst.Enter();
           UI_Main.Inst.movePlayer.LoadFace();
        }

    }
   
}
