/*
 * Serializable ranking snapshot: the ranked entries plus the local player's uid and rank.
 */
using System;
using System.IO.Compression;
using System.Xml.Serialization;
using System.Net.Sockets;
using Random = System.Random;

[Serializable]
public class RankingInfo
{
    public RankingData[] RankList;
    public int SelfUid;
    public int SelfRank;
}
