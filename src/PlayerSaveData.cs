/*
 * Holds one player's persistent state: profile, volumes, money, level and experience, equipment
 * and face IDs, ad and daily counters, and record arrays. The arrays start empty rather than null.
 * ComputerLv adds experience and carries any surplus through as many level-ups as it covers, up to
 * level 150. GetNextExp gives the experience needed at each level.
 */
using UnityEngine;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public class PlayerSaveData
{
    public int UID;
    
    public string PlayerName = string.Empty;
    public string Pwd = string.Empty;


    //=============Effect Ablity=================
    public int Lv = 1;

    public int exp;



    public float BGM_Volume = 0.5f;
    public float Sound_Volume = 0.5f;

    public int Money = 0;

    public byte LR = 1;

    public int Daily_Month = 0;

    public EffectValues[] NpcLv = new EffectValues[0];

    public int Video_count = 0;

    public long DayCheckTicks;

    public int BellCount;

    public int UDIDCounter = 1;

    public string Dervice = string.Empty;

    public int login_days;

    public string Rate = string.Empty;

    public int LanguageSet;

    public int Equip_Calw;
    public int Equip_Head;
    public int Equip_Cloth;
    public int Equip_Head_Mid;
    public int Tag_id = 0;
    public int Face_id = 0;

    //=============Effect Ablity End======================

    public int ClawCount;
    public int ClawHit;
    public int AD_Unity;
    public int AD_Google;
    public int AD_Vungle;

    public int GetNewUid()
    {
        // The counter is incremented before it is returned, so with its starting value of 1 the
        // first ID handed out is 2.
        UDIDCounter++;
        return UDIDCounter;
    }

    public ushort equip_claw = 0;
    public ushort equip_head_up = 0;
    public ushort equip_head_down = 0;
    public ushort equip_cloth = 0;


    public EffectValues[] EquipsRecord = new EffectValues[0];

    public EffectValues[] IllasRecord = new EffectValues[0];

    public ItemAbility[] ItemPack = new ItemAbility[0];

    public StageSave[] stageSaves = new StageSave[0];

    public MissionSave[] missionSaves = new MissionSave[0];

    public HouseSave[] houseSave = new HouseSave[0];

    public IapFailRecord[] IapFailRecords = new IapFailRecord[0];

    public EffectValues[] ShopSaves = new EffectValues[0];


    public EffectValues[] TagSaves = new EffectValues[0];


    public string GetMoneyStr()
    {
        // "N0" adds digit-group separators and drops decimals, following the current culture.
        return Money.ToString("N0");
    }

    #region Update System 
    /// <summary>
    /// 資料檔更新需要儲存時間判斷
    /// </summary>
    public UpdateFileInfo[] Datas = new UpdateFileInfo[0];
    #endregion


    #region Level
    /// <summary>
    /// Returns true if at least one level was gained. Example: at Lv 1 with exp 0, adding 25
    /// exceeds GetNextExp(1) = 11, so Lv becomes 2 and the surplus 14 recurses; GetNextExp(2) is
    /// about 25, so exp stays 14.
    /// </summary>
    public bool ComputerLv(int _exp)
    {
        if (exp < 0)
            exp = 0;

        // The threshold is taken before the cap check, so it only matters below level 150.
        int d_exp = GetNextExp(Lv);

        exp += _exp;

        // At the cap, experience is discarded and false is returned, including when a recursive
        // carry has just reached 150.
        if (Lv >= 150)
        {
            Lv = 150;
            exp = 0;
            return false;
        }

        if (exp >= d_exp)
        {
            int remain_exp = exp - d_exp;
            Lv++;
            exp = 0;
            ComputerLv(remain_exp);
            return true;
        }

        return false;
    }

    public int GetNextExp(int _lv)
    {
        // From level 100 on, the requirement is five times the formula used below it.
        if (_lv > 99)
            return Mathf.RoundToInt((Mathf.Pow(_lv,1.303f) + 10) * _lv * 5);

        return Mathf.RoundToInt((Mathf.Pow(_lv, 1.303f) + 10) * _lv);
    }
    #endregion
}
