/*
 * Walks the avatar sideways toward a target point and dresses it from the current save data. Wake
 * must run first, because it caches the transform and the Animator of playerInst that the other
 * methods use. SendMove sets the target, plays the walk animation and mirrors the avatar. Update
 * then eases the avatar toward the target each frame until the x gap is under 0.05, when it plays
 * idle and restores the scale. The Load methods read equipment and face IDs and write sprite names
 * onto child sprites found by path under playerInst, and LoadAll applies all four.
 */
using UnityEngine;

public class MovePlayer : MonoBehaviour
{
    public Animator Anim;
    public Vector3 Target;
    bool IsStart;
    float Dis;
    public Transform trans;
    public Transform playerInst;
    public UISprite _face;

    public void Wake()
    {
        trans = this.transform;
        Anim = playerInst.GetComponent<Animator>();
    }

	// Update is called once per frame
	void Update ()
    {
        if (IsStart)
        {
            // Only the x distance is measured, so the stop test ignores any y or z gap to Target.
            Dis = Mathf.Abs(trans.position.x - Target.x);
            if (Dis < 0.05f)
            {
                IsStart = false;
                Anim.Play("Chick_Idle");
                playerInst.localScale = Vector3.one;
            }
            else
            {
                // Dividing by Dis keeps the step close to 0.7 units per second: with Dis 2 and a
                // 0.02 s frame the factor is 0.007, so the avatar moves about 0.014.
                trans.position = Vector3.Lerp(trans.position, Target, GameMain.CacheDeltaTime * 0.7f / Dis);
            }

        }
	}

    public void SendMove(Vector3 pos)
    {
        Vector3 v = trans.position;
        // Targets within 0.1 on x are ignored, which is wider than the 0.05 stop threshold in
        // Update.
        if (Mathf.Abs(v.x - pos.x) < 0.1f)
            return;

        Target = pos;
        IsStart = true;
        Anim.Play("Chick_Walk");
        // A negative x scale mirrors the avatar so it faces left when the target lies to its left.
        playerInst.localScale = pos.x < trans.position.x ? new Vector3(-1, 1, 1) : Vector3.one;
    }

    public void LoadEquipHead()
    {
        UISprite head_up = playerInst.Find("Root/Head/Head/Head_Up").GetComponent<UISprite>();
        int equip = GameMain.Inst.GetEquipID(1);
        if (equip == 0)
        {
            head_up.spriteName = string.Empty;
            return;
        }

        head_up.spriteName = GameMain.Inst.ItemPack[equip].Art;

    }

    public void LoadEquipHead_Mid()
    {
        UISprite head_mid = playerInst.Find("Root/Head/Head/Head_Mid").GetComponent<UISprite>();
        int equip = GameMain.Inst.GetEquipID(3);
        if (equip == 0)
        {
            head_mid.spriteName = string.Empty;
            return;
        }

        head_mid.spriteName = GameMain.Inst.ItemPack[equip].Art;
    }

    public void LoadEquipCloth()
    {
        int equip = GameMain.Inst.GetEquipID(2);
        // "e_011" is the body art used when nothing is equipped; each body part's sprite is this
        // art name plus a part suffix.
        string body_art = @"e_011";
        if (equip == 0)
        {
            
        }
        else
        {
            body_art = GameMain.Inst.ItemPack[equip].Art;
        }

        playerInst.Find("Root/Body").GetComponent<UISprite>().spriteName = body_art + "_body";
        playerInst.Find("Root/LegR/LegR").GetComponent<UISprite>().spriteName = body_art + "_leftleg";
        playerInst.Find("Root/LegL").GetComponent<UISprite>().spriteName = body_art + "_rightleg";
        playerInst.Find("Root/HandL").GetComponent<UISprite>().spriteName = body_art + "_lefthand";
        playerInst.Find("Root/HandR").GetComponent<UISprite>().spriteName = body_art + "_righthand";
    }
    #region Face
    /// <summary>
    /// 更換玩家臉
    /// </summary>
    public void LoadFace()
    {
        if (GameMain.saveData.Face_id == 0)
        {
            _face.spriteName = "face";
            return;
        }

        // A non-zero face ID is looked up in the item table and its Art becomes the face sprite; 0
        // keeps the plain "face" sprite.
        _face.spriteName = DataTableManager.GetItemData((uint)GameMain.saveData.Face_id).Art;
    }
    #endregion

    public void LoadAll()
    {
        LoadFace();
        LoadEquipCloth();
        LoadEquipHead();
        LoadEquipHead_Mid();
    }
}
