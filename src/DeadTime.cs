/*
 * Counts a time budget down each frame and restarts from TotalTime once it drops below zero. The
 * remaining seconds are drawn as red text in the top-left corner.
 */
using UnityEngine;

public class DeadTime : MonoBehaviour
{
    public float TotalTime = 60;
    public float RemainTime = 60;

    GUIStyle guiStyle = new GUIStyle();

    // Use this for initialization
    void Start()
    {
        // Overwrites any RemainTime set in the inspector.
        RemainTime = TotalTime;
    }


    public void Reset()
    {
        RemainTime = TotalTime;
    }

    // Update is called once per frame
    void Update()
    {
        RemainTime -= Time.deltaTime;
        // The countdown never stops; it loops back to TotalTime.
        if (RemainTime < 0)
            Reset();
    }


    void OnGUI()
    {
        guiStyle.fontSize = 20;
        guiStyle.normal.textColor = Color.red;
        GUI.Label(new Rect(0, 0, 200, 50), "TimeRemain:" + RemainTime.ToString(), guiStyle);
    }

}
