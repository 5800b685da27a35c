/*
 * Controls one physical doll object. Init reads the item data for an ID and attaches its art
 * object as a child, taking that object's collider and first child as the reference point for
 * distance checks. SetCatch and SetRelease switch between kinematic with the collider off and
 * normal physics with the collider on. Wake must run first, because Pos, IsActive, Init, SetPos
 * and SetParent use the cached transform and game object.
 */
using UnityEngine;

public class DollInst : MonoBehaviour
{
    public ushort ID;
    public Collider2D _collider;
    public Rigidbody2D _rigibody;
    private GameObject gobj;
    private Transform trans;
    public SpriteRenderer _sprite;
    public Transform _point;
    public int Weight;
    public void Wake()
    {
        gobj = gameObject;
        trans = transform;
    }


    public Vector3 Pos { get { return trans.position; } }
    public bool IsActive { get { return gobj.activeSelf; } }
    //// Update is called once per frame
    void Update()
    {

    }
    public void Init(ushort id)
    {
        ID = id;
        ItemData data = DataTableManager.GetItemData(ID);
        // With more than one child present, the first child is treated as art from an earlier Init
        // and destroyed before the new art is attached.
        if (trans.childCount > 1) {
            Destroy(trans.GetChild(0).gameObject);
        }
        GameObject tmpObj = MachineMain.Inst.GetDollSprite(data.Art);
        tmpObj.transform.parent = trans;
        tmpObj.transform.localPosition = Vector3.zero;
        _collider = tmpObj.GetComponent<Collider2D>();
        _point = tmpObj.transform.GetChild(0);
        ///預設為12 玩家為13
        tmpObj.GetComponent<SpriteRenderer>().sortingOrder = 12;
        Weight = (int)data.Weight;
    }
    public void SetPos(float x, float y, float rotZ)
    {
        trans.position = new Vector3(x, y, 0f);
        trans.localEulerAngles = new Vector3(0f, 0f, rotZ);
    }

    public bool CheckDis(Vector3 pos)
    {
        // The catch radius is 0.45 world units around the reference point. GetDis returns the same
        // distance without the threshold.
        return (_point.position - pos).magnitude <= 0.45f;
    }
    public float GetDis(Vector3 pos) {
        return (_point.position - pos).magnitude;
    }
    public void SetCatch()
    {
        _rigibody.isKinematic = true;
        _collider.enabled = false;
    }
    public void SetRelease()
    {
        _rigibody.isKinematic = false;
        _collider.enabled = true;
    }
    public void SetParent(Transform p)
    {
        trans.parent = p;
    }
    public void SetActive(bool value)
    {
        gameObject.SetActive(value);
    }
}
