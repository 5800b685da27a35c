/*
 * Serializable effect record: an ID with values v1 to v4; the short constructor leaves v3 at 0 and
 * v4 empty.
 */
using UnityEngine;
using System;
using LitJson;

[Serializable]
public class EffectValues
{
    public EffectValues() { }

    public EffectValues(ushort id, int v1, int v2)
    {
        ID = id;
        this.v1 = v1;
        this.v2 = v2;
    }

    public ushort ID;
    public int v1;
    public int v2;
    public int v3;
    public string v4 = string.Empty;
}
