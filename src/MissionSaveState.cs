/// <summary>
/// 任務存檔狀態
/// </summary>
public enum MissionSaveState {
    Deactivate = 0,
    Accept = 1,
}
