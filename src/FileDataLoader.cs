/*
 * Loads every data table into DataTableManager, taking each one from a server download, a cached
 * copy under persistentDataPath or a bundled copy under Resources/json. CheckUpdateCallback parses
 * the server's JSON and then either starts the WaitingLoading coroutine or loads from the device.
 * Every path ends in LoadCompelete, which sets DownCompelete so other code can poll for
 * completion. All decryption goes through AESTools.DecodeByAES. If decrypting or loading a cached
 * or downloaded copy throws, the bundled copy is loaded instead. UpdateInfo carries the server's
 * store links and build versions along with the version list of the tables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using System.IO;
using TelnoVio;

public class FileDataLoader : MonoBehaviour
{
    [HideInInspector]
    public UpdateInfo updateInfo = null;
    /// <summary>
    /// Stays false until one of the load paths finishes, and WaitingLoading sets it back to false
    /// when it starts.
    /// </summary>
    [HideInInspector]
    public bool DownCompelete = false;
    [HideInInspector]
    public bool LoadResourceFlag = false;
    /// <summary>
    /// If parsing yields null or UseServerData is false, only local copies are used.
    /// </summary>
    public void CheckUpdateCallback(string updateData)
    {
        this.updateInfo = JsonUtility.FromJson<UpdateInfo>(updateData);
        if (this.updateInfo != null && this.updateInfo.UseServerData)
        {
            StartCoroutine(this.WaitingLoading());
            // StartCoroutine runs the coroutine up to its first yield before this assignment, so
            // cached tables may already be loaded by then; the coroutine reads this.updateInfo,
            // not GameMain's copy.
            GameMain.Inst.updateInfo = this.updateInfo;
        }
        else
        {
            this.LoadTableFromLocalDefault();
        }
    }
    /// <summary>
    /// Skips the cache entirely and loads every table from Resources; a table with no bundled asset
    /// is left unloaded.
    /// </summary>
    public void LoadTableFromResourcesDefault()
    {
        MonoBehaviour.print("--- 從Resource載入Data ---");
        EnumClassValue _enum;
        string _ImportText = string.Empty;
        foreach (EnumDataTables item in Enum.GetValues(typeof(EnumDataTables)))
        {
            _enum = CommonFunction.RetrieveEnum<EnumClassValue>(item);
            DecryptedDataFromResource(_enum.FileName);
        }
        LoadCompelete();
    }
    /// <summary>
    /// Prefers the cached file for each table without checking versions, and falls back to the
    /// bundled copy only when no file exists.
    /// </summary>
    public void LoadTableFromLocalDefault()
    {
        MonoBehaviour.print("--- 從本地端載入Data ---");
        EnumClassValue _enum;
        string _ImportText = string.Empty;
        foreach (EnumDataTables item in Enum.GetValues(typeof(EnumDataTables)))
        {
            _enum = CommonFunction.RetrieveEnum<EnumClassValue>(item);
            string fileName = Application.persistentDataPath + "/" + _enum.FileName + ".bytes";  //存檔
            if (File.Exists(fileName))
            {
                DecryptedDataFromFile(_enum.FileName, fileName);
            }
            else
            {
                MonoBehaviour.print("[AES] --- Read Resource:" + fileName);
                //如果在local没有找到檔案, 改由Resources中讀取
                this.DecryptedDataFromResource(_enum.FileName);
            }
        }
        LoadCompelete();
    }
    public IEnumerator WaitingLoading()
    {
        DownCompelete = false;
        MonoBehaviour.print("--- 從server端載入Data ---");

        var _Download = this.transform.Find("Download");
        var _dw_Text = _Download.Find("Text").GetComponent<UILabel>();
        var _dw_Progress = _Download.Find("Progress").GetComponent<UISprite>();
        string DecryptText = string.Empty;
        List<UpdateFileInfo> DataList = new List<UpdateFileInfo>();
        // Only tables listed in Datas are loaded on this path. Example: stored version 3 and
        // server version 4 queues a download; 4 and 4 uses the cached file if it exists, otherwise
        // it also queues a download.
        for (int i = 0; i < updateInfo.Datas.Count; i++)
        {
            if (!GameMain.Inst.FileDatas.ContainsKey(updateInfo.Datas[i].FileName) || GameMain.Inst.FileDatas[updateInfo.Datas[i].FileName].VersionNum < updateInfo.Datas[i].VersionNum)
            {
                Debug.Log("發現更新AAA " + updateInfo.Datas[i].FileName + " Version:" + updateInfo.Datas[i].VersionNum);
                DataList.Add(updateInfo.Datas[i]);
            }
            else
            {
                string fileName = Application.persistentDataPath + "/" + updateInfo.Datas[i].FileName + ".bytes";  //存檔
                if (IsInsideFolder(Application.persistentDataPath, fileName) && File.Exists(fileName))
                {
                    DecryptedDataFromFile(updateInfo.Datas[i].FileName, fileName);
                }
                else
                {
                    DataList.Add(updateInfo.Datas[i]);
                    CommonFunction.DebugMsg("檔案遺失..加入下載:" + updateInfo.Datas[i].FileName);
                }
            }
        }

        // The download panel is shown only when there is something to fetch.
        TransformUtil.SetActive(_Download, DataList.Count > 0);
        int times = 0;
        _dw_Text.text = "Download Data...  0/" + DataList.Count;
        _dw_Progress.fillAmount = 0;
        for (int i = 0; i < DataList.Count; i++)
        {
            Debug.Log("發現更新 " + DataList[i].FileName + " Version:" + DataList[i].VersionNum);
            // The random query value (0 to 998) makes repeated requests differ, so a cached
            // response is less likely to be served.
            WWW www = new WWW(CorutineInstance.Inst.Server + "Datas/" + DataList[i].FileName + ".bytes" + "?p=" + UnityEngine.Random.Range(0, 999));
            // Suspends the coroutine until this file finishes downloading, so files are fetched
            // one at a time.
            yield return www;
            bool loaded = DecryptedDataFromByte(DataList[i].FileName, www.bytes);
            times++;
            _dw_Text.text = "Download Data...  " + times + "/" + DataList.Count;
            // Example: with 3 files, after the second one the fill is 1/3*2 ≈ 0.667.
            _dw_Progress.fillAmount = 1f / DataList.Count * times;
            print("Download Data...  " + times + "/" + DataList.Count);
            // A table that loaded records its new version right away; GameMain.Inst.Save after the
            // loop persists all of them together. A failed one is tried again on the next run.
            if (loaded) GameMain.Inst.UpdateDataInfo(DataList[i]);
            string fileName = Application.persistentDataPath + "/" + DataList[i].FileName + ".bytes";  //存檔
            // The file name comes from the server, so the cache file is written only if the path
            // resolves inside persistentDataPath; otherwise the table is loaded for this session
            // only. Bytes that failed to load are not cached.
            if (loaded && IsInsideFolder(Application.persistentDataPath, fileName))
            {
                if (File.Exists(fileName)) File.Delete(fileName);
                File.WriteAllBytes(fileName, www.bytes);
            }
            www.Dispose();
        }
        GameMain.Inst.Save();
        UI_Common.Inst.ShowLoadingFlower(false, false);
        // The intro waits for this when a download outlasts its fade-in (UI_Login.OnIntroFirstFinished).
        if (DataList.Count > 0) UI_Login.Inst.OnIntroFirstFinished2();
        LoadCompelete();
        TransformUtil.SetActive(_Download, false);
    }
    private void LoadCompelete()
    {
        MonoBehaviour.print("-- LoadCompelete --");
        DownCompelete = true;
    }
    /// <summary>
    /// The trailing separator keeps a sibling folder from matching: base "/data/app" gives root
    /// "/data/app/", so "/data/app2/x" fails while "/data/app/x" passes.
    /// </summary>
    private static bool IsInsideFolder(string baseDir, string path)
    {
        string root = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        return Path.GetFullPath(path).StartsWith(root, StringComparison.Ordinal);
    }
    private void DecryptedDataFromFile(string fileName, string fullPath)
    {
        MonoBehaviour.print(fileName + "--[DES FromFile] -- ");
        string _path = fullPath;
        string _text = string.Empty;
        byte[] b = null;
        using (FileStream fs = new FileStream(_path, FileMode.Open))
        {
            try
            {
                // FileMode.Open grants read and write access, so this normally passes; if it does
                // not, an empty string is loaded into the table.
                if (fs.CanRead && fs.CanWrite)
                {
                    b = AESTools.DecodeByAES(fs);
                    _text = Encoding.UTF8.GetString(b);
                }
                DataTableManager.Instance.LoadIntoTable(EnumClassValue.GetEnumDataTables(fileName), _text);
            }
            catch (Exception e)
            {
                Debug.LogWarning(fileName + "<===解密失敗:" + e.ToString());
                // A cached file that fails to decrypt or load is replaced by the bundled copy for
                // this session; the bad file stays on disk.
                this.DecryptedDataFromResource(fileName);
            }
        }
    }
    /// <summary>
    /// Same flow as DecryptedDataFromFile, but for downloaded bytes; a MemoryStream built from an
    /// array is writable, so the check passes. False when the bytes failed to load.
    /// </summary>
    private bool DecryptedDataFromByte(string fileName, byte[] datas)
    {
        MonoBehaviour.print(fileName + " --[DES FromByte]");
        string _text = string.Empty;
        byte[] b = null;
        using (MemoryStream fs = new MemoryStream(datas))
        {
            try
            {
                if (fs.CanRead && fs.CanWrite)
                {
                    b = AESTools.DecodeByAES(fs);
                    _text = Encoding.UTF8.GetString(b);
                }
                DataTableManager.Instance.LoadIntoTable(EnumClassValue.GetEnumDataTables(fileName), _text);
                return true;
            }
            catch (Exception e)
            {
                Debug.LogWarning(fileName + "<===解密失敗:" + e.ToString());
                this.DecryptedDataFromResource(fileName);
                return false;
            }      
        }
    }
    private void DecryptedDataFromResource(string fileName)
    {
        MonoBehaviour.print(fileName + "+--[DES FromResource]");
        TextAsset _data = Resources.Load("json/" + fileName, typeof(TextAsset)) as TextAsset;
        string i = string.Empty;
        // With no bundled asset of this name, nothing is loaded and no warning is logged.
        if (_data != null)
        {
            byte[] a = null;
            using (MemoryStream fs = new MemoryStream(_data.bytes))
            {
                if (fs.CanRead && fs.CanWrite)
                {
                    a = AESTools.DecodeByAES(fs);
                    i = Encoding.UTF8.GetString(a);
                }
            }
            DataTableManager.Instance.LoadIntoTable(EnumClassValue.GetEnumDataTables(fileName), i);
        }
    }
}

/// <summary>
/// JsonUtility fills these public fields by name, so each field name must match its JSON key.
/// </summary>
[Serializable]
public class UpdateInfo
{
    public int Android_Build_Version;
    public bool Android_Flag;
    public string Android_Url;
    public string Android_Url_Jp;
    public string Android_Url_En;
    public string Android_Url_Cn;
    public string Android_Url_Kn;

    public int Ios_Build_Version;
    public bool Ios_Flag;
    public string Ios_Url;
    public string Ios_Url_Jp;
    public string Ios_Url_En;
    public string Ios_Url_Cn;
    public string Ios_Url_Kn;

    public bool UseServerData;
    public List<UpdateFileInfo> Datas = new List<UpdateFileInfo>();
    public List<UpdateFileInfo> AssetDatas = new List<UpdateFileInfo>();
    /// <summary>
    /// Reads only the Android links: zone 0 is the default, then 1 Jp, 2 En, 3 Cn, 4 Kn; any other
    /// value throws IndexOutOfRangeException.
    /// </summary>
    public string GetUrl(int zone)
    {
        string[] Urls = new string[5] { this.Android_Url, this.Android_Url_Jp, this.Android_Url_En, this.Android_Url_Cn, this.Android_Url_Kn };
        return Urls[zone];
    }
    /// <summary>
    /// Always returns the Android build number, whatever the platform.
    /// </summary>
    public int GetBuildVersion()
    {
        return this.Android_Build_Version;
    }
    /// <summary>
    /// Example: local build 12 and server build 13 give true; equal numbers give false.
    /// </summary>
    public bool HasNewVersion()
    {
        return GameMain.Inst.BuildVersion < this.GetBuildVersion();
    }
}
