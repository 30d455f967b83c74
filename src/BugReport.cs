/// <summary>
/// Static wrappers that pass every argument unchanged to the same-named BugReportPINVOKE method,
/// and return its bool result for the two path setters.
/// </summary>
public class BugReport
{
	public static void CrashTest() 
	{
	  BugReportPINVOKE.CrashTest();
	}

	/// <summary>
	/// BugReportTest passes the same app name here and to SetExtRptFilePath.
	/// </summary>
	public static void InitBugReport(string strAppName, string strAppCallName, string strRestartPath, string strRestartCmd, ushort wMajorVer, ushort wMinorVer, uint dwBuild, uint lcid) 
	{
	  BugReportPINVOKE.InitBugReport(strAppName, strAppCallName, strRestartPath, strRestartCmd, wMajorVer, wMinorVer, dwBuild, lcid);
	}

	public static bool SetExtRptFilePath(string strAppName, string strExtRptFilePath) 
	{
	  return BugReportPINVOKE.SetExtRptFilePath(strAppName, strExtRptFilePath);
	}

	public static bool SetBugReportPath(string strModulePath) {
	  return BugReportPINVOKE.SetBugReportPath(strModulePath);
	}
 
}
