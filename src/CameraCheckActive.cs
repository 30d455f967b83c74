/*
 * Applies one checkpoint of an ObjActiveAssets, chosen by checkPointIndex and using the two
 * configured flags, whenever either public method runs.
 */
using UnityEngine;
using Cinemachine;

public class CameraCheckActive : MonoBehaviour
{
    public ObjActiveAssets objAssets;
    public bool checkPointEnable = true;
    public bool checkPointUnenable = false;
    public int checkPointIndex = 0;

    /// <summary>
    /// The argument is not read, and nothing happens while objAssets is unset.
    /// </summary>
    public void SetActive(bool active)
    {
        if (objAssets != null)
        {
            objAssets.SetCheckPoint(checkPointIndex, checkPointEnable, checkPointUnenable);
        }
    }
    public void SetUNActive(bool active)
    {
        if (objAssets != null)
        {
            objAssets.SetCheckPoint(checkPointIndex, checkPointEnable, checkPointUnenable);
        }
    }
}
