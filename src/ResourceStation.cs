using UnityEngine;

/// <summary>
/// 資源站 : 此為系統資源管理中心，將遊戲中的所有資源歸類、下載的類型
/// </summary>
public class ResourceStation
{
    /// <summary>
    /// 透過downloader物件做事
    /// </summary>
    public ResourceLoader _loader;

    public ResourceStation()
    {
        _loader = new ResourceLoader();
    }

    /// <summary>
    /// Server資訊是否完成
    /// </summary>
    public bool IsFTPListLoaded { get { return _loader.IsFTPListLoaded; } }

    ~ResourceStation()
    {
        _loader = null;
    }



    public void Update()
    {
        _loader.Update();
    }

    public bool IsUpdateInfoReady
    {
        get { return _loader.IsUpdateInfoReady; }
    }
    public bool IsNeedToUpdate
    {
        get { return false; }
    }
    public void DownloadUpdateInfo()
    {
        _loader.DownloadUpdateInfo();
    }

    /// <summary>
    /// 增加下載 : 一般檔案
    /// </summary>
    /// <param name="type"></param>
    /// <param name="fileName">副檔名不用加</param>
    /// <param name="onFinish">完成要做的事，目前僅提供一般用</param>
    public bool AddDownload(OnLoadFinish onFinish, ResourceFileKind type, string fileName)
    {
        return _loader.AddDownload(onFinish, 0, type, fileName);
    }
    /// <summary>
    /// 增加下載 : 一般檔案
    /// </summary>
    /// <param name="type"></param>
    /// <param name="fileName">副檔名不用加</param>
    /// <param name="onFinish">完成要做的事，目前僅提供一般用</param>
    public bool AddDownload(OnLoadFinish onFinish, int flag, ResourceFileKind type, string fileName)
    {
        return _loader.AddDownload(onFinish, flag, type, fileName);
    }

    public DownloadingProcess GetCurrentProcess()
    {
        return _loader.GetNotWorkingProcess();
    }
}
