/// <summary>
/// 實作Err handle
/// </summary>
public enum ReadDataState {
    /// <summary>
    /// 未讀取
    /// </summary>
    Unload,
    /// <summary>
    /// 讀取中
    /// </summary>
    Loading,
    /// <summary>
    /// 讀取錯誤
    /// </summary>
    ReadError,
    /// <summary>
    /// 讀取完成
    /// </summary>
    HaveLoad,
}
