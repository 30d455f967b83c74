/*
 * Applies one checkpoint of an ObjActiveAssets when a player collider enters this trigger, and
 * again on every physics step while it stays inside.
 */
using UnityEngine;

public class TriggerActive : MonoBehaviour
{
    public ObjActiveAssets objAssets;
    public bool checkPointEnable = true;
    public bool checkPointUnenable = false;
    public int checkPointIndex = 0;
    // Start is called before the first frame update
    void Start()
    {
    }

    void OnTriggerEnter(Collider other)
    {
        // Two tests must pass: the root object's name contains creature in any letter case, and
        // the touching collider's own object is tagged Player/Girl or Player/Boy.
        if (other.transform.root.name.ToLower().Contains("creature"))
        {
            if (other.gameObject.CompareTag("Player/Girl")
                || other.gameObject.CompareTag("Player/Boy"))
            {
                if (objAssets)
                {
                    objAssets.SetCheckPoint(checkPointIndex,checkPointEnable,checkPointUnenable);
                }
            }
        }
    }
    /// <summary>
    /// Repeats the same checks, so the checkpoint is applied again on each step.
    /// </summary>
    void OnTriggerStay(Collider other)
    {
        if (other.transform.root.name.ToLower().Contains("creature"))
        {
            if (other.gameObject.CompareTag("Player/Girl")
            || other.gameObject.CompareTag("Player/Boy"))
            {
                if (objAssets)
                {
                    objAssets.SetCheckPoint(checkPointIndex,checkPointEnable,checkPointUnenable);
                }
            }
        }
    }
}
