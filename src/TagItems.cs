/*
 * Drives one row of the tag list. Init shows the tag text and its condition string from
 * UI_TagManager, and SetEnable greys out rows that cannot be chosen. A click on an enabled row
 * stores its ID in saveData.Tag_id and moves the manager's marker under this row; a disabled row
 * only shows its condition. The save runs in both cases.
 */
using UnityEngine;

public class TagItems : MonoBehaviour
{

    public UILabel _content;

    public UILabel _condition;

    public bool IsActive
    {
        get { return gameObject.activeSelf; }
    }

    public bool IsEnable = false;

    /// <summary>
    /// Tag entry whose ParmA is the text string ID and whose ID is stored when the tag is chosen.
    /// </summary>
    public EffectData eData;

    public void Init(EffectData edata)
    {
        eData = edata;
        _content.text = DataTableManager.GetTableString(edata.ParmA);
        _condition.text = UI_TagManager.Inst.GetCheckTagCondictionsStr(eData);
        SetActive(true);
    }


    void Update()
    {
    }

    public void SetEnable(bool value)
    {
        IsEnable = value;
        if (value)
        {
            _content.color = Color.white;
        }
        else
        {
            _content.color = Color.gray;
        }
    }

    public void SetActive(bool value)
    {
        gameObject.SetActive(value);
    }

    public bool IsInRange(float y)
    {
        // Hit test on y alone: within 0.1 of the row's y shifted by 0.01.
        return Mathf.Abs(y - transform.position.y - 0.01f) <= 0.1f;
    }


    public void CheckClickEvent()
    {
        if (IsEnable)
        {
            UI_Common.Inst.ShowFloatHint(DataTableManager.GetTableString(2104).Replace("%v", _content.text));
            GameMain.saveData.Tag_id = eData.ID;
            SetAsParent(UI_TagManager.Inst._Point);
            UI_Main.Inst.UpdatePlayerInfo();
        }
        else
        {
            UI_Common.Inst.ShowCommonHint(UI_TagManager.Inst.GetCheckTagCondictionsStr(eData));
        }
        GameMain.Inst.Save();
    }

    public void SetAsParent(Transform son)
    {
        // Reparents the marker and zeroes its local position so it sits on this row's origin.
        son.parent = transform;
        son.localPosition = Vector3.zero;
    }

}
