/*
 * RankingData is a serializable summary of another player: name, money, level, equipment IDs, tag
 * and face. Its getters resolve the equipment IDs to item table rows. RankingItems fills one
 * ranking row from such a record. It sets the labels and then paints the outfit the same way the
 * player's own avatar is dressed: ID 0 means a default or blank sprite, and any other ID means the
 * item's Art.
 */
using UnityEngine;
using System;

[Serializable]
public class RankingData
{
    public int Uid;
    public string Name;
    public int Money;
    public int Lv;
    public ushort EquipClaw;
    public ushort EquipHead_Up;
    public ushort EquipHead_Down;
    public ushort EquipHead_Cloth;
    public ushort Tag_id;
    public ushort Face_id;

    public ItemData GetClaw()
    {
        return DataTableManager.GetItemData(EquipClaw);
    }

    public ItemData GetCloth()
    {
        return DataTableManager.GetItemData(EquipHead_Cloth);
    }

    public ItemData GetHead_Up()
    {
        return DataTableManager.GetItemData(EquipHead_Up);
    }

    public ItemData GetHead_Mid()
    {
        return DataTableManager.GetItemData(EquipHead_Down);
    }
}

public class RankingItems : MonoBehaviour
{
    public UILabel _name;
    public UILabel _money;
    public UILabel _claw_title;
    public UILabel _lv;
    public UILabel _no;
    public UILabel _tag;

    public UISprite _claw;
    public UISprite Head_Up;
    public UISprite Head_Mid;
    public UISprite Hand_L;
    public UISprite Head_R;
    public UISprite Body;
    public UISprite _Face;

    public bool IsActive { get { return gameObject.activeSelf; } }

    public void Init(RankingData rData)
    {
        // Table string 2084 is a template whose "%v" is replaced by the player's name.
        _name.text = DataTableManager.GetTableString(2084).Replace("%v", rData.Name);
        _money.text = rData.Money.ToString("N0") + " z";
        _lv.text = "Lv." + rData.Lv;
        // An empty claw slot clears the sprite instead of looking up item 0.
        _claw.spriteName = rData.EquipClaw != 0 ? rData.GetClaw().Art : string.Empty;
        _claw_title.text = DataTableManager.GetTableString(2083);

        _tag.text = LoadTag(rData.Tag_id);

        LoadCloth(rData.EquipHead_Cloth);
        LoadHeadUP(rData.EquipHead_Up);
        LoadHeadMid(rData.EquipHead_Down);
        LoadFace(rData.Face_id);
        SetActive(true);
    }

    public void SetNo(int n)
    {
        _no.text = @"No." + n;
    }


    public void SetActive(bool value)
    {
        gameObject.SetActive(value);
    }

    void LoadCloth(ushort id)
    {
        // With no cloth equipped the row falls back to "e_011"; only the body and the two hands
        // are set here.
        string body_art = @"e_011";
        if (id == 0)
        {

        }
        else
        {
            body_art = DataTableManager.GetItemData(id).Art;
        }
        Body.spriteName = body_art + "_body";
        Hand_L.spriteName = body_art + "_lefthand";
        Head_R.spriteName = body_art + "_righthand";
    }

    void LoadHeadUP(ushort id)
    {
        if (id == 0)
        {
            Head_Up.spriteName = string.Empty;
            return;
        }

        Head_Up.spriteName = DataTableManager.GetItemData(id).Art;
    }

    void LoadHeadMid(ushort id)
    {
        if (id == 0)
        {
            Head_Mid.spriteName = string.Empty;
            return;
        }

        Head_Mid.spriteName = DataTableManager.GetItemData(id).Art;
    }

    public void LoadFace(ushort id)
    {
        if (id == 0)
        {
            _Face.spriteName = "face";
            return;
        }

        _Face.spriteName = DataTableManager.GetItemData(id).Art;
    }

    public string LoadTag(ushort id)
    {
        // Tag ID 0 falls back to effect entry 1701, whose ParmA names the shown string.
        if (id == 0)
            return DataTableManager.GetTableString(DataTableManager.GetEffDataData(1701).ParmA);

        return DataTableManager.GetTableString(DataTableManager.GetEffDataData(id).ParmA);
    }

    public bool IsInRange(float y)
    {
        // Lets scrolling code find the row whose world y is within 0.1 of a given position.
        return Mathf.Abs(y - transform.position.y) <= 0.1f;
    }
}
