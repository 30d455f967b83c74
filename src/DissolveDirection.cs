/*
 * Component that holds a per-object axis in local space, zero by default.
 */
using UnityEngine;

public class DissolveDirection : MonoBehaviour
{
    public Vector3 localAxis = Vector3.zero;
}
