/// <summary>
/// 任務開啟條件 (MissionData.Condition)
/// </summary>
public enum MissionCondition {
    LEVEL = 1,
    UNLOCKMISSION = 2,
}
