using UnityEngine;
using System;

/// <summary>
/// 資源類型列舉設定檔
/// </summary>
public class EnumResourceConfig : System.Attribute
{
    /// <summary>
    /// 路徑
    /// </summary>
    private string _path;
    /// <summary>
    /// 副檔名
    /// </summary>
    private string _extension;

    public EnumResourceConfig(string path, string extension)
    {
        _path = path.ToLower();
        _extension = extension.ToLower();
    }

    /// <summary>
    /// 副檔名
    /// </summary>
    public string Extension
    {
        get { return _extension; }
    }
    /// <summary>
    /// 路徑
    /// </summary>
    public string Path
    {
        get { return _path; }
    }

}
