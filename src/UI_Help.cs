/*
 * Shows a help list built from effect group 255, one row per entry, and hides the shared menu
 * while it is open. Awake keeps the grid's first child as the starting row, and Enter passes the
 * row list to CommonInitSize before filling one row per entry. A panel click picks the row nearest
 * the click's height. That row either opens the daily reward window, asks to open a link, or shows
 * a text hint.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_Help : MonoBehaviour {

    public static UI_Help Inst;
    public UIGrid _grid;
    private List<Transform> _items = new List<Transform>();

    private void Awake()
    {
        Inst = this;
        _items.Add(_grid.transform.GetChild(0));
    }
	
	// Update is called once per frame
	void Update () 
	{
	
	}

    public void Enter()
    {
        gameObject.SetActive(true);
        UI_Common.Inst.SetMenuActive(false);
        List<EffectData> t = DataTableManager.GetEffectGroup(255);
        CommonFunction.CommonInitSize(t.Count, _items, _grid);
        for (int i = 0; i < t.Count; ++i)
        {
            Transform trans = _items[i];
            trans.SetActive(true);
            // The row name holds the entry ID so ShowHint can parse it back; a non-numeric name
            // makes ushort.Parse throw.
            trans.name = t[i].ID + string.Empty;
            trans.Find("Label").SetNGUILabel(t[i].ParmA);
        }
    }

    public void Close()
    {
        GameMain.Inst.DestroyUI(UIMember.UI_Help);
        UI_Common.Inst.SetMenuActive(true);
    }

    private string goUrl = string.Empty;
    public void OnPanelClick()
    {
        Vector3 worldPos = GameMain.GetUICamClickPos();
        float y = worldPos.y;
        for (int i = 0; i < _items.Count; ++i)
        {
            // Only vertical distance counts, and the first row within 0.07 world units wins.
            if (Mathf.Abs(_items[i].position.y - y) < 0.07f)
            {
                TransformUtil.PlayerTweenScale(_items[i]);
                ShowHint(_items[i].name);
                break;
            }
        }
    }

    private void ShowHint(string name)
    {
        ushort id = ushort.Parse(name);
        // ID 65005 opens the daily reward window instead of a hint.
        if (id == 65005)
        {
            ShowDailyCheck();
            return;
        }
        EffectData data = DataTableManager.GetEffDataData(id);
        // A nonzero ParmC is a table string id for a link, kept in goUrl until the confirm
        // callback opens it.
        if (data.ParmC != 0)
        {
            goUrl = DataTableManager.GetTableString(data.ParmC);
            UI_Common.Inst.ShowConfirmWindow(DataTableManager.GetTableString(2136) + "\n[43b2e8]" + goUrl, ConfirmGoUrl, null);
        }
        else
        {
            UI_Common.Inst.ShowCommonHint(data.ParmB, null);
        }
    }

    private void ShowDailyCheck()
    {
        GameObject go = GameMain.Inst.LoadUIPrefab(UIMember.UI_DayReward);
        UI_DayReward util = go.GetComponent<UI_DayReward>();
        util.Wake();
        UI_DayReward.Inst.Enter(GameMain.saveData.login_days, false);
        // Help is destroyed only after the reward window has been entered.
        Close();
    }

    private void ConfirmGoUrl()
    {
        Application.OpenURL(goUrl);
    }


}
