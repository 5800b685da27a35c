/*
 * Small helpers shared by the screens: enum attribute lookup, weighted random pick, growing a
 * list of grid cells by cloning its first cell, and a digits-only check for UIDs and passwords.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class CommonFunction
{
    /// <summary>
    /// Returns the first T attribute on the enum member, or null when it has none.
    /// </summary>
    public static T RetrieveEnum<T>(Enum value) where T : Attribute
    {
        object[] attributes = value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(T), false);
        return attributes.Length > 0 ? (T)attributes[0] : null;
    }

    /// <summary>依權重(ParmA)隨機選取</summary>
    public static int RandEffectIndex(List<EffectData> list)
    {
        return ShopProcess.RandBellIndex(list);
    }

    /// <summary>
    /// Clones list[0] under the grid until the list holds count cells; it never shrinks.
    /// </summary>
    public static void CommonInitSize<T>(int count, List<T> list, UIGrid grid) where T : Component
    {
        while (list.Count < count)
        {
            GameObject obj = NGUITools.AddChild(grid.gameObject, list[0].gameObject);
            list.Add(obj.GetComponent<T>());
        }
    }

    public static bool IsNatural_Number(string str)
    {
        if (string.IsNullOrEmpty(str))
            return false;
        foreach (char c in str)
        {
            if (c < '0' || c > '9')
                return false;
        }
        return true;
    }

    public static void DebugMsg(string msg)
    {
        Debug.Log(msg);
    }
}
