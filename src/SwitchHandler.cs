/*
 * Component whose Init only writes a fixed message to the Unity log.
 */
using UnityEngine;

public class SwitchHandler : MonoBehaviour
{
    public void Init()
    {
        Debug.Log("Init SwitchHandler");
    }
}
