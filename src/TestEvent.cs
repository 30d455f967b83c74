/*
 * Logs the given message to the Unity console.
 */
using UnityEngine;

public class TestEvent : MonoBehaviour
{
    public void DebugMessage(string message)
    {
        Debug.Log(message);
    }
}
