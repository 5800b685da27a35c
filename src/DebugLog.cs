/*
 * Copies Unity log messages into an on-screen label with a color tag for each type, but only when
 * DebugActive is set at Start. Button handlers switch the hiding of errors, exceptions and plain
 * logs, and clear the text. The collected text is static, so every instance shares it.
 */
using UnityEngine;
using System;
using System.IO;
using UnityEngine.UI;

public class DebugLog : MonoBehaviour
{
    public static string myLog;
    string output = string.Empty;
    string stack = string.Empty;
    int logCount = 0, ErrorCount = 0, ExceptionCount = 0;
    public bool DebugActive = false;
    StreamWriter fileWriter;

    public UILabel logText;
    public UIScrollBar scrollBar;
    public UIScrollView scrollView;

    void Start(){
		if (DebugActive) 
		{
			Application.RegisterLogCallback(HandleLog);
			// DontDestroyOnLoad keeps the console and its callback alive across scene loads.
			DontDestroyOnLoad(this.gameObject);
		} 
		else 
		{
			Application.RegisterLogCallback(null);
		}
    }

    void Update()
    {
    }

    public void HandleLog(string logString, string stackTrace, LogType logType)
    {
        // Each counter hides its log type while it is odd. After one ToggleError call ErrorCount
        // is 1 and errors are dropped; after a second call they show again. Warnings are never
        // filtered.
        if (ErrorCount % 2 != 0 && logType == LogType.Error)
        {
            return;
        }
        if (ExceptionCount % 2 != 0 && logType == LogType.Exception)
        {
            return;
        }
        if (logCount % 2 != 0 && logType == LogType.Log)
        {
            return;
        }
        // Set color
        string color = "[FFFFFF]";
        if (logType == LogType.Log)
        {
            color = "[FFFFFF]";
        }
        else if (logType == LogType.Exception)
        {
            color = "[FF0000]";
        }
        else if (logType == LogType.Error)
        {
            color = "[FF0000]";
        }
        else if (logType == LogType.Warning)
        {
            color = "[FFFF00]";
        }

        // Display log on DebugConsole
        output = logString;
        stack = stackTrace;

        myLog = myLog + "\n" + color + output;
        // Past 18000 characters the text is wiped entirely rather than trimmed, so the message
        // that crossed the limit is lost as well.
        if (myLog.Length > 18000)
        {
            myLog = "";
        }
        logText.text = myLog;
        scrollView.ResetPosition();
        // Auto scroll to the button
        scrollBar.value = 1.0f;
    }

    #region Button actions
    public void ToggleError()
    {
        ErrorCount += 1;
    }
    public void ToggleException()
    {
        ExceptionCount += 1;
    }

    public void ToggleLog()
    {
        logCount += 1;
    }

    public void LogClear()
    {
        myLog = "";
        logText.text = myLog;
        scrollView.ResetPosition();
    }
    #endregion
}
