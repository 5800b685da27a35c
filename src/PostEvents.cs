/*
 * Turns a notice sprite with a non-zero ID into a button by adding a collider sized to the sprite
 * and an NGUI click trigger. A click pauses MachineMain and shows the dialogue from the effect
 * entry's ParmA. When the entry has a reward item, a random roll can lead on to a confirm window
 * showing a link. Accepting it grants the item, opens the link and saves. Every path ends in
 * AfterEvent, which reactivates MachineMain.
 */
using UnityEngine;

public class PostEvents : MonoBehaviour
{
    public ushort ID;
	// Use this for initialization
	void Start ()
    {
        if (ID == 0)
            return;

        UISprite icon = GetComponent<UISprite>();
        BoxCollider box = gameObject.AddComponent<BoxCollider>();
        box.size = new Vector3(icon.localSize.x, icon.localSize.y,0);
        UIEventTrigger trigger = gameObject.AddComponent<UIEventTrigger>();
        EventDelegate.Add(trigger.onClick, ClickEvent);
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    public void ClickEvent()
    {
        if (ID == 0)
            return;

        EffectData ed = DataTableManager.GetEffDataData(ID);

        MachineMain.Inst.SetActive(false);

        // Random.Range over ints excludes 1001, so the roll is 0 to 1000 and ParmD 500 gives about
        // a 50% chance of offering the link.
        if (ed.ParmB != 0 && Random.Range(0,1001) < ed.ParmD)
        {
            DialogueProcess.Inst.ShowDialogue(ed.ParmA, GoUrl);
        }
        else
        {
            DialogueProcess.Inst.ShowDialogue(ed.ParmA, AfterEvent);
        }
        
    }

    void GoUrl()
    {
        EffectData ed = DataTableManager.GetEffDataData(ID);
        string url = DataTableManager.GetTableString(ed.ParmE);
        UI_Common.Inst.ShowConfirmWindow(DataTableManager.GetTableString(2136) + "\n" + "[u][608FFF]" + url, GetReward, AfterEvent);
    }

    void GetReward()
    {
        EffectData ed = DataTableManager.GetEffDataData(ID);
        var item = ItemManager.CreateItem(ed.ParmB, (ushort)ed.ParmC);
        ItemManager.AddItem(item);

        // AfterEvent is passed as the hint's callback so MachineMain resumes only when the hint
        // closes.
        UI_Common.Inst.ShowGetItemHint(item, AfterEvent);

        string url = DataTableManager.GetTableString(ed.ParmE);
        Application.OpenURL(url);

        UI_Stage.Inst.UpdateStatus();

        GameMain.Inst.Save();
    }

    void AfterEvent()
    {
        MachineMain.Inst.SetActive(true);
    }
}
