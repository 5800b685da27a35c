/*
 * Responds to a click on an NPC trigger by showing the events UI for that NPC, updating its stored
 * level record, hiding the trigger and saving.
 */
using UnityEngine;
using System;

public class CheckSpecialEvents : MonoBehaviour
{
    public ushort NpcID;

    void Start()
    {

    }

    void Update()
    {

    }

    public void ClickEvent()
    {
        // A zero NpcID makes the click do nothing.
        if (NpcID != 0)
        {
            GameMain.Inst.LoadUIPrefab(UIMember.UI_Events);
            // Upgrade the values of NPC 
            UI_Events.Inst.Show(NpcID);
            GameMain.Inst.GetNpcLv(NpcID).v2 = 0x2;
            DateTime now = DateTime.Now;
            // Stores the year, month and day joined by slashes, with no zero padding.
            GameMain.Inst.GetNpcLv(NpcID).v4 = now.Year + @"/" + now.Month + @"/" + now.Day;
            this.gameObject.SetActive(false);

            if (NpcID == 207)
            {
                GameMain.Inst.GetNpcLv(208).v2 = 0x2;
            }

            // Save Data
            GameMain.Inst.Save();
        }
    }
}
