using UnityEngine;

/// <summary>
/// 建構完DownloadInfo結構後立即返回的callBack
/// </summary>
/// <param name="component">進度元件</param>
/// <param name="error">如果有錯誤顯示出來</param>
/// <param name="info">DownLoad的訊息</param>
public delegate void OnLoadFinish(WWW component, WWWErrorType error, DownloadInfo info);
