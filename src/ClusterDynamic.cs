/*
 * Applies initState as the object's active state on Awake.
 */
using UnityEngine;

public class ClusterDynamic : MonoBehaviour
{
    public bool initState = true;

    void Awake()
    {
        gameObject.SetActive(initState);
    }
}
