/*
 * Tracks one resource download described by a DownloadInfo. The URL is the host root path plus a
 * type-specific folder and file name, and Work starts a WWW request for it. Two timestamps encode
 * the state: a non-zero start time marks the process as handled, and the finish time is recorded
 * the first time IsDone sees the request end. From then on IsDone stays true. NotifyCallers passes
 * the request, its error category and the info to the info's OnLoaded callback. FreeWWWComponent
 * unloads any asset bundle and drops the request.
 */
using UnityEngine;
using System;
public class DownloadingProcess
{
    private DownloadInfo _info;
    private WWW _wwwComponent;
    private float _startDownloadingTime = 0.0f;
    private float _finishDownloadingTime = 0.0f;
    private WWWErrorType _errorType = WWWErrorType.None;

    /// <summary>
    /// 下載流程，提供將下載建立成流程化，提供檢查下載是否完成與下載中等的功能
    /// </summary>
    public DownloadingProcess(DownloadInfo info)
    {
        _info = info;
        // Every type except Common has its file name lower-cased, which matches EnumResourceConfig
        // lower-casing its paths and extensions.
        if (info.Type != ResourceFileKind.Common)
            _info.FileName = _info.FileName.ToLower();  //小寫化

        _startDownloadingTime = 0.0f;
        _finishDownloadingTime = 0.0f;
    }


    public int Priority
    {
        // Any exception while reading the priority yields 0.
        get { try { return _info.Priority; } catch { return 0; } }
        set { _info.Priority = value; }
    }


    /// <summary>
    /// 是否正在工作此下載流程中
    /// </summary>
    public bool IsWorking
    {
        get
        {
            // Working means started but not yet finished. SetHandlingFlag sets the start time and
            // IsDone sets the finish time.
            if (_startDownloadingTime > 0.0f
                && _finishDownloadingTime == 0.0f)
                return true;
            else
                return false;
        }
    }

    /// <summary>
    /// 是否處理過
    /// </summary>
    public bool AlreadyWorked
    {
        get
        {
            if (_startDownloadingTime > 0.0f)
                return true;
            else
                return false;
        }
    }


    /// <summary>
    /// 僅處理開始旗標
    /// </summary>
    public void SetHandlingFlag()
    {
        // Adding one second keeps the value above zero even when Time.time is 0, so IsWorking and
        // AlreadyWorked read true. Work itself does not set this flag.
        _startDownloadingTime = Time.time + 1f;
    }


    /// <summary>
    /// 下載開始
    /// </summary>
    public void Work()
    {
        CommonFunction.DebugMsg(" 下載開始  Work() : " + this.URL);
        _wwwComponent = new WWW(URL);
    }


    /// <summary>
    /// 是否為AssetBundle類型
    /// </summary>
    public bool IsAssetBundle
    {
        get { return CheckIsAssetBundle(_info.Type); }
    }


    /// <summary>
    /// 判斷是否為AssetBundle類型
    /// </summary>
    public static bool CheckIsAssetBundle(ResourceFileKind type)
    {
        EnumResourceConfig enumConfig = CommonFunction.RetrieveEnum<EnumResourceConfig>(type);    //讀取資訊
        // A type counts as an asset bundle only when its configured extension equals .unity3d. The
        // attribute lower-cases stored extensions, so an upper-case extension in the configuration
        // still matches.
        return (enumConfig.Extension == ".unity3d");
    }
    /// <summary>
    /// 下載是否完成
    /// </summary>
    public bool IsDone
    {
        get
        {
            try
            {
                // Once a finish time is recorded, the result stays true without reading the
                // request again.
                if (!CommonFunction.ValueEqual(_finishDownloadingTime, 0.0f)) return true;
                if (_wwwComponent == null) return false;
                if (!_wwwComponent.isDone) return false;
                // A finished request counts as done when it has error text or its progress equals
                // 1. A finished request with neither stays not done.
                if (!string.IsNullOrEmpty(_wwwComponent.error) || CommonFunction.ValueEqual(1.0f, _wwwComponent.progress))
                {
                    _finishDownloadingTime = Time.time;
                    return true;
                }
                else
                    return false;
            }
            catch (System.Exception e)
            {
                // An exception here is logged and reported as not done, so callers keep polling.
                CommonFunction.DebugError(string.Format("ResourceProcess.IsDone, {0}", e.Message));
                return false;
            }
        }
    }



