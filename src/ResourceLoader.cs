/*
 * Queues file downloads, runs them one at a time, stores downloaded data tables locally and loads
 * them into DataTableManager. DownloadUpdateInfo fetches the file server list and hands it to
 * ResourceProviderDispatcher, after which AddUpdateFiles enqueues one DownloadingProcess per table
 * whose file name is in the given list. The owner must call Update regularly; Update starts
 * WorkingProcess for the front of the queue whenever nothing is running. That coroutine picks a
 * host, waits for the download to finish, notifies the request's callback and removes the process.
 * The callback receives the table's enum value in Info.Flag, so OnUpdateFileDownloaded knows which
 * table to fill.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Security.Cryptography;
using System.Collections.Generic;

public class ResourceLoader
{
    /// <summary>
    /// 遠端IP
    /// </summary>
    public const string DEFAULT_FTP_IP = "";

    /// <summary>
    /// FTP_HEAD
    /// </summary>
    public const string FTP_HEAD = "http";

    /// <summary>
    /// 最大處理佇列數量
    /// </summary>
    private const int MAX_PROCESS_QUEUE_NUM = 2;

    /// <summary>
    /// 預設優先值
    /// </summary>
    private const int DEFAULT_PRIORITY = 1;

    private bool _isUpdating;

    private bool _isFTPListLoaded;

    /// <summary>
    /// 檔案分配器
    /// </summary>
    private ResourceProviderDispatcher _providerDispacher;

    /// <summary>
    /// 檔案下載流程佇列
    /// </summary>
    private PriorityQueue<DownloadingProcess> _queue;

    /// <summary>
    /// 當前工作中的流程
    /// </summary>
    private DownloadingProcess _currentWorkingProcess;

    /// <summary>
    /// Table file names passed to AddUpdateFiles. Entries match only if they are the lowercase
    /// names stored by EnumClassValue.
    /// </summary>
    public List<string> DataList = new List<string>();

    /// <summary>
    /// 建構函式
    /// </summary>
    public ResourceLoader()
    {
        _providerDispacher = new ResourceProviderDispatcher();
        _queue = new PriorityQueue<DownloadingProcess>();
    }

    public bool IsFTPListLoaded
    {
        get { return _isFTPListLoaded; }
    }

    /// <summary>
    /// 解構函式
    /// </summary>
    ~ResourceLoader()
    {
    }

    /// <summary>
    /// 更新
    /// </summary>
    public void Update()
    {
        if (_queue == null)
        {
            return;
        }

        // Front is null when the queue is empty.
        if (_queue.Front == null)
        {
            return;
        }

        if (_currentWorkingProcess == null)
        {
            // Unity runs a coroutine up to its first yield inside StartCoroutine. WorkingProcess
            // therefore sets _currentWorkingProcess before this call returns, and the next Update
            // does not start a second one.
            CorutineInstance.Inst.StartCoroutine(WorkingProcess(_queue.Front));
        }
    }

    #region Update file structure
    public bool IsUpdating
    {
        get { return _isUpdating; }
        set { _isUpdating = value; }
    }

    public bool IsUpdateInfoReady { get; protected set; }

    public void DownloadUpdateInfo()
    {
        CorutineInstance.Inst.StartCoroutine(DoDownloadFileServerList());
    }

    /// <summary>
    /// 下載FTP伺服器清單
    /// </summary>
    protected IEnumerator DoDownloadFileServerList()
    {
        /// 修改目前下載伺服器的清單
        string path = CorutineInstance.Inst.Server + "filehostlist.xml";
        CommonFunction.DebugMsg(string.Format("自 " + path + " 下載FTP伺服器清單", path));
        WWW com = new WWW(path);
        yield return com;
        // A failed request leaves the list unloaded, so DownloadUpdateInfo can be called again.
        if (!string.IsNullOrEmpty(com.error))
        {
            CommonFunction.DebugMsg("FTP伺服器清單下載失敗 : " + com.error);
            com.Dispose();
            yield break;
        }
        string result = com.text;
        // The text is read before Dispose releases the request.
        com.Dispose();
        com = null;

        FileServerGroup group = DataUtility.DeserializeObject<FileServerGroup>(result);

        /// 將伺服器清單設定到供應接
        _providerDispacher.SetConfig(group);

        // Set only after the dispatcher has received the server list.
        _isFTPListLoaded = true;
        CommonFunction.DebugMsg(" FTP伺服器清單下載完畢");

        // 資料更新檢查
        // 處理data檔案更新
        DataList.Clear();
        foreach (EnumDataTables ten in System.Enum.GetValues(typeof(EnumDataTables)))
        {
            if (ten != EnumDataTables.None) DataList.Add(CommonFunction.RetrieveEnum<EnumClassValue>(ten).FileName);
        }
        IsUpdateInfoReady = false;
        // DataList now names every table, so AddUpdateFiles sets IsUpdateInfoReady and enqueues
        // each of them.
        AddUpdateFiles(DataList);
    }

    public void AddUpdateFiles(List<string> dataList)
    {
        IsUpdateInfoReady = true;

        EnumClassValue classValue = null;

        int flag = 0;

        // Walks every EnumDataTables member; a member is enqueued only when its lowercase file
        // name appears in dataList.
        foreach (EnumDataTables ten in System.Enum.GetValues(typeof(EnumDataTables)))
        {
            // 取得屬性值
            classValue = CommonFunction.RetrieveEnum<EnumClassValue>(ten);

            if (dataList.Contains(classValue.FileName))
            {
                // The enum's integer value travels with the download as its flag and is cast back
                // to EnumDataTables in OnUpdateFileDownloaded.
                flag = (int)ten;

                AddDownload(OnUpdateFileDownloaded, flag, ResourceFileKind.JSONData, classValue.FileName);

                // The table is marked Loading as soon as its download is queued, before any data
                // arrives.
                DataTableManager.Instance.SetFileState(ten, ReadDataState.Loading);
            }
        }
    }

    /// <summary>
    /// data檔案資料下載回應函式
    /// </summary>
    /// <param name="www">處理下載檔案的www</param>
    /// <param name="error">錯誤訊息</param>
    /// <param name="info">檔案資訊</param>
    public void OnUpdateFileDownloaded(WWW www, WWWErrorType error, DownloadInfo info)
    {
        ResourceFileKind frameType = info.Type;
        // Only JSONData downloads are handled; any other kind returns without touching a table.
        if (frameType != ResourceFileKind.JSONData )
        {
            return;
        }

        EnumDataTables ten = (EnumDataTables)info.Flag;

        if (error == WWWErrorType.None)
        {
            //處理新檔案
            StreamWriter debugWriter = null;
            // FileName is already without extension and lowercase, so "item", for example, is
            // written to persistentDataPath/item.json.
            string newFilePath = Application.persistentDataPath + "/" + info.FileName + ".json";

            CommonFunction.DebugMsg(newFilePath);

            // CreateText overwrites any existing file, and WriteLine adds a trailing newline after
            // the text.
            debugWriter = File.CreateText(newFilePath);
            debugWriter.WriteLine(www.text);
            debugWriter.Close();

            // The table is loaded from the downloaded text, not from the file just written.
            DataTableManager.Instance.LoadIntoTable(ten, www.text);
        }
        else
        {
            //處理錯誤
            DataTableManager.Instance.LoadTableError(ten, error);
        }
    }

    /// <summary>
    /// 更新資訊下載回應函式
    /// </summary>
    /// <param name="www">處理下載檔案的www</param>
    /// <param name="error">錯誤訊息</param>
    /// <param name="info">檔案資訊</param>
    public void OnUpdateInfoDownloaded(WWW www, WWWErrorType error, DownloadInfo info)
    {
        IsUpdateInfoReady = true;
    }
    public bool AddDownload(OnLoadFinish onFinish, ResourceFileKind type, string fileName)
    {
        // Uses flag 0 for callers that don't need to tag the request.
        return AddDownload(onFinish, 0, type, fileName);
    }

    /// <summary>
    /// 加入下載
    /// </summary>
    /// <param name="onFinish">當下載結束時的回應函式</param>
    /// <param name="flag">旗標</param>
    /// <param name="type">檔案類型</param>
    /// <param name="fileName">檔案名稱</param>
    /// <returns></returns>
    public bool AddDownload(OnLoadFinish onFinish, int flag, ResourceFileKind type, string fileName)
    {
        DownloadInfo info;
        info = new DownloadInfo();
        info.Type = type;
        if (type == ResourceFileKind.Common)
        {
            info.FileName = fileName;
            info.FileName = info.FileName.Replace("\\", "/");
            info.FileName = info.FileName.TrimStart(new char[] { '/' });
        }
        else
        {
            // Other kinds lose their extension and are lowercased by RestructuringFileName.
            info.FileName = RestructuringFileName(fileName);
        }
        info.OnLoaded = onFinish;
        // A null host tells WorkingProcess to ask the dispatcher for one.
        info.Host = null;

        info.Flag = flag;

        DownloadingProcess process = new DownloadingProcess(info);

        // Common files skip the duplicate check, so the same common file can be queued twice.
        if (type != ResourceFileKind.Common && IsDuplicatedRequest(process))
        {
            CommonFunction.DebugMsg(" IsDuplicatedRequest : " + fileName);
            return false;
        }

        // Every request gets the same priority, so the queue runs in arrival order.
        _queue.Enqueue(process, DEFAULT_PRIORITY);

        return true;
    }

    /// <summary>
    /// 檢查是否有重複的請求
    /// </summary>
    public bool IsDuplicatedRequest(DownloadingProcess checkProcess)
    {
        DownloadingProcess process;
        for (int i = 0; i < _queue.Count; i++)
        {
            process = _queue.Item(i);

            if (process == null)
            {
                continue;
            }

            // The queue still holds the process being downloaded until FinishProcess removes it,
            // so a request for a file already in progress also counts as a duplicate.
            if (process.NoExtFileName == checkProcess.NoExtFileName)
            {
                if (process.Info.Type == checkProcess.Info.Type)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public static string RestructuringFileName(string fileName)
    {
        // Drops the extension, joins the directory and name with '/', and lowercases the result.
        // For example, "Data/Item.json" becomes "data/item", and a bare "Item.json" becomes
        // "item".
        string path = System.IO.Path.GetDirectoryName(fileName);
        string restructuringPath = System.IO.Path.GetFileNameWithoutExtension(fileName);
        string newFileName = string.Empty;

        if (!string.IsNullOrEmpty(path))
        {
            newFileName = path + System.IO.Path.AltDirectorySeparatorChar + restructuringPath;
        }
        else
        {
            newFileName = restructuringPath;
        }

        return newFileName.ToLower();
    }

    /// <summary>
    /// 結束處理流程
    /// </summary>
    private void FinishProcess(DownloadingProcess process)
    {
        if (process == null)
        {
            CommonFunction.DebugError(" FinishProcess : process == null");
            return;
        }

        // The WWW is freed before the process leaves the queue. Removal is by value, so it works
        // wherever the process sits in the order.
        process.FreeWWWComponent(true);
        _queue.Dequeue(process);
    }

    public DownloadingProcess GetNotWorkingProcess()
    {
        DownloadingProcess result = null;
        // Checks only the first MAX_PROCESS_QUEUE_NUM entries in queue order. Item returns null
        // past the end, so a shorter queue just yields nulls that are skipped.
        for (int i = 0; i < MAX_PROCESS_QUEUE_NUM; i++)
        {
            result = _queue.Item(i);

            if (result == null)
            {
                continue;
            }

            if (!result.AlreadyWorked)
            {
                return result;
            }
        }

        return null;
    }
    #endregion

    #region Update content file in background

    /// <summary>
    /// 處理工作中的流程
    /// </summary>
    private IEnumerator WorkingProcess(DownloadingProcess process)
    {
        try
        {
            if (_currentWorkingProcess != null)
            {
                CommonFunction.DebugMsg(" WorkingProcess error. 下載檔案一次只限定一個 : " + process.ExtFileName);
                yield break;
            }

            if (process == null)
            {
                CommonFunction.DebugMsg(" process is null. ");
                yield break;
            }

            // Set before any work starts, so the check above and Update both see that a download
            // is running.
            _currentWorkingProcess = process;

            if (process.Info.Host == null)
            {
                // The host is chosen from the file type, name and version only when the request
                // did not name one.
                process.FileHost = _providerDispacher.Find(process.Info.Type, process.Info.FileName, process.Info.Version);
            }
            process.Work();
        }
        catch (System.Exception e)
        {
            // 工作流程發生錯誤
            CommonFunction.DebugError("ResourceLoader.WorkingProcess. " + e.Message);
        }

        while (!process.IsDone)
        {
            // No request was started (the work above threw): stop waiting and report it as failed.
            if (process.WWWComponent == null)
            {
                break;
            }

            yield return null;
        }

        // A failed or unstarted download still reaches NotifyCallers, so callbacks receive its
        // error type (AccessFailed when no request was made).
        if (process.GetErrorType != WWWErrorType.None)
        {
            CommonFunction.DebugMsg(string.Format("下載失敗 : {0}  ,  略過處理 ", process.Info.FileName));
        }
        else
        {
            CommonFunction.DebugMsg(string.Format("下載完成 : {0}  ,   大小 : {1} ", process.Info.FileName, process.WWWComponent.size));
        }
        process.NotifyCallers();

        // FinishProcess removes the process. The current-process slot is then cleared, so the next
        // Update starts whichever process is now at the front.
        FinishProcess(process);

        process = null;

        // 當前工作中的流程為null 處理工作流程為下一個
        _currentWorkingProcess = null;
    }
    #endregion

}

/// <summary>
/// Marked Serializable so Unity's serialization can read and write the item list.
/// </summary>
[System.Serializable]
public class PreDownloadList
{
    public List<PreDownloadItem> Items = new List<PreDownloadItem>();
}

[System.Serializable]
public class PreDownloadItem
{
    /// <summary>
    /// Defaults to an empty string rather than null, so a deserialized item missing this value
    /// still has a usable string.
    /// </summary>
    public string File = string.Empty;
}
