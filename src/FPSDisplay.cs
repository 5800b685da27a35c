/*
 * Draws a smoothed frame time and frame rate at the top left, and keeps a short rolling list of
 * log messages that a Debug toggle shows below it. The frame-rate label's rect and font size are
 * computed once in Awake from the screen size at startup.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class FPSDisplay : MonoBehaviour
{
    float deltaTime = 0.0f;
    public bool TFR = false;
    public bool UnUse = false;
    Rect rect;
    bool EnableLog = false;
    GUIStyle style = new GUIStyle();
    List<string> _log = new List<string>();

    void Awake()
    {
        if (TFR)
        {
            // The frame-rate cap is set before the UnUse check, so it still applies when the
            // component removes itself.
            Application.targetFrameRate = 60;
        }

        if (UnUse)
        {
            Destroy(this);
            return;
        }

        Application.RegisterLogCallback(HandleLog);

        style.alignment = TextAnchor.UpperLeft;
        // Integer math gives 2% of the height: 1080 pixels gives a font size of 21.
        style.fontSize = Screen.height * 2 / 100;
        style.normal.textColor = new Color(1, 1, 1, 1);

        int w = Screen.width, h = Screen.height;
        rect = new Rect(0, 0, w, h * 2 / 100);
    }

    void Update()
    {
        // An exponential moving average that weights each new frame by 0.1: a smoothed 0.020 s
        // followed by a 0.030 s frame becomes 0.021 s.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
    }

    void OnGUI()
    {
        int w = Screen.width, h = Screen.height;
        float msec = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;
        string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
        GUI.Label(rect, text, style);

        string str = String.Empty;
        foreach (var p in _log)
        {
            str += p;
        }

        EnableLog = GUI.Toggle(new Rect(200, 0, 100, 30), EnableLog, "Debug");
        if (EnableLog)
        {
            GUI.Label(new Rect(0, 40, w, h * 2 / 100), str, style);
        }
    }

    public void HandleLog(string logString, string stackTrace, LogType logType)
    {
        string msg = string.Empty;
        if (logType == LogType.Error)
        {
            msg = "[ERROR]";
        }
        else if (logType == LogType.Warning)
        {
            msg = "[WARNING]";
        }

        // The list holds at most 31 entries: at 31 the oldest is removed before the new one is
        // added.
        if (_log.Count > 30)
        {
            _log.RemoveAt(0);
        }

        _log.Add(msg + logString + "\n");
    }
}
