// Stand-in for the native crash reporter behind the game's SWIG wrapper BugReport (BugReportPINVOKE).
// It keeps what it is told; CrashTest writes a report naming the app and its extra report file into
// the report path (the working folder until SetBugReportPath) and then ends the process as a crash.
using System;
using System.Collections.Generic;
using System.IO;

public static class BugReportPINVOKE
{
    static string appName = string.Empty;
    static string appCallName = string.Empty;
    static string restartPath = string.Empty;
    static string restartCmd = string.Empty;
    static string version = string.Empty;
    static uint language;
    static string reportPath;
    static readonly Dictionary<string, string> extraReportFiles = new Dictionary<string, string>();

    public static void InitBugReport(string strAppName, string strAppCallName, string strRestartPath, string strRestartCmd, ushort wMajorVer, ushort wMinorVer, uint dwBuild, uint lcid)
    {
        appName = strAppName ?? string.Empty;
        appCallName = strAppCallName ?? string.Empty;
        restartPath = strRestartPath ?? string.Empty;
        restartCmd = strRestartCmd ?? string.Empty;
        version = wMajorVer + "." + wMinorVer + "." + dwBuild;
        language = lcid;
    }

    public static bool SetExtRptFilePath(string strAppName, string strExtRptFilePath)
    {
        extraReportFiles[strAppName ?? string.Empty] = strExtRptFilePath ?? string.Empty;
        return true;
    }

    public static bool SetBugReportPath(string strModulePath)
    {
        reportPath = strModulePath;
        return true;
    }

    public static void CrashTest()
    {
        string folder = string.IsNullOrEmpty(reportPath) ? Environment.CurrentDirectory : reportPath;
        string extra;
        extraReportFiles.TryGetValue(appName, out extra);
        Directory.CreateDirectory(folder);
        File.WriteAllLines(Path.Combine(folder, "crash_" + appName + ".txt"), new[]
        {
            "app: " + appName + " (" + appCallName + ") " + version + " lcid " + language,
            "restart: " + restartPath + " " + restartCmd,
            "extra report file: " + (extra ?? string.Empty),
            "time: " + DateTime.UtcNow.ToString("o"),
        });
        Environment.FailFast("BugReport.CrashTest: " + appName);
    }
}
