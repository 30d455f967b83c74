/*
 * FpsStat holds frame-rate statistics for one sub-level. DebugUI is a singleton overlay that
 * builds its text in a bounded StringBuilder and pushes it to a UI Text. The expected sequence is
 * ResetText, then AddNewLine calls, then UpdateTextContent. Init makes sure the overlay sits under
 * a Canvas, creating a screen-space overlay canvas scaled from a 1920x1080 reference if none
 * exists. Start hides the screen logger and the network debug view, and shows the command console
 * only if showGameCommand is set.
 */
using UnityEngine;
using UnityEngine.UI;
using Biped;
using System.Collections.Generic;
using System.Text;

using Biped.GameCmd;

public class FpsStat
{
    public int subLv; //当前 Session 的子Level
    public float avgFps; //平均 FPS
    public int fpsCnt; //FPS 统计计数
    public float timeTotal; //累计 Time
    public float lowestFps = 100;
    public RecordHistoryProperty<float> recentTime = new RecordHistoryProperty<float>(4, 16 / 1000.0f);

    public FpsStat(int lv1)
    {
        subLv = lv1;
    }
}

/// <summary>
/// 公共调试 UI
/// </summary>
public class DebugUI : MonoSingleton<DebugUI>
{
    #region 内部调试变量

    public bool showNetDebug;
    public bool showScreenLog;
    public bool showScreenInfo;
    public bool showRenderTrace;
    public bool showGameCommand;
    public bool soundEvTrace;
    #endregion

    #region 常量数据

    /// <summary>
    /// Max capacity of the builder. Appending past 1064 characters makes StringBuilder throw
    /// ArgumentOutOfRangeException.
    /// </summary>
    private const int maxCount = 1064;

    private const int curCount = 1024;

    private const string strRet = "\n";
    private const string strCntDistance = "Distance: ";
    private const string strCntDiv = "/";
    private const string strCntSubLv = "SubLevel[total:";
    private const string strCntP1 = ",p1:";
    private const string strCntP2 = ",p2:";
    private const string strCntRec = "]";
    private const string strCntEntCount = "EntityCount:";

    private const string strCntComp = " Component: ";

    private const string strAoiEntCount = "AOI EntityCount:";
    private const string strAoiBehr = "AOIBehavior:";

    private const string strActAoi = "ActiveAOI:";
    private const string strCntPlyTime = "Play Time:";
    private const string strCntDeadCount = "| DeadCount:";

    #endregion
    private static int lastStat = 0;

    public static bool syncTrack = false;

    private void Start()
    {
        MonoSingleton<GameCommandUI>.Instance.gameObject.SetActive(showGameCommand);
        MonoSingleton<ScrenLogger>.Instance.gameObject.SetActive(false);
        // Null-checked, because no network debug instance may exist.
        if (NetWorkDebug.Instance != null)
            NetWorkDebug.Instance.gameObject.SetActive(false);
    }

    public override void Init()
    {
        base.Init();
        Canvas canvas = GetComponentInParent<Canvas>();
        if (canvas == null)
        {
            GameObject obj = new GameObject("DebugInfoCavas");
            canvas = obj.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            // Same sort order as the command console's canvas, drawn above canvases with lower
            // orders.
            canvas.sortingOrder = 125;
            CanvasScaler scaler = obj.AddComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = new Vector2(1920.0f, 1080.0f);
            scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;
            scaler.matchWidthOrHeight = 1.0f;
        }

        if (canvas != null)
        {
            // Reparenting is needed because UI Text only renders under a Canvas.
            this.transform.SetParent(canvas.gameObject.transform);
        }
    }

    private StringBuilder strBtContent = new StringBuilder(curCount, maxCount);
    #region 其他数据
    private string buildversion = "";
    #endregion

    void OnLevelStart(object ev)
    {
        // The event argument is ignored; a new level restarts sub-level numbering at 1.
        curSubLevelNo = 1;
    }

    private int subLv1 = 1, subLv2 = 1;
    private int curSubLevelNo = 1;

    protected void ResetText()
    {
        strBtContent.Remove(0, strBtContent.Length);
        // Shrinks the capacity back to 1024 after clearing.
        strBtContent.Capacity = curCount;
    }

    protected void SetTextColor(Color col)
    {
        if (txDebugInfo != null)
        {
            txDebugInfo.color = col;
        }
    }

    protected void UpdateTextContent()
    {
        if (txDebugInfo != null)
        {
            txDebugInfo.text = strBtContent.ToString();
        }
    }

    protected void AddNewLine(string strInfo)
    {
        // string.Intern throws on null, so callers must pass a non-null string; empty lines are
        // skipped.
        string strResult = string.Intern(strInfo);
        if (!string.IsNullOrEmpty(strResult))
        {
            strBtContent.AppendLine(strResult);
        }
    }

    private Text txDebugInfo;
    public string sfps = string.Empty;
    public float lowerFps = 50;

    private class FpsStateDic : InstanceDataDictionary<int, FpsStat>
    {
        public FpsStateDic(int size) : base(size) { }
        /// <summary>
        /// Linear search of the first count slots by key; returns -1 when no slot matches.
        /// </summary>
        public override int FindInsData(int type)
        {
            int idx = -1;
            for (int i = 0; i < this.count; ++i)
            {
                if (arrInstance[i] != null && arrInstance[i].key == type)
                {
                    idx = i;
                    break;
                }
            }
            return idx;
        }
    }
}
