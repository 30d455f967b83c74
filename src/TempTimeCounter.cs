/*
 * Countdown display: while tickTag is set, time drops by each frame's delta down to zero, and the
 * text shows seconds and sixtieths of a second.
 */
using UnityEngine;
using UnityEngine.UI;

public class TempTimeCounter : MonoBehaviour
{
    public Text text;

    [System.NonSerialized]
    public bool tickTag = false;
    [System.NonSerialized]
    public float time = 0f;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (!text)
        {
            return;
        }

        if (tickTag)
        {
            time = Mathf.Max(time - Time.deltaTime, 0f);
        }

        // Minutes are used only to take whole minutes off the seconds; they are not printed.
        int m = Mathf.FloorToInt(time / 60f);
        int s = Mathf.FloorToInt(time - m * 60f);
        // The fraction of a second is scaled by 60, not 1000. For example, time 75.5 gives m 1, s
        // 15 and ms 30, shown as "15:30".
        int ms = Mathf.FloorToInt((time - m * 60f - s) * 60f);
        
        text.text = (s < 10 ? "0" : "") + s.ToString() 
            + ":" 
            + (ms < 10 ? "0" : "") + ms.ToString();
    }

}
