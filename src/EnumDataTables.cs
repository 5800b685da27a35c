/// <summary>
/// Each member's attribute pairs a data class type with a short table name; None carries no type.
/// </summary>
public enum EnumDataTables {
    [EnumClassValue(null,"")]
    None = 0,
    [EnumClassValue(typeof(ItemData), "item")]
    ItemData,
    [EnumClassValue(typeof(StringTableData), "string")]
    StringData,
    [EnumClassValue(typeof(DialogueData), "dialogue")]
    DialogueData,
    [EnumClassValue(typeof(StageData), "stage")]
    StageData,
    [EnumClassValue(typeof(MissionData), "mission")]
    MissionData,
    [EnumClassValue(typeof(EffectData), "effects")]
    EffectData,
}
