/*
 * Mirrors Unity log messages onto an on-screen Text overlay and into a text file named by the
 * hour. Init finds or creates the Text, and Start adds a Canvas when none exists and opens the
 * file. Show and Hide attach and detach HandleLog on Application.logMessageReceived. HandleLog
 * queues each formatted entry and rebuilds the display string, while Update copies that string to
 * the Text and trims the queue to its five newest entries.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Text;

using UnityEngine.UI;

public class ScrenLogger : MonoSingleton<ScrenLogger>
{
    private Text txScreenLog;
    bool isShow = false;

    FileInfo m_logFileInfo;
    StreamWriter fileLogger;
    Queue<StringBuilder> myLogQueue = new Queue<StringBuilder>();
    StringBuilder myLog = new StringBuilder();

    public void Show()
    {
        // The flag keeps repeated Show calls from subscribing HandleLog more than once, which
        // would record every message twice.
        if (!isShow)
        {
            Application.logMessageReceived += HandleLog;
            isShow = true;
        }

    }
    public void Hide()
    {
        if (isShow)
        {
            Application.logMessageReceived -= HandleLog;
            isShow = false;
        }
    }
    void HandleLog(string logString, string stackTrace, LogType type)
    {
        StringBuilder newLog = new StringBuilder();
        newLog.Append(string.Intern("\n [")).Append(type).Append("] : ").Append(logString);
        if (type == LogType.Exception)
        {
            newLog.Append(string.Intern("\n")).Append(stackTrace);
        }
        myLogQueue.Enqueue(newLog);

        // The display string is rebuilt from the whole queue on every message. Trimming happens
        // later in Update, so the string can hold more than five entries when several messages
        // arrive between frames.
        myLog.Remove(0, myLog.Length);
        foreach (StringBuilder log in myLogQueue)
        {
            myLog.Append(log);
        }
        if (fileLogger != null)
        {
            // Only the raw message reaches the file, without its type or stack trace, and only
            // after Start has opened the file.
            fileLogger.WriteLine(logString);
        }
    }

    void Update()
    {
        if (txScreenLog != null)
        {
            txScreenLog.text = myLog.ToString();
        }
        while (myLogQueue.Count > 5)
        {
            myLogQueue.Dequeue();
        }
    }

    void Start()
    {
        if (GetComponent<Canvas>() == null)
        {
            var canvas = gameObject.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            // A sort order of 125 draws this overlay above overlay canvases with lower orders.
            // matchWidthOrHeight = 1 scales by screen height against the 1920x1080 reference.
            canvas.sortingOrder = 125;
            var scaler = gameObject.AddComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = new Vector2(1920, 1080);
            scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
            scaler.matchWidthOrHeight = 1;
        }

        string logPath = Application.persistentDataPath + string.Intern("/Log_BipedLog_") +
            System.DateTime.Now.ToString("yyyyMMddHH") + string.Intern(".txt");
        m_logFileInfo = new FileInfo(logPath);
        // The name includes year, month, day and hour, and CreateText overwrites an existing file,
        // so runs started within the same hour reuse one file. AutoFlush writes each line out
        // immediately.
        fileLogger = m_logFileInfo.CreateText();
        fileLogger.AutoFlush = true;
    }
    public override void Init()
    {
        base.Init();
        InitScreenLog();
    }
    /// <summary>
    /// 初始化日志打印
    /// </summary>
    private void InitScreenLog()
    {
        txScreenLog = GetComponentInChildren<Text>();

        if(txScreenLog == null)
        {
            var logGO = new GameObject("ScreenLogText");
            txScreenLog = logGO.AddComponent<Text>();
            txScreenLog.fontSize = 28;
        }
       
        
        if (txScreenLog != null)
        {
            txScreenLog.color = Color.white;
            txScreenLog.alignment = TextAnchor.UpperLeft;
            txScreenLog.verticalOverflow = VerticalWrapMode.Overflow;
            txScreenLog.supportRichText = true;
            RectTransform rt = txScreenLog.GetComponent<RectTransform>();
            // Gives the text a 1920x480 box raised 300 units, sized to the reference resolution
            // set in Start.
            rt.sizeDelta = new Vector2(1920, 480);
            rt.anchoredPosition = new Vector2(0, 300);

            txScreenLog.gameObject.transform.SetParent(gameObject.transform);
        }
    }

}
