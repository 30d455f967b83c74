using System;
using UnityEngine;

/// <summary>
/// The four points of a cubic Bezier: point1 starts it, point2 ends it, the control points lie
/// between.
/// </summary>
[Serializable]
public class BezierPoints
{
    public Transform point1;
    public Transform controlPoint1;
    public Transform controlPoint2;
    public Transform point2;
}
