using UnityEngine;

/// <summary>
/// An oriented box of SquareLightProbeGroup: corner, edge lengths and Euler angles.
/// </summary>
[System.Serializable]
public class LightVolume
{
    public Vector3 anchor;
    public Vector3 size;
    public Vector3 rotation;
}
