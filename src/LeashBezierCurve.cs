/*
 * Bends a mesh built of rings along the Bezier's avatar curve. Start groups vertices into rings by
 * exact local y value and stores each vertex's offset from its ring's axis point. While the leash
 * is active, LateUpdate places each ring on the curve at a parameter taken from its height and
 * turns the offsets to follow the tangent.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One ring of vertices sharing a y value, with points, mesh indices and offsets from center kept
/// in matching order.
/// </summary>
public class Face
{
    public Vector3 center;
    public List<Vector3> points;
    public List<int> indices;
    public List<Vector3> distance;

    public Face()
    {
        center = Vector3.zero;
        points = new List<Vector3>();
        indices = new List<int>();
        distance = new List<Vector3>();
    }
}

public class LeashBezierCurve : MonoBehaviour
{
    public Bezier bezier;
    private float yMin = float.NaN;
    private float yMax = float.NaN;
    private float length;

    public MeshFilter meshFilter;
    private Mesh mesh;

    private List<float> yList;
    private Face[] faces;
    private Vector3 originalNormal;

    public LeashController doubleLeash;
    public Biped.SingleLeash singleLeash;
    private ILeash leash;

    private Vector3[] avatarPos;
    private Vector3[] verts;

    private void Start()
    {
        if (doubleLeash)
        {
            leash = doubleLeash;
        } else if (singleLeash)
        {
            leash = singleLeash;
        }

        // MeshFilter.mesh gives this filter its own mesh instance, which is rewritten every frame.
        mesh = meshFilter.mesh;
        yList = new List<float>();
        foreach (Vector3 v in mesh.vertices)
        {
            if (!yList.Contains(v.y))
            {
                yList.Add(v.y);
                
                if (float.IsNaN(yMin))
                {
                    yMin = v.y;
                } else if (v.y < yMin)
                {
                    yMin = v.y;
                }

                if (float.IsNaN(yMax))
                {
                    yMax = v.y;
                } else if (v.y > yMax)
                {
                    yMax = v.y;
                }
            }
        }

        // Every ring's height is divided by this when it is mapped to a curve parameter.
        length = yMax - yMin;

        faces = new Face[yList.Count];
        for (int i = 0; i < faces.Length; i++)
        {
            faces[i] = new Face();
            faces[i].center = new Vector3(0, yList[i], 0);
        }

        // Система вычисления расстояния от верт до центра плоскости
        for (int i = 0; i < mesh.vertices.Length; i++)
        {
            Vector3 v = mesh.vertices[i];
            foreach (var f in faces)
            {
                // Vertices join a ring only when their y matches it exactly.
                if (v.y == f.center.y)
                {
                    f.points.Add(v);
                    f.distance.Add(v-f.center);
                    f.indices.Add(i);
                }
            }
        }

        // The mesh's up axis in local space, used as the reference each ring is rotated
        // from.
        originalNormal = Vector3.up;
    }

    private void LateUpdate()
    {
        if (leash != null && leash.IsActivated())
        {
            CalculateNewPoints();
        }
    }

    private void CalculateNewPoints()
    {
        avatarPos = leash.GetAvatarPos();
        transform.position = (avatarPos[0] + avatarPos[1])/2;

        verts = mesh.vertices;
        foreach (var f in faces)
        {
            for (int i = 0; i < f.points.Count; i++)
            {
                // Example: yMin -1 and yMax 1 put a ring at y 0 at t 0.5, the curve's middle.
                Vector3 PTarget = bezier.CalculateCubicBezierPoint(bezier.avatarPoints,
                                    (f.center.y-yMin) / length);
                Vector3 TTarget = bezier.BezierTangent(bezier.avatarPoints,
                                    (f.center.y - yMin) / length);

                Vector3 newUp = transform.InverseTransformVector(TTarget);
                Vector3 PTargetLS = transform.InverseTransformPoint(PTarget);


                // The rest offset, taken from Start and not from already bent vertices, is turned
                // from up to the tangent so the ring lies across the curve.
                Vector3 offset = Quaternion.FromToRotation(originalNormal, newUp) * f.distance[i];
                Vector3 newPLocal = PTargetLS + offset;
                verts[f.indices[i]] = newPLocal;
            }
        }

        // vertices returns a copy, so the array is assigned back, and then bounds and normals are
        // recomputed.
        mesh.vertices = verts;
        mesh.RecalculateBounds();
        mesh.RecalculateNormals();

        transform.position = (avatarPos[0] + avatarPos[1]) / 2;
    }
}
