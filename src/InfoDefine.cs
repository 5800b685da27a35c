/*
 * Defines the records that data tables are read into, attributes that attach strings, classes and
 * file names to enum members, and a priority queue. Each record class returns its ID widened to
 * uint from GetDictionaryKey, so tables of different record types are keyed the same way. Text
 * fields such as names and descriptions hold IDs that are resolved through DataTableManager's
 * string table. EnumClassValue is read back by reflection from enum fields, and GetEnumDataTables
 * maps a short table name to its EnumDataTables member. PriorityQueue keeps items in a sorted list
 * keyed by a Pair of (priority, arrival number) and ordered by PairComparer, so items with equal
 * priority leave in arrival order.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

#region Data產生
/// 含有字串的屬性值
public class StringValue : Attribute
{
    private string _value;

    /// <summary>
    /// Stores the string given where the attribute is applied; it can only be read back through
    /// Value after the attribute is fetched by reflection.
    /// </summary>
    public StringValue(string value)
    {
        _value = value;
    }

    public string Value
    {
        get { return _value; }
    }
}

/// 含有二組字串的屬性值
public class DoubleStringValue : Attribute
{
    private string _kind;

    private string _content;

    /// <summary>
    /// Kind and Content are stored side by side and read back separately through their properties.
    /// </summary>
    public DoubleStringValue(string kind, string content)
    {
        _kind = kind;
        _content = content;
    }

    public string Content
    {
        get { return _content; }
    }

    public string Kind
    {
        get { return _kind; }
    }
}
#endregion

#region Data屬性值
/// <summary>
/// 類別的實施值
/// </summary>
public class EnumClassValue : Attribute
{
    // 類別名稱
    protected string _fileName;

    // 類別的型態
    protected Type _classType;

    /// <summary>
    /// 建構甲-建構設置好的類別
    /// </summary>
    public EnumClassValue(Type classType, string fileName)
    {
        // The file name is lowercased here, so FileName and GetFileName always give lowercase. For
        // example, an attribute given "Item" reports "item", which matches the lowercased names
        // that RestructuringFileName builds for downloads.
        _fileName = fileName.ToLower();
        _classType = classType;
    }

    /// <summary>
    /// 建構乙-此類別尚未實施
    /// </summary>
    public EnumClassValue(Type classType)
    {
        // A member whose class has no file gets an empty string rather than null, so FileName can
        // still be compared without a null check.
        _fileName = string.Empty;
        _classType = classType;
    }

    /// <summary>
    /// 建構丙-為了讓子類別可以繼承
    /// </summary>
    public EnumClassValue()
    {
    }

    /// <summary>
    /// 傳回類別檔案名稱字串
    /// </summary>
    public string FileName
    {
        get { return _fileName; }
    }

    /// <summary>
    /// 傳回類別的類別型態
    /// </summary>
    public Type ClassType
    {
        get { return _classType; }
    }

    /// <summary>
    /// 取得列舉中的類別檔案名稱
    /// </summary>
    /// <param name="value">列舉資訊</param>
    /// <returns>類別檔案名稱字串</returns>
    public static string GetFileName(Enum value)
    {
        // Stays null when the enum member carries no EnumClassValue, so callers get null in that
        // case.
        string output = null;

        // [修改] 加入程式容錯處理
        EnumClassValue attribute = null;
        if (EnumClassValue.Retrieve(value, out attribute))
        {
            output = attribute.FileName;
        }

        return output;
    }

    /// <summary>
    /// 取得列舉中的類別型態
    /// </summary>
    /// <param name="value">列舉資訊</param>
    /// <returns>類別型態</returns>
    public static Type GetClassType(Enum value)
    {
        // Stays null when the member has no EnumClassValue, as in GetFileName.
        Type output = null;

        // [修改] 加入程式容錯處理
        EnumClassValue attribute = null;
        if (EnumClassValue.Retrieve(value, out attribute))
        {
            output = attribute.ClassType;
        }

        return output;
    }

    /// <summary>
    /// Looks up the enum member as a field by its name (value.ToString()) and reads its
    /// EnumClassValue attributes without inheritance. It returns true with the first attribute, or
    /// false with output null when none is attached.
    /// </summary>
    private static bool Retrieve(Enum value, out EnumClassValue output)
    {
        output = null;

        // 取得列舉型態
        Type type = value.GetType();

        // 欄位資訊
        System.Reflection.FieldInfo fieldInfo = type.GetField(value.ToString());

        // 取得每個EnumClassValue
        EnumClassValue[] attributes = fieldInfo.GetCustomAttributes(typeof(EnumClassValue), false) as EnumClassValue[];

        // Length等於0表示沒有任何EnumClassValue
        if (attributes.Length > 0)
        {
            output = attributes[0];

            return true;
        }

        return false;
    }

    /// <summary>
    /// 取得列舉中的資料表列舉
    /// </summary>
    static public EnumDataTables GetEnumDataTables(string name)
    {
        // Matching is exact and case-sensitive: "item" gives ItemData, while "Item" or any
        // unlisted name falls through to None.
        switch (name)
        {
            case "item":
                return EnumDataTables.ItemData;
            case "string":
                return EnumDataTables.StringData;
            case "dialogue":
                return EnumDataTables.DialogueData;
            case "stage":
                return EnumDataTables.StageData;
            case "mission":
                return EnumDataTables.MissionData;
            case "effects":
                return EnumDataTables.EffectData;
            default: return EnumDataTables.None;
        }
    }
}
#endregion

#region 資料儲存
/// <summary>
/// 道具value
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
public class ItemData : DataIDInterFace
{
    /// <summary>
    /// 道具編號
    /// </summary>
    public ushort ID;

    /// <summary>
    /// 圖鑑使用
    /// </summary>
    public bool UseByIllustration;

    /// <summary>
    /// 物件陣列
    /// </summary>
    public ushort AtlasGroup;

    /// <summary>
    /// 物件圖示
    /// </summary>
    public string Art;

    /// <summary>
    /// 道具種類
    /// </summary>
    public byte Kind;

    /// <summary>
    /// 道具稀有度
    /// 0:普通 "綠色"
    /// 1:稀少 "藍色"
    /// 2:罕見 "屎黃色"
    /// 3:稀有 "紫色"
    /// 4:神話 "金色"
    /// 5:極稀有 "淡藍色"
    /// </summary>
    public byte Rare;

    /// <summary>
    /// 重量
    /// </summary>
    public uint Weight;

    /// <summary>
    /// 力量
    /// </summary>
    public ushort Str;

    /// <summary>
    /// 速度
    /// </summary>
    public ushort Spd;

    /// <summary>
    /// 幸運
    /// </summary>
    public ushort Luk;

    /// <summary>
    /// 開啟等級
    /// </summary>
    public ushort NeedLv;

    /// <summary>
    /// 可堆疊數量
    /// </summary>
    public ushort StackAmount;

    /// <summary>
    /// 售價
    /// </summary>
    public uint Price;

    /// <summary>
    /// 名稱編號
    /// </summary>
    public ushort NameID;

    /// <summary>
    /// 描述編號
    /// </summary>
    public ushort Discript;

    /// <summary>
    /// 結構
    /// </summary>
    public ItemData() { }

    //取得道具名稱
    public string GetName()
    {
        // Resolves NameID through the shared string table each time it is called; the item stores
        // only the ID, not the text.
        return DataTableManager.GetTableString(NameID);
    }

    //取得描述
    public string GetDiscripts()
    {
        // Same lookup as GetName, using the Discript ID.
        return DataTableManager.GetTableString(Discript);
    }

    // implement interface
    public uint GetDictionaryKey() { return ID; }
}

/// <summary>
/// Sequential layout keeps the fields in declaration order for marshaling, so adding or reordering
/// fields changes the marshaled layout of the record.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
public class DialogueData : DataIDInterFace
{
    /// <summary>
    /// 對話編號
    /// </summary>
    public ushort ID;

    /// <summary>
    /// 對話群組
    /// </summary>
    public ushort Group;

    /// <summary>
    /// 左立繪圖片
    /// </summary>
    public string PicLeft;

    public bool PicLeftsOn;

    /// <summary>
    /// 右立繪圖片
    /// </summary>
    public string PicRight;

    public bool PicRightsOn;

    /// <summary>
    /// 對話內容編號。
    /// </summary>
    public ushort ContentID;

    /// <summary>
    /// 說話人名稱編號
    /// </summary>
    public ushort NameID;

    public bool UseShake;

    public ushort L_YOffset;

    public ushort R_YOffset;

    /// <summary>
    /// 結構
    /// </summary>
    public DialogueData() { }

    // implement interface
	public uint GetDictionaryKey() { return ID; }
}

/// <summary>
/// GetDictionaryKey returns ID, so two stages with the same ID would share one key in any table
/// keyed this way.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
public class StageData : DataIDInterFace
{
    /// <summary>
    /// 關卡編號
    /// </summary>
    public ushort ID;

    /// <summary>
    /// 對應機台編號
    /// </summary>
    public byte MachineID;

    /// <summary>
    /// 等級限制
    /// </summary>
    public ushort Lv;

    /// <summary>
    /// 挑戰體力
    /// </summary>
    public ushort Price;

    /// <summary>
    /// 挑戰檯數
    /// </summary>
    public ushort Limit;

    /// <summary>
    /// 過關時間
    /// </summary>
    public ushort Sec;

    /// <summary>
    /// 伃偶1
    /// </summary>
    public ushort Doll1;

    /// <summary>
    ///  初始機率
    /// </summary>
    public ushort Rate1;

    /// <summary>
    /// 玩偶總個數
    /// </summary>
    public ushort TotalyAmount;

    /// <summary>
    /// 名稱編號
    /// </summary>
    public ushort NameID;

    /// <summary>
    /// 預估獎勵
    /// </summary>
    public ushort Reward;

    /// <summary>
    /// 過完關獎勵道具
    /// </summary>
    public ushort ClearItem;

    /// <summary>
    /// 過完關獎勵道具數量
    /// </summary>
    public ushort ClearItemAmount;

    /// <summary>
    /// 每日刷新次數
    /// </summary>
    public ushort RefreshTimes;

    /// <summary>
    /// 結構
    /// </summary>
    public StageData(){}

    // implement interface
	public uint GetDictionaryKey() { return ID; }
}

/// 任務
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
public class MissionData : DataIDInterFace
{
    /// <summary>
    /// 任務編號
    /// </summary>
    public ushort ID;

    /// <summary>
    /// 完成條件(Kind)
    /// </summary>
    public byte Condition;

    /// <summary>
    /// 條件參數A
    /// </summary>
    public uint ConParmA;

    /// <summary>
    /// 條件參數B
    /// </summary>
    public uint ConParmB;

    /// <summary>
    /// 任務類型
    /// </summary>
    public byte Kind;

    /// <summary>
    /// 通關對話1
    /// </summary>
    public ushort Dialog1;

    /// <summary>
    /// 通關對話2
    /// </summary>
    public ushort Dialog2;

    /// <summary>
    /// 通關對話3
    /// </summary>
    public ushort Dialog3;

    /// <summary>
    /// 任務目標1
    /// </summary>
    public ushort TargetDefine1;
    /// <summary>
    /// Each mission target has a ushort code followed by two parameters, p1 (ushort) and p2 (uint).
    /// All three target groups have this same shape.
    /// </summary>
    public ushort TargetDefine1_p1;
    public uint TargetDefine1_p2;
    /// <summary>
    /// 任務目標2
    /// </summary>
    public ushort TargetDefine2;
    public ushort TargetDefine2_p1;
    public uint TargetDefine2_p2;
    /// <summary>
    /// 任務目標3
    /// </summary>
    public ushort TargetDefine3;
    public ushort TargetDefine3_p1;
    public uint TargetDefine3_p2;

    /// <summary>
    /// 任務標題
    /// </summary>
    public ushort Title;

    /// <summary>
    /// 任務文字
    /// </summary>
    public ushort Content;

    /// <summary>
    /// 任務提示
    /// </summary>
    public ushort Hint;

    /// <summary>
    /// 等級經驗值
    /// </summary>
    public uint GetExp;

    /// <summary>
    /// 金幣
    /// </summary>
    public uint GetMoney;

    /// <summary>
    /// 聲望
    /// </summary>
    public ushort GetReputation;

    /// <summary>
    /// 獎勵1
    /// </summary>
    public ushort Reward1;
    /// <summary>
    /// 獎勵1個數
    /// </summary>
    public ushort Amount1;
    /// <summary>
    /// 獎勵2
    /// </summary>
    public ushort Reward2;
    /// <summary>
    /// 獎勵2個數
    /// </summary>
    public ushort Amount2;

    /// <summary>
    /// 完成後特別欄位(隱藏奬勵項目)
    /// </summary>
    public bool HideReward;

    /// <summary>
    /// 完成後特別欄位(直接跳入主任務)
    /// </summary>
    public bool ImpotMission;

    /// <summary>
    /// CD次數
    /// </summary>
    public ushort CDTimes;

    /// <summary>
    /// 支線/聲望功能
    /// </summary>
    public byte MProcess;

    /// <summary>
    /// 支線/聲望功能 對應目標ID
    /// </summary>
    public uint MProcessParm;

    /// <summary>
    /// 結構
    /// </summary>
    public MissionData() {}

    // implement interface
    public MissionSave GetSaves() { return GameMain.Inst.GetMissionSaveData(ID); }
	/// <summary>
	/// GetSaves above fetches this mission's saved progress from GameMain.Inst by ID on every call;
	/// the record itself keeps no save field.
	/// </summary>
	public uint GetDictionaryKey() { return ID; }
}

/// 效果判斷
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
public class EffectData : DataIDInterFace
{
    /// <summary>
    /// 編號
    /// </summary>
    public ushort ID;

    /// <summary>
    /// 種類
    /// </summary>
    public byte Kind;

    /// <summary>
    /// 參數A
    /// </summary>
    public ushort ParmA;

    /// <summary>
    /// 參數B
    /// </summary>
    public ushort ParmB;

    /// <summary>
    /// 參數C
    /// </summary>
    public uint ParmC;
    
    /// <summary>
    /// 參數D
    /// </summary>
    public long ParmD;

    /// <summary>
    /// 參數E
    /// </summary>
    public uint ParmE;

    /// <summary>
    /// 參數F
    /// </summary>
    public uint ParmF;
    
    /// <summary>
    /// 參數G
    /// </summary>
    public uint ParmG;

    /// <summary>
    /// 參數H
    /// </summary>
    public uint ParmH;

    /// <summary>
    /// 描述
    /// </summary>
    public ushort Discript;


    /// <summary>
    /// 結構
    /// </summary>
    public EffectData() {}

    // implement interface
	public uint GetDictionaryKey() { return ID; }
}

/// 字串表
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
public class StringTableData : DataIDInterFace
{
    /// <summary>
    /// id
    /// </summary>
    public ushort ID;

    /// <summary>
    /// 五種語系
    /// </summary>
	public string[] Content = new string[5];

    /// <summary>
    /// 結構
    /// </summary>
    public StringTableData(){}

    // implement interface
	public uint GetDictionaryKey() { return ID; }
}
#endregion

#region 優先序佇列
/// <summary>
/// 優先佇列類別
/// </summary>
/// <typeparam name="T">型態</typeparam>
class PriorityQueue<T>
{
    /// <summary>
    /// 排序清單
    /// </summary>
    private SortedList<Pair<int>, T> _list;

    /// <summary>
    /// 序列
    /// </summary>
    private int serialNumber;

    /// <summary>
    /// 建構函式
    /// </summary>
    public PriorityQueue()
    {
        // Arrival numbers start at 1 and only grow, so every key pair is unique and ties on
        // priority fall back to arrival order.
        serialNumber = 1;
        // PairComparer sorts by First (the priority) in ascending order and then by Second (the
        // arrival number), so the smallest priority value sits at index 0.
        _list = new SortedList<Pair<int>, T>(new PairComparer<int>());
    }

    /// <summary>
    /// 解構函式
    /// </summary>
    ~PriorityQueue()
    {
        // The finalizer only empties the list; Clear tolerates a null list.
        Clear();
    }

    /// <summary>
    /// 排入新元素
    /// </summary>
    /// <param name="item">新元素</param>
    /// <param name="priority">優先順序</param>
    public void Enqueue(T item, int priority)
    {
        // Worked example: Enqueue(a,1), Enqueue(b,0) and Enqueue(c,1) store the keys (1,1), (0,2)
        // and (1,3). The list orders them b, a, c, so lower numbers leave first and a comes before
        // c.
        _list.Add(new Pair<int>(priority, serialNumber), item);
        serialNumber++;
    }

    /// <summary>
    /// 執行取出最優先的工作
    /// </summary>
    /// <returns>最優先的工作</returns>
    public T Dequeue()
    {
        // An empty queue returns default(T), which is null for reference types, instead of
        // throwing.
        if (_list.Count == 0)
        {
            return default(T);
        }

        // Index 0 always holds the smallest key; RemoveAt shifts the remaining entries down.
        T output = _list[_list.Keys[0]];
        _list.RemoveAt(0);

        return output;
    }

    /// <summary>
    /// 執行取出特定值的此工作
    /// </summary>
    /// <param name="specificValue">特定值</param>
    /// <returns>特定值的此工作</returns>
    public T Dequeue(T specificValue)
    {
        // IndexOfValue uses the default equality of T and finds the first match in sorted order.
        // It returns -1 when the value is absent, and the range check turns that into default(T).
        int index = _list.IndexOfValue(specificValue);

        if (index >= _list.Count || index < 0)
        {
            return default(T);
        }

        T output = _list.Values[index];
        _list.RemoveAt(index);

        return output;
    }

    /// <summary>
    /// 最前面的工作
    /// </summary>
    public T Front
    {
        // Gives default(T) on an empty queue, so callers can test Front against null to see
        // whether any work is waiting.
        get
        {
            try
            {
                if (_list.Count == 0)
                {
                    return default(T);
                }

                return _list[_list.Keys[0]];
            }
            catch
            {
                return default(T);
            }
        }
    }

    /// <summary>
    /// 取出索引值對應的工作
    /// </summary>
    public T Item(int index)
    {
        // Indexes follow sorted order, so Item(0) is the same as Front. Out-of-range indexes give
        // default(T), which lets callers loop past the end.
        if (index >= _list.Count || index < 0)
        {
            return default(T);
        }

        return _list.Values[index];
    }

    /// <summary>
    /// 重新輸入
    /// </summary>
    /// <param name="specificValue">特定值</param>
    /// <param name="priority">優先度數值</param>
    public void Reinsert(T specificValue, int priority)
    {
        // Removing and re-enqueuing gives the item a new arrival number, so it lands behind items
        // that already have the new priority. Values not in the queue are ignored.
        int index = _list.IndexOfValue(specificValue);

        if (index >= _list.Count || index < 0)
        {
            return;
        }

        T temp = _list.Values[index];
        _list.RemoveAt(index);
        Enqueue(temp, priority);
    }

    /// <summary>
    /// 取出Key值
    /// </summary>
    public Pair<int> GetKey(int index)
    {
        // Returns null for any index at or past Count.
        if (index >= _list.Count)
        {
            return null;
        }

        return _list.Keys[index];
    }

    /// <summary>
    /// 佇列長度
    /// </summary>
    public int Count
    {
        get { return _list.Count; }
    }

    /// <summary>
    /// 清除佇列
    /// </summary>
    public void Clear()
    {
        if (_list != null)
        {
            _list.Clear();
        }
    }
}

/// <summary>
/// 配對類別
/// </summary>
/// <typeparam name="T">型態</typeparam>
public class Pair<T>
{
    /// <summary>
    /// 建構函式
    /// </summary>
    public Pair(T first, T second)
    {
        First = first;
        Second = second;
    }

    /// <summary>
    /// First has a public setter, but First must not change while its Pair is a key in the sorted
    /// list, because the list's order was fixed when the key was added.
    /// </summary>
    public T First
    {
        get;
        set;
    }

    public T Second
    {
        get;
        private set;
    }

    /// <summary>
    /// Combines the two hashes with XOR, so (1,2) and (2,1) hash alike; Equals tells them apart.
    /// </summary>
    public override int GetHashCode()
    {
        return First.GetHashCode() ^ Second.GetHashCode();
    }

    public override bool Equals(object other)
    {
        // 如果不是Pair型態就傳回
        Pair<T> pair = other as Pair<T>;
        if (pair == null)
        {
            return false;
        }

        // Both members must be equal. The comparer, not Equals, decides order inside the sorted
        // list.
        return this.First.Equals(pair.First) && Second.Equals(pair.Second);
    }
}

/// <summary>
/// 配對比較類別
/// </summary>
/// <typeparam name="T"></typeparam>
class PairComparer<T> : IComparer<Pair<T>> where T : IComparable
{
    /// <summary>
    /// 建構函式
    /// </summary>
    public PairComparer()
    {
    }

    /// <summary>
    /// 比較排序
    /// </summary>
    public int Compare(Pair<T> x, Pair<T> y)
    {
        // First alone decides the order unless the two values tie, and then Second decides; for
        // example, (0,9) < (1,1) and (1,1) < (1,3).
        if (x.First.CompareTo(y.First) < 0)
        {
            return -1;
        }
        if (x.First.CompareTo(y.First) > 0)
        {
            return 1;
        }
        return x.Second.CompareTo(y.Second);
    }
}
#endregion
