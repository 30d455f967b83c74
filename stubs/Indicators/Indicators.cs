// Stand-in for the screen-indicator asset (global namespace): IndicatorViewer, IndicatorTarget and
// IndicatorPanel. Nothing is projected or drawn. Enabled viewers are listed in IndicatorViewer.Viewers; a
// target makes one panel per viewer, under the viewer, the first time it is asked for it, and a panel holds
// its visibility and its on-/off-screen objects as they are set.
using System.Collections.Generic;
using UnityEngine;

public class IndicatorViewer : MonoBehaviour
{
    public static readonly List<IndicatorViewer> Viewers = new List<IndicatorViewer>();

    protected void OnEnable()
    {
        if (!Viewers.Contains(this))
        {
            Viewers.Add(this);
        }
    }

    protected void OnDisable()
    {
        Viewers.Remove(this);
    }
}

public class IndicatorPanel : MonoBehaviour
{
    public bool isVisable;
    public GameObject OnScreen;
    public GameObject OffScreen;
}

public class IndicatorTarget : MonoBehaviour
{
    private readonly Dictionary<IndicatorViewer, IndicatorPanel> panels = new Dictionary<IndicatorViewer, IndicatorPanel>();

    public IndicatorPanel IndicatorPanel(IndicatorViewer viewer)
    {
        IndicatorPanel panel;
        if (!panels.TryGetValue(viewer, out panel) || panel == null)
        {
            panel = new GameObject("IndicatorPanel").AddComponent<IndicatorPanel>();
            panel.transform.SetParent(viewer.transform, false);
            panels[viewer] = panel;
        }
        return panel;
    }
}
