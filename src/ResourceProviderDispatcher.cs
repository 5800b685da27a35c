/*
 * Chooses the host for downloads from a server group. SetConfig considers only GameFile hosts,
 * finds the lowest Order among them and picks one of the tied hosts at random. Find and Find_K
 * ignore their arguments and return that single choice. The choice is null until a config
 * containing a game-file host has been set.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using System.Linq;
using System;


/// <summary>
/// 檔案位置分配者，提供分配負載下載的Server
/// </summary>
internal class ResourceProviderDispatcher
{
    private FileServerGroup _fileServerGroup;
    private FileHostInfo _defaultGameFile;

    public ResourceProviderDispatcher()
    {        
        _defaultGameFile = null;
    }

    /// <summary>
    /// 尋找所有可用的檔案Host服務清單
    /// </summary>
    /// <param name="type">尋找類型</param>
    /// <param name="version">檔案版本,大於0方為有效</param>
    /// <returns>可用的清單</returns>
    public FileHostInfo Find(ResourceFileKind type, string fileName, int version)
    {
            return _defaultGameFile;
    }

	/// <summary>
	/// 特殊找k
	/// </summary>
	/// <returns>The k.</returns>
	public FileHostInfo Find_K(){
		return _defaultGameFile;
	}

    internal void SetConfig(FileServerGroup config)
    {
        // A null config leaves the earlier config and default untouched.
        if (config == null)
        {
            CommonFunction.DebugMsg("ResourceProviderDispatcher config = null");
            return;
        }
        _fileServerGroup = config;
        // Chosen afresh from this config, so a default from an earlier call does not linger.
        _defaultGameFile = null;
        List<FileHostInfo> infos = new List<FileHostInfo>();
        for (int i = 0; i < _fileServerGroup.ServerList.Count; i++)
        {
            if(_fileServerGroup.ServerList[i].Kind == FileHostKind.GameFile)
            {
                // The loop keeps the lowest Order seen so far and every host tied with it. With
                // Orders 2, 1, 1, 3 the list goes [2], then [1], then [1, 1], and the 3 is
                // skipped.
                if (_defaultGameFile == null)
                {
                    _defaultGameFile = _fileServerGroup.ServerList[i];
                    infos.Clear();
                    infos.Add(_defaultGameFile);
                }
                else if (_defaultGameFile.Order > _fileServerGroup.ServerList[i].Order)
                {
                    _defaultGameFile = _fileServerGroup.ServerList[i];
                    infos.Clear();
                    infos.Add(_defaultGameFile);
                }
                else if(_defaultGameFile.Order == _fileServerGroup.ServerList[i].Order)
                {
                    infos.Add(_fileServerGroup.ServerList[i]);
                }
            }
        }
        // With no GameFile host the config is still stored, so IsConfigReady is true while Find
        // returns null.
        if (infos.Count == 0)
        {
            CommonFunction.DebugMsg("ResourceProviderDispatcher config has no game file server");
            return;
        }
        // The integer overload of Random.Range excludes its upper bound, so any index from 0 to
        // Count-1 can be picked, spreading load across equally ranked hosts.
        _defaultGameFile = infos[UnityEngine.Random.Range(0, infos.Count)];
        CommonFunction.DebugMsg("_defaultGameFile : "+_defaultGameFile.Name);

        
    }

    public bool IsConfigReady
    {
        get { return (_fileServerGroup != null); }
    }
}
