/// <summary>
/// 檔案讀取的主機位置
/// </summary>
public enum FileHostKind {
    Facebook, GameFile, DiskGameFile
}
