/*
 * The collection book: one numbered Illas_items cell per collection item. A tap on the panel
 * finds the cell under the pointer and runs its ClickEvent; closing shows the menu again and
 * calls onIllaClose once.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_Illas : MonoBehaviour
{
    public static UI_Illas Inst;

    public delegate void OnIllaClose();
    public OnIllaClose onIllaClose = null;

    private UIGrid _grid;
    private List<Illas_items> _items = new List<Illas_items>();

    void Awake()
    {
        Inst = this;
        _grid = transform.Find("Scroll View/Grid").GetComponent<UIGrid>();
        _items.Add(_grid.GetChild(0).GetComponent<Illas_items>());
    }

    public void Enter()
    {
        UI_Common.Inst.SetMenuActive(false);
        List<ItemData> list = DataTableManager.GetIllasItem();
        CommonFunction.CommonInitSize<Illas_items>(list.Count, _items, _grid);
        for (int i = 0; i < _items.Count; i++)
        {
            if (i < list.Count)
            {
                _items[i].Init(list[i]);
                _items[i].SetNo(i + 1);
            }
            else
            {
                _items[i].SetActive(false);
            }
        }
        _grid.Reposition();
    }

    public void OnPanelClick()
    {
        Vector3 pos = GameMain.GetUICamClickPos();
        for (int i = 0; i < _items.Count; i++)
        {
            if (_items[i].gameObject.activeSelf && _items[i].IsInClickRange(pos))
            {
                _items[i].ClickEvent();
                break;
            }
        }
    }

    public void Close()
    {
        gameObject.SetActive(false);
        UI_Common.Inst.SetMenuActive(true);

        if (onIllaClose != null)
        {
            onIllaClose();
            onIllaClose = null;
        }
    }
}
