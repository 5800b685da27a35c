/*
 * Records the relative path of each download process so the same file is not recorded twice.
 * AddItem logs a repeat and returns false, and Clear empties the record.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// 下載紀錄者，提供以群來檢查所有的元件或資訊
/// </summary>
public class DownloadingRecorder 
{
    private List<string> _items;    //以檔案 Url 做為流水號

    public DownloadingRecorder()
    {
        _items = new List<string>();
    }


    /// <summary>
    /// 加入紀錄
    /// </summary>
    public bool AddItem(DownloadingProcess item)
    {
        string url = item.RelatedPath;
        // Contains scans the list linearly and compares strings ordinally, so paths that differ
        // only in case count as different items.
        if (_items.Contains(url))
        {
            CommonFunction.DebugMsg("重複紀錄下載檔案 : " + url);            
            return false;
        }

        _items.Add(url);
        return true;
    }

    /// <summary>
    /// 紀錄資料數量
    /// </summary>
    public int ItemNum
    {
        get
        {
            if (_items == null)
                return 0;

            return _items.Count;
        }
    }

    public void Clear()
    {
        _items.Clear();
    }
}
