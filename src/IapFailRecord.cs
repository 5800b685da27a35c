/// <summary>
/// 購買失敗紀錄，以交易編號為鍵
/// </summary>
[System.Serializable]
public class IapFailRecord
{
    public string transectionID;
}
