/*
 * Bundles one download request's settings with its completion callback: source, priority, version,
 * host, file kind, name and flag.
 */
using System;

public struct DownloadInfo {
    public Boolean FromInternet;//是否從網路讀
    public int Priority;
    public int Version;
    public FileHostInfo Host;
    public ResourceFileKind Type;
    public OnLoadFinish OnLoaded;//讀完後的CallBack
    public String FileName;//檔名
    public int Flag;//Delete,etc...
}
