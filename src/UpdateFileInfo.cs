/*
 * Serializable pair of a file name and its version number.
 */
using UnityEngine;
using System;
//可序列化將Class轉為json
[System.Serializable]
public class UpdateFileInfo
{
    public string FileName;
    public int VersionNum;
}
