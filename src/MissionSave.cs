/// <summary>
/// Holds one mission's saved progress (ID, state, completion count, timestamp) and looks up the
/// mission's table row by ID to judge activation and cooldown.
/// </summary>
[System.Serializable]
public class MissionSave
{
    public ushort ID;
    public byte State;
	public int CompeleteTimes;
	public long TimeTick;
	
    public MissionSave(ushort id)
    {
        ID = id;
    }
    public MissionSave()
    {

    }
    public MissionData missionData
    {
        get
        {
            return DataTableManager.GetMissionData(ID);
        }
    }

    public bool CheckActive()
    {
        MissionData d = missionData;
        // Activation needs the saved state to equal Deactivate; an UNLOCKMISSION condition also
        // needs the mission named by ConParmA to be in Accept state.
        bool active = State == (int)MissionSaveState.Deactivate;
		if (d.Condition == (int)MissionCondition.LEVEL)
		{
			return active;
		}
		if(d.Condition == (int)MissionCondition.UNLOCKMISSION)
		{
			return active && GameMain.Inst.GetMissionSaveData((ushort)d.ConParmA).State == (int)MissionSaveState.Accept;
		}
        return active;
    }

    public void SetState(byte s)
    {
        State = s;
    }

	public bool CheckCDTime()
	{
        // A zero CDTimes means no cooldown and is reported as false.
        if (missionData.CDTimes == 0)
        {
            return false;
        }
		// TimeTick holds DateTime ticks; with CDTimes 30, the result turns true 30 minutes after
		// that moment, compared against local time.
		System.DateTime startTime = new System.DateTime(TimeTick);
		startTime = startTime.AddMinutes(missionData.CDTimes);
        System.DateTime curTimeTick = System.DateTime.Now;

		return curTimeTick>startTime;
	}

    public bool CheckSubmitAble()
    {
        MissionData d = missionData;
        return CheckTarget(d.TargetDefine1, d.TargetDefine1_p1, d.TargetDefine1_p2) && CheckTarget(d.TargetDefine2, d.TargetDefine2_p1, d.TargetDefine2_p2) && CheckTarget(d.TargetDefine3, d.TargetDefine3_p1, d.TargetDefine3_p2);
    }

    public bool CheckTarget(ushort target, ushort p1, uint p2)
    {
        return false;
    }

}
