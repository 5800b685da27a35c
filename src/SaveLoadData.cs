/*
 * Keeps the player's save as JSON under the PlayerPrefs key "PlayerSaveJ", the key GameMain tests
 * for at start.
 */
using UnityEngine;

public static class SaveLoadData
{
    private const string SaveKey = "PlayerSaveJ";

    public static PlayerSaveData LoadDataJ()
    {
        return JsonUtility.FromJson<PlayerSaveData>(PlayerPrefs.GetString(SaveKey));
    }

    /// <summary>
    /// Without a JSON save the game starts new: an empty PlayerName leads to the create-user screen.
    /// </summary>
    public static PlayerSaveData LoadData()
    {
        return new PlayerSaveData();
    }

    public static string SaveDataJ(PlayerSaveData data)
    {
        string json = JsonUtility.ToJson(data);
        PlayerPrefs.SetString(SaveKey, json);
        PlayerPrefs.Save();
        return json;
    }
}
