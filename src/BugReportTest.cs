/*
 * On Start, registers the app with BugReport and gives it a log file path; after twenty seconds,
 * calls CrashTest.
 */
using System;

public class BugReportTest : UnityEngine.MonoBehaviour
{
    void Start()
    {
        // Rejoins the segments with backslashes, so "C:/a/b" becomes "C:\a\b\output_log.txt".
        string[] parts = UnityEngine.Application.persistentDataPath.Split('/', StringSplitOptions.None);
        string strPath = parts[0];
        for (var i = 1; i < parts.Length; i++)
        {
            strPath += "\\" + parts[i];
        }
        strPath += "\\output_log.txt";

        BugReport.InitBugReport("biped", "biped", UnityEngine.Application.dataPath, "", 1, 0, 1, 1033);
        BugReport.SetExtRptFilePath("biped", strPath);

    }
    void Update()
    {
        // Real time ignores the time scale; once it passes 20, every frame calls CrashTest again.
        if (UnityEngine.Time.realtimeSinceStartup > 20)
        {
            BugReport.CrashTest();
        }
    }
}
