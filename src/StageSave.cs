/*
 * Stores one stage's rolled state: the doll IDs with position and rotation arrays, the time of the
 * roll and the refresh period in minutes. Init rolls new dolls, CheckExpire reports when a reroll
 * is due, and GetTimeStamp shows the minutes left. The class is marked Serializable.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

[System.Serializable]
public class StageSave {

    public int ID;
    /// <summary>
    /// Creation time in DateTime ticks; 0 means never rolled, which CheckExpire treats as expired.
    /// </summary>
    public long ticks;
    /// <summary>
    /// Refresh period in minutes, compared against the elapsed time since ticks.
    /// </summary>
    public ushort RefreshTimes;
	public bool IsGet;
	public int clearTimes;

    /// <summary>
    /// dolls, posX, posY and RotZ are indexed by the same slot; they start empty so GetAppearDolls
    /// works before Init.
    /// </summary>
    public ushort[] dolls = new ushort[0];
    public float[] posX = new float[0];
    public float[] posY = new float[0];
    public float[] RotZ = new float[0];

    public StageSave()
    { }

    public StageSave(int id)
    {
        ID = id;
    }

    public void InitArray(int size)
    {
        // All four arrays get the same length, which keeps them aligned by slot.
        dolls = new ushort[size];
        posX = new float[size];
        posY = new float[size];
        RotZ = new float[size];
    }

    /// <summary>
    /// InitDollArray
    /// </summary>
    /// <param name="lv"></param>
    public void Init(ushort lv)
    {
        Debug.Log("--Asigh New StageSave--");
        ticks = DateTime.Now.Ticks;
        List<StageData> sData = DataTableManager.GetStageGroup(lv);
        // The doll count comes from TotalyAmount of one random row in the level group.
        int index = sData[UnityEngine.Random.Range(0, sData.Count)].TotalyAmount;
        InitArray(index);

        List<ushort> itemHad = new List<ushort>();

        for (int i = 0; i < index; i++)
        {
            // Each slot is filled independently by a Rate1-weighted pick, so the same doll can
            // fill several slots.
            int rndIndex = RandDollndex(sData);
            dolls[i] = sData[rndIndex].Doll1;
        }
        // The refresh period comes from a second, independent random row.
        RefreshTimes = sData[UnityEngine.Random.Range(0, sData.Count)].RefreshTimes;

    }

    public bool CheckExpire()
    {
        if (ticks == 0)
            return true;
        DateTime dt = new DateTime(ticks);
        // For example, with RefreshTimes 30, a roll made 31 minutes ago is expired.
        if ((DateTime.Now - dt).TotalMinutes >= RefreshTimes)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Rand doll index;
    /// </summary>
    /// <returns></returns>
    public int RandDollndex(List<StageData> lists)
    {
        int amount = 0;
        for (int i = 0; i < lists.Count; i++)
        {
            amount += lists[i].Rate1;
        }
        int rnd = UnityEngine.Random.Range(0, amount);
        int allAmount = 0;
        int index = -1;
        for (int i = 0; i < lists.Count; i++)
        {
            allAmount += lists[i].Rate1;
            if (allAmount > rnd)
            {
                index = i;
                break;
            }
        }
        return index;
    }

    public List<ushort> GetAppearDolls()
    {
        // Distinct doll IDs in order of first appearance.
        List<ushort> all = new List<ushort>();
        for (int i = 0; i < dolls.Length; i++)
        {
            if (!all.Contains(dolls[i]))
            {
                all.Add(dolls[i]);
            }
        }
        return all;
    }

    public string GetTimeStamp()
    {
        DateTime dt = new DateTime(ticks);
        int totaly = (int)(DateTime.Now - dt).TotalMinutes;
        // With RefreshTimes 30 and 12 minutes elapsed this returns "18m"; once time runs out it
        // returns "00", and at exactly zero it returns "0m".
        int remain = RefreshTimes - totaly;
        if (remain < 0)
            return "00";
        return remain + "m";
    }
}
