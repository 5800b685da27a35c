/*
 * Seven-day login reward window. LoginCheck asks the server for the login day count through
 * CorutineInstance. LoginCheckBack opens the window only when the returned count is higher than
 * the saved login_days. Enter lays out the weekly rewards from effect group 59 and marks today's
 * slot. When GetReward is set, Close grants that slot's reward once, then destroys the UI.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_DayReward : MonoBehaviour
{
    public static UI_DayReward Inst = null;
    public Transform _grid;
    bool GetReward = false;
    int currentDays = 0;
    List<EffectData> list = new List<EffectData>();
    
    public void Wake()
    {
        Inst = this;        
        GetReward = false;
    }

    void Update()
    {
        
    }

    /// <summary>
    /// Maps the day count onto slots 0 to 6: day 3 gives 2, day 8 gives 0, and day 7 gives 7 % 7 -
    /// 1 = -1, which becomes 6. Passing useReward false shows the window without granting anything
    /// on close.
    /// </summary>
    public void Enter(int day,bool useReward=true)
    {
        GetReward = useReward;
        this.gameObject.SetActive(true);
        currentDays = day % 7 - 1;
        if (currentDays == -1)
        {
            currentDays = 6;
        }
        list = DataTableManager.GetEffectGroup(59);
        // One grid child per effect entry, with ParmB as the item ID and ParmC as the amount; an
        // amount of 1 gets no suffix. Slots up to today are unlocked and labelled 2063, later
        // slots are locked with an empty day label.
        for (int i = 0; i < list.Count; i++)
        {
            Transform t = _grid.GetChild(i);
            ItemData id = DataTableManager.GetItemData(list[i].ParmB);
            t.Find("Pic").GetComponent<UISprite>().spriteName = id.Art;
            string str = list[i].ParmC != 1 ? " x" + list[i].ParmC : string.Empty;
            TransformUtil.SetNGUILabel(t.Find("Label"), id.GetName()+str);
            TransformUtil.SetActive(t.Find("Lock"), currentDays >= i?false:true);
            if (currentDays >= i)
            {
                TransformUtil.SetNGUILabel(t.Find("Day"), 2063);
            }
            else
            {
                TransformUtil.SetNGUILabel(t.Find("Day"), string.Empty);
            }
        }
        // After the loop, today's slot label is overwritten with string 2188.
        TransformUtil.SetNGUILabel(_grid.GetChild(currentDays).Find("Day"), 2188);
        // %v in string 2187 is replaced by the raw day count, not the slot index.
        TransformUtil.SetNGUILabel(transform.Find("Panel/Msg"), DataTableManager.GetTableString(2187).Replace("%v",day+string.Empty));
        TransformUtil.SetNGUILabel(transform.Find("Panel/Title/Label"), 2186);
    }

    public void Close()
    {
        if (GetReward)
        {
            // Item IDs 611 to 613 are not granted themselves: their Str selects another effect
            // group, and the entry picked by RandEffectIndex is granted instead. list is replaced
            // here, so the weekly entries are gone after this branch.
            if (list[currentDays].ParmB == 611 || list[currentDays].ParmB == 612 || list[currentDays].ParmB == 613)
            {
                ItemData id = DataTableManager.GetItemData(list[currentDays].ParmB);
                list = DataTableManager.GetEffectGroup((byte)id.Str);
                int p = CommonFunction.RandEffectIndex(list);
                ItemUnit iu2 = ItemManager.CreateItem(list[p].ParmB, (ushort)list[p].ParmC);
                ItemManager.AddItem(iu2);
                UI_Common.Inst.ShowGetItemHint(iu2);
            }
            else
            {
                ItemUnit iu1 = ItemManager.CreateItem(list[currentDays].ParmB, (ushort)list[currentDays].ParmC);
                ItemManager.AddItem(iu1);
                UI_Common.Inst.ShowGetItemHint(iu1);
            }
            SoundManager.Inst.PlaySound("money2");
            // Cleared so that the reward is granted at most once per Enter.
            GetReward = false;
            GameMain.Inst.Save();
        }
        GameMain.Inst.DestroyUI(UIMember.UI_DayReward);
    }

    /// <summary>
    /// The callback delegate is cached in a static field, so repeated checks reuse one instance.
    /// </summary>
    static CorutineInstance.OnRequestCallback dx = null;
    public static void LoginCheck()
    {
        CorutineInstance mt = CorutineInstance.Inst;
        if (dx == null)
        {
            dx = new CorutineInstance.OnRequestCallback(LoginCheckBack);
        }
        mt.SendGetDailyCheckRequest(dx);
    }

    /// <summary>
    /// A reply of "-1" or a non-numeric reply is ignored. login_days is raised before the window
    /// opens, so a repeat reply with the same count does not open it again.
    /// </summary>
    public static void LoginCheckBack(string data)
    {
        print(data);
        if (data != "-1")
        {
            int d = 0;
            if (int.TryParse(data, out d))
            {
                if (d > GameMain.saveData.login_days)
                {
                    GameMain.saveData.login_days = d;
                    GameObject g = GameMain.Inst.LoadUIPrefab(UIMember.UI_DayReward);
                    g.GetComponent<UI_DayReward>().Wake();
                    Inst.Enter(d);
                }
            }
        }
    }
}
