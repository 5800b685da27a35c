using UnityEngine;

/// <summary>
/// 紀錄檔案下載條件
/// </summary>
public struct FileDownloadCondition {
    /// <summary>
    /// 檔案下載的主機位置
    /// </summary>
    public FileHostKind Kind;
    /// <summary>
    /// 要讀取主機是自己的話，讀取在指定路徑索引的Manifest檔，這裡是索引
    /// </summary>
    public int In_App_ManifestIndex;
    /// <summary>
    /// 在手機媋存放資源檔案的資料夾
    /// </summary>
    public string In_Disk_FolderPath;
}
