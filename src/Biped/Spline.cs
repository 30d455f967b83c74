using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    /// <summary>
    /// A spline point in the spline's local space; direction is the point its outgoing tangent
    /// handle sits on (the incoming handle is mirrored through position).
    /// </summary>
    [Serializable]
    public class SplineNode
    {
        public Vector3 position;
        public Vector3 direction;
    }

    /// <summary>
    /// One cubic Bezier piece between two nodes; its length is measured with SAMPLE_COUNT chords.
    /// </summary>
    public class CubicBezierCurve
    {
        const int SAMPLE_COUNT = 30;

        public SplineNode n1;
        public SplineNode n2;
        public float length;
        float[] sampleDistances = new float[SAMPLE_COUNT + 1];

        public CubicBezierCurve(SplineNode n1, SplineNode n2)
        {
            this.n1 = n1;
            this.n2 = n2;
            length = 0;
            Vector3 prev = GetLocation(0);
            for (int i = 1; i <= SAMPLE_COUNT; i++)
            {
                Vector3 cur = GetLocation((float)i / SAMPLE_COUNT);
                length += Vector3.Distance(prev, cur);
                sampleDistances[i] = length;
                prev = cur;
            }
        }

        Vector3 Handle2 { get { return 2 * n2.position - n2.direction; } }

        public Vector3 GetLocation(float t)
        {
            float u = 1 - t;
            return u * u * u * n1.position + 3 * u * u * t * n1.direction + 3 * u * t * t * Handle2 + t * t * t * n2.position;
        }

        public Vector3 GetTangent(float t)
        {
            float u = 1 - t;
            Vector3 tangent = 3 * u * u * (n1.direction - n1.position) + 6 * u * t * (Handle2 - n1.direction) + 3 * t * t * (n2.position - Handle2);
            return tangent.normalized;
        }

        /// <summary>
        /// Curve parameter at a distance from n1, interpolated between the measured samples.
        /// </summary>
        public float GetTimeAtDistance(float d)
        {
            for (int i = 1; i <= SAMPLE_COUNT; i++)
            {
                if (d <= sampleDistances[i])
                {
                    float span = sampleDistances[i] - sampleDistances[i - 1];
                    float ratio = span > 0 ? (d - sampleDistances[i - 1]) / span : 0;
                    return (i - 1 + ratio) / SAMPLE_COUNT;
                }
            }
            return 1;
        }
    }

    /// <summary>
    /// A curve through nodes, in the local space of its transform. Distances run from 0 at the
    /// first node to length at the last and are clamped to that range; a ratio runs from 0 to 1
    /// over the pieces, each piece taking an equal share.
    /// </summary>
    public class Spline : MonoBehaviour
    {
        public List<SplineNode> nodes = new List<SplineNode>();

        List<CubicBezierCurve> curves = new List<CubicBezierCurve>();

        public float length
        {
            get
            {
                float l = 0;
                foreach (var curve in GetCurves())
                {
                    l += curve.length;
                }
                return l;
            }
        }

        /// <summary>
        /// Rebuilt from the nodes on every call, so moved nodes are seen at once.
        /// </summary>
        public List<CubicBezierCurve> GetCurves()
        {
            curves.Clear();
            for (int i = 0; i + 1 < nodes.Count; i++)
            {
                curves.Add(new CubicBezierCurve(nodes[i], nodes[i + 1]));
            }
            return curves;
        }

        public Vector3 GetLocationAlongSpline(float ratio)
        {
            float t;
            var curve = GetCurveAtRatio(ratio, out t);
            return curve.GetLocation(t);
        }

        public Vector3 GetTangentAlongSpline(float ratio)
        {
            float t;
            var curve = GetCurveAtRatio(ratio, out t);
            return curve.GetTangent(t);
        }

        public Vector3 GetLocationAlongSplineAtDistance(float d)
        {
            float t;
            var curve = GetCurveAtDistance(d, out t);
            return curve.GetLocation(t);
        }

        public Vector3 GetTangentAlongSplineAtDistance(float d)
        {
            float t;
            var curve = GetCurveAtDistance(d, out t);
            return curve.GetTangent(t);
        }

        CubicBezierCurve GetCurveAtRatio(float ratio, out float t)
        {
            var list = GetCurves();
            float scaled = Mathf.Clamp01(ratio) * list.Count;
            int index = Mathf.Min((int)scaled, list.Count - 1);
            t = scaled - index;
            return list[index];
        }

        CubicBezierCurve GetCurveAtDistance(float d, out float t)
        {
            var list = GetCurves();
            d = Mathf.Max(d, 0);
            for (int i = 0; i < list.Count - 1; i++)
            {
                if (d <= list[i].length)
                {
                    t = list[i].GetTimeAtDistance(d);
                    return list[i];
                }
                d -= list[i].length;
            }
            var last = list[list.Count - 1];
            t = last.GetTimeAtDistance(d);
            return last;
        }
    }
}