    /// <summary>
    /// 下載資訊
    /// </summary>
    public DownloadInfo Info
    {
        get { return _info; }
    }
    /// <summary>
    /// 取得錯誤類型
    /// </summary>
    public WWWErrorType GetErrorType
    {
        get
        {
            try
            {
                // No request yet counts as an access failure, and null or empty error text counts
                // as success. Error text containing "404" or "Couldn't open file" maps to
                // NotFound, and any other text maps to AccessFailed.
                if (_wwwComponent == null)
                {
                    _errorType = WWWErrorType.AccessFailed;
                }
                else if (_wwwComponent.error == null)
                {
                    _errorType = WWWErrorType.None;
                }
                else if (_wwwComponent.error == string.Empty)
                {
                    _errorType = WWWErrorType.None;
                }
                else if (_wwwComponent.error.Contains("404"))
                {
                    _errorType = WWWErrorType.NotFound;
                }
                //當非一般 WWW 下載時 如若檔案不存在 會出現此訊息
                else if (_wwwComponent.error.Contains("Couldn't open file"))
                {
                    _errorType = WWWErrorType.NotFound;
                }
                else
                {
                    _errorType = WWWErrorType.AccessFailed;
                }
            }
            catch
            {
                _errorType = WWWErrorType.AccessFailed;
            }
            // The category is recomputed on every read; the field only keeps the latest result.
            return _errorType;
        }
    }
    public FileHostInfo FileHost
    {
        set { _info.Host = value; }
    }
    public WWW WWWComponent
    {
        get { return _wwwComponent; }
    }


    /// <summary>
    /// 釋放WWW元件資源
    /// </summary>
    /// <param name="isUnloadInstance">是否釋放實體物件</param>
    public void FreeWWWComponent(bool isUnloadInstance)
    {
        try
        {
            if (_wwwComponent == null)
                return;



            // Only an asset bundle request that ended without error has a bundle to unload.
            // isUnloadInstance is passed to AssetBundle.Unload, where true also destroys objects
            // loaded from the bundle.
            if (IsAssetBundle
                && _wwwComponent.error == null
                && _wwwComponent.assetBundle != null)
            {
                _wwwComponent.assetBundle.Unload(isUnloadInstance);
            }
        }
        catch (System.Exception e)
        {
            CommonFunction.DebugWarning(String.Format("try to unload assetbundle {0} error!!\n{1}\n{2}"
                            , _wwwComponent.url
                            , e.Message
                            , e.StackTrace));
        }
        finally
        {
            // The request is disposed only when it has no error text, but the reference is cleared
            // in every case, so a second call returns at the null check.
            if (_wwwComponent != null
                && string.IsNullOrEmpty(_wwwComponent.error))
            {
                _wwwComponent.Dispose();
            }
            _wwwComponent = null;
        }

    }
    /// <summary>
    /// 檔案URL
    /// </summary>
    public string URL
    {
        get
        {
            string rootPath = string.Empty;
            if (_info.Host != null)
            {
                rootPath = _info.Host.RootPath;
            }
            // Without a host, the URL is just the relative path.
            return (rootPath + this.RelatedPath);
        }
    }
    /// <summary>
    /// 檔案目錄
    /// </summary>
    public string RelatedPath
    {
        get { return GetRelatedPath(_info.Type, _info.FileName); }
    }
    public static string GetRelatedPath(ResourceFileKind type, string fileName)
    {
        EnumResourceConfig enumConfig = CommonFunction.RetrieveEnum<EnumResourceConfig>(type);    //讀取資訊
        CommonFunction.RetrieveFileNameWithExt(type, ref fileName);
        //資料檔
        if (type == ResourceFileKind.JSONData
            || type == ResourceFileKind.XMLData)
        {
            // JSON and XML data get a query string built from the current time: the result is path
            // + name + "?file=" + DateTime.Now.ToBinary(). Two reads of RelatedPath for the same
            // data file therefore usually differ, and that includes the key used by
            // DownloadingRecorder.
            return (enumConfig.Path + fileName + string.Format("?file={0}", System.DateTime.Now.ToBinary()));
        }

        return (enumConfig.Path + fileName);
    }
    /// <summary>
    /// 檔案名稱 (附副檔名)
    /// </summary>
    public string ExtFileName
    {
        // Unlike RelatedPath, this has neither the folder nor a query string.
        get
        {
            EnumResourceConfig enumConfig = CommonFunction.RetrieveEnum<EnumResourceConfig>(_info.Type);    //讀取資訊
            string fileName = _info.FileName;
            CommonFunction.RetrieveFileNameWithExt(_info.Type, ref fileName);
            return fileName;
        }
    }
    /// <summary>
    /// 通知下載呼叫端
    /// </summary>
    public void NotifyCallers()
    {
        DownloadInfo info = this.Info;
        // Without a callback the error is logged and no one is notified.
        if (info.OnLoaded == null)
        {
            CommonFunction.DebugError("Info.OnLoaded == null");
            return;
        }
        // GetErrorType is evaluated at this call. The callback gets the category of the current
        // request, or AccessFailed if FreeWWWComponent has already dropped the request.
        Info.OnLoaded(this.WWWComponent, this.GetErrorType, Info);
    }
    /// <summary>
    /// 檔案名稱 (不附副檔名)
    /// </summary>
    public string NoExtFileName
    {
        // Taken from the stored file name, so it is lower-cased for every type except Common.
        get { return System.IO.Path.GetFileNameWithoutExtension(_info.FileName); }
    }

    public void SetVersion(int version)
    {
        _info.Version = version;
    }
}
