/*
 * Holds the six data tables. FileDataLoader hands each decrypted table to LoadIntoTable, which
 * parses the JSON with LitJson, fills one record of the class that the table's EnumClassValue names
 * per entry with Util.toObject, and replaces that table, keyed by GetDictionaryKey. The static
 * getters are how the game reads them; lists come back in ascending ID order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

/// <summary>
/// A single lazily made instance holds every table. Each table is a SortedDictionary keyed by
/// record key, which is why the lists come back in ascending key order.
/// </summary>
public class DataTableManager
{
    private static DataTableManager instance;

    public static DataTableManager Instance
    {
        get
        {
            if (instance == null) instance = new DataTableManager();
            return instance;
        }
    }

    /// <summary>任務類型：教學任務</summary>
    private const byte TeachMissionKind = 1;

    /// <summary>
    /// A table missing from this map was never loaded. Its getters then return empty lists or null.
    /// </summary>
    private Dictionary<EnumDataTables, SortedDictionary<uint, DataIDInterFace>> tables = new Dictionary<EnumDataTables, SortedDictionary<uint, DataIDInterFace>>();

    /// <summary>
    /// EnumDataTables.None (an unknown file name) is ignored.
    /// </summary>
    public void LoadIntoTable(EnumDataTables table, string text)
    {
        if (table == EnumDataTables.None)
            return;

        Type rowType = EnumClassValue.GetClassType(table);
        SortedDictionary<uint, DataIDInterFace> dict = new SortedDictionary<uint, DataIDInterFace>();
        // The casts throw unless the top level is an array of objects.
        foreach (object entry in (List<object>)Plain(JsonMapper.ToObject(text)))
        {
            DataIDInterFace row = (DataIDInterFace)Util.toObject(Activator.CreateInstance(rowType), (Dictionary<string, object>)entry);
            // A later record with the same key replaces an earlier one.
            dict[row.GetDictionaryKey()] = row;
        }
        // The whole table is swapped in at once, so a throw during parsing leaves the earlier
        // table in place.
        tables[table] = dict;
    }

    /// <summary>JSON as the plain lists, dictionaries and values that Util.toObject reads.</summary>
    private static object Plain(JsonData d)
    {
        if (d == null) return null;
        // The conversion is recursive. A number that isn't a double is read as a long, so 3
        // becomes 3L and 3.5 becomes 3.5d.
        if (d.IsArray) return d.Cast<JsonData>().Select(Plain).ToList();
        if (d.IsObject) return d.Keys.ToDictionary(k => k, k => Plain(d[k]));
        if (d.IsString) return (string)d;
        if (d.IsBoolean) return (bool)d;
        if (d.IsDouble) return (double)d;
        return (long)d;
    }

    private static IEnumerable<T> Rows<T>(EnumDataTables table)
    {
        SortedDictionary<uint, DataIDInterFace> dict;
        if (!Instance.tables.TryGetValue(table, out dict))
            return Enumerable.Empty<T>();
        // Cast<T> throws during enumeration if a record isn't a T.
        return dict.Values.Cast<T>();
    }

    private static T Row<T>(EnumDataTables table, uint id) where T : class
    {
        SortedDictionary<uint, DataIDInterFace> dict;
        DataIDInterFace row = null;
        if (Instance.tables.TryGetValue(table, out dict))
            dict.TryGetValue(id, out row);
        // `as T` gives null both for a missing id and for a record of another type.
        return row as T;
    }

    public static string GetTableString(uint id)
    {
        StringTableData s = Row<StringTableData>(EnumDataTables.StringData, id);
        if (s == null)
        {
            Debug.LogWarning("String not found: " + id);
            // A missing string comes back as "#" plus its id, for example "#1024", in place of the
            // text.
            return "#" + id;
        }
        // Content is indexed by the saved language setting.
        return s.Content[GameMain.saveData.LanguageSet];
    }

    public static ItemData GetItemData(uint id)
    {
        return Row<ItemData>(EnumDataTables.ItemData, id);
    }

    public static EffectData GetEffDataData(uint id)
    {
        return Row<EffectData>(EnumDataTables.EffectData, id);
    }

    public static MissionData GetMissionData(ushort id)
    {
        return Row<MissionData>(EnumDataTables.MissionData, id);
    }

    public static List<EffectData> GetEffectGroup(byte kind)
    {
        return Rows<EffectData>(EnumDataTables.EffectData).Where(e => e.Kind == kind).ToList();
    }

    public static List<DialogueData> GetDialogueGroup(ushort group)
    {
        return Rows<DialogueData>(EnumDataTables.DialogueData).Where(d => d.Group == group).ToList();
    }

    public static List<StageDataGroup> ParseStageDataGorup()
    {
        // Stages are grouped by Lv in ascending order. GroupBy keeps source order, so each group
        // stays in ID order.
        return GetAllStageData().GroupBy(s => s.Lv).OrderBy(g => g.Key)
            .Select(g => new StageDataGroup() { list = g.ToList() }).ToList();
    }

    public static List<StageData> GetStageGroup(ushort lv)
    {
        return GetAllStageData().Where(s => s.Lv == lv).ToList();
    }

    public static List<StageData> GetAllStageData()
    {
        return Rows<StageData>(EnumDataTables.StageData).ToList();
    }

    /// <summary>圖鑑道具</summary>
    public static List<ItemData> GetIllasItem()
    {
        return Rows<ItemData>(EnumDataTables.ItemData).Where(i => i.UseByIllustration).ToList();
    }

    /// <summary>裝備：種類 1~4</summary>
    public static List<ItemData> GetEquipsItem()
    {
        // This keeps kinds 1 to 4 inclusive.
        return Rows<ItemData>(EnumDataTables.ItemData).Where(i => i.Kind >= 1 && i.Kind <= 4).ToList();
    }

    public static List<MissionData> GetMissionTeachGroup()
    {
        return Rows<MissionData>(EnumDataTables.MissionData).Where(m => m.Kind == TeachMissionKind).ToList();
    }
}
