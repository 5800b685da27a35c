/// <summary>
/// 下載錯誤類型
/// </summary>
public enum WWWErrorType {
    None = 1,
    NotFound = 2,
    AccessFailed = 3,
}
