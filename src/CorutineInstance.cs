/*
 * Made on first use, it runs timed events and sends the game's requests to the server at Server
 * (a base URL ending in "/"). Requests go one at a time; each carries the player's uid, posts the
 * save where the server needs it, hides the loading flower and hands the reply text to its
 * callback (which may be null). A request that fails is logged and not called back.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;

public class CorutineInstance : MonoBehaviour
{
    public delegate void OnRequestCallback(string text);

    static CorutineInstance inst;
    static string server;
    bool busy;

    public static CorutineInstance Inst
    {
        get
        {
            if (inst == null)
                inst = new GameObject("CorutineInstance").AddComponent<CorutineInstance>();
            return inst;
        }
    }

    // Set by the host from its command line; kept when the instance is made again.
    public string Server
    {
        get { return server; }
        set { server = value; }
    }

    public void TimeWaitEvent(Action callback, float seconds)
    {
        StartCoroutine(WaitEvent(callback, seconds));
    }

    IEnumerator WaitEvent(Action callback, float seconds)
    {
        float end = Time.time + seconds;
        while (Time.time < end)
            yield return null;
        callback();
    }

    public void SendCheckUpdateInfo(OnRequestCallback callback)
    {
        StartCoroutine(Request("UpdateInfo", string.Empty, false, callback));
    }

    // Registers the player, or updates the stored save; the reply is the player's UID.
    public void SendInsertDataRequest(OnRequestCallback callback)
    {
        StartCoroutine(Request("Insert", string.Empty, true, delegate (string text)
        {
            GameMain.saveData.UID = int.Parse(text);
            GameMain.Inst.Save();
            if (callback != null)
                callback(text);
        }));
    }

    // Uploads the save for a transfer; the reply is "uid,password", or an error code that is handed on.
    public void SendInheritRequest(OnRequestCallback callback)
    {
        StartCoroutine(Request("Inherit", "&pwd=" + Uri.EscapeDataString(GameMain.saveData.Pwd), true, delegate (string text)
        {
            string[] account = text.Split(',');
            if (account.Length == 2)
            {
                GameMain.saveData.UID = int.Parse(account[0]);
                GameMain.saveData.Pwd = account[1];
                GameMain.Inst.Save();
                text = account[1];
            }
            if (callback != null)
                callback(text);
        }));
    }

    public void SendGetInheritRequest(string uid, string pwd, OnRequestCallback callback)
    {
        StartCoroutine(Request("GetInherit", "&id=" + Uri.EscapeDataString(uid) + "&pwd=" + Uri.EscapeDataString(pwd), false, callback));
    }

    public void SendChangePwdRequest(string oldPwd, string newPwd, OnRequestCallback callback)
    {
        StartCoroutine(Request("ChangePwd", "&old=" + Uri.EscapeDataString(oldPwd) + "&new=" + Uri.EscapeDataString(newPwd), false, callback));
    }

    public void SendGetDailyCheckRequest(OnRequestCallback callback)
    {
        StartCoroutine(Request("DailyCheck", string.Empty, false, callback));
    }

    public void SendGetMessageRequest(OnRequestCallback callback)
    {
        StartCoroutine(Request("GetMessage", string.Empty, false, callback));
    }

    public void SendMessageRequest(string msg, OnRequestCallback callback)
    {
        StartCoroutine(Request("SendMessage", "&msg=" + Uri.EscapeDataString(msg), false, callback));
    }

    public void SendGetRankRequest(OnRequestCallback callback)
    {
        StartCoroutine(Request("GetRank", string.Empty, false, callback));
    }

    public void SendSpeedHackRequest()
    {
        StartCoroutine(Request("SpeedHack", string.Empty, false, null));
    }

    // Waits for the request before it, so the uid and save sent are those its reply left.
    IEnumerator Request(string path, string query, bool postSave, OnRequestCallback callback)
    {
        while (busy)
            yield return null;
        string url = Server + path + "?uid=" + GameMain.saveData.UID + query;
        WWW www = postSave ? new WWW(url, Encoding.UTF8.GetBytes(GameMain.Inst.Save())) : new WWW(url);
        busy = true;
        yield return www;
        busy = false;
        if (UI_Common.Inst != null)
            UI_Common.Inst.ShowLoadingFlower(false);
        if (www.error != null)
        {
            Debug.LogWarning(path + " request failed: " + www.error);
            yield break;
        }
        if (callback != null)
            callback(www.text);
    }
}
