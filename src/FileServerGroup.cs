/*
 * Serializable list of file hosts. Each host gives a root path prepended to download paths, its
 * kind, and an Order used to pick the default game-file host.
 */
using UnityEngine;
using System.Collections.Generic;

//可序列化將Class轉為json
[System.Serializable]
public class FileServerGroup
{
    public List<FileHostInfo> ServerList = new List<FileHostInfo>();
}
//可序列化將Class轉為json
[System.Serializable]
public class FileHostInfo
{
    public string RootPath;

    public string Name;

    public int Order;

    public FileHostKind Kind;

    public int PingValue = 0;

    public float Version;
}
