/*
 * Logs an info message naming its GameObject each time this component is disabled.
 */
using UnityEngine;


public class LifeTrackDebug : MonoBehaviour
{
    public void OnDisable() {
        Logger.LogInfo("disable track---", this.gameObject);
    }
}
