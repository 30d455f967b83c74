// Stand-in for Cinemachine (Unity), namespace Cinemachine: CinemachinePathBase and CinemachinePath, a path
// through waypoints (local position and tangent) made of cubic Bezier segments. Positions along it are given
// in path units (waypoint index plus fraction) or in distance, measured by sampling each segment
// m_Resolution times.
using System;
using UnityEngine;

namespace Cinemachine
{
    public abstract class CinemachinePathBase : MonoBehaviour
    {
        public enum PositionUnits
        {
            PathUnits,
            Distance,
            Normalized
        }

        public int m_Resolution = 20;

        public abstract bool Looped { get; }

        public abstract float MaxPos { get; }

        public abstract Vector3 EvaluateLocalPosition(float pos);

        public Vector3 EvaluatePosition(float pos)
        {
            return transform.TransformPoint(EvaluateLocalPosition(pos));
        }

        public float PathLength
        {
            get { float[] d = Distances(); return d[d.Length - 1]; }
        }

        // Cumulative distance at every 1/m_Resolution of a path unit.
        private float[] Distances()
        {
            // The table is rebuilt on every call, so each distance lookup samples the whole path,
            // whereas Cinemachine caches it until InvalidateDistanceCache.
            int steps = Mathf.Max(1, Mathf.RoundToInt(MaxPos * m_Resolution));
            float[] distances = new float[steps + 1];
            Vector3 prev = EvaluatePosition(0f);
            for (int i = 1; i <= steps; i++)
            {
                Vector3 p = EvaluatePosition(MaxPos * i / steps);
                distances[i] = distances[i - 1] + Vector3.Distance(prev, p);
                prev = p;
            }
            return distances;
        }

        public float ToNativePathUnits(float pos, PositionUnits units)
        {
            if (units == PositionUnits.PathUnits)
            {
                return pos;
            }
            float[] d = Distances();
            float length = d[d.Length - 1];
            float distance = units == PositionUnits.Normalized ? pos * length : pos;
            if (length <= 0f)
            {
                return 0f;
            }
            int i = Array.BinarySearch(d, distance);
            if (i >= 0)
            {
                return MaxPos * i / (d.Length - 1);
            }
            i = ~i;
            if (i <= 0)
            {
                return 0f;
            }
            if (i >= d.Length)
            {
                return MaxPos;
            }
            float t = (distance - d[i - 1]) / (d[i] - d[i - 1]);
            return MaxPos * (i - 1 + t) / (d.Length - 1);
        }

        public float MaxUnit(PositionUnits units)
        {
            switch (units)
            {
                case PositionUnits.Distance:
                    return PathLength;
                case PositionUnits.Normalized:
                    return 1f;
                default:
                    return MaxPos;
            }
        }

        // Wraps a position onto a looped path, clamps it onto an open one.
        public float NormalizeUnit(float pos, PositionUnits units)
        {
            float max = MaxUnit(units);
            if (max <= 0f)
            {
                return 0f;
            }
            if (Looped)
            {
                pos %= max;
                return pos < 0f ? pos + max : pos;
            }
            return Mathf.Clamp(pos, 0f, max);
        }

        public Vector3 EvaluatePositionAtUnit(float pos, PositionUnits units)
        {
            return EvaluatePosition(ToNativePathUnits(NormalizeUnit(pos, units), units));
        }
    }

    public class CinemachinePath : CinemachinePathBase
    {
        [Serializable]
        public struct Waypoint
        {
            public Vector3 position;
            public Vector3 tangent;
        }

        public bool m_Looped;
        public Waypoint[] m_Waypoints = new Waypoint[0];

        public override bool Looped
        {
            get { return m_Looped; }
        }

        public override float MaxPos
        {
            get
            {
                int count = m_Waypoints.Length - 1;
                if (count < 1)
                {
                    return 0f;
                }
                return m_Looped ? count + 1 : count;
            }
        }

        public override Vector3 EvaluateLocalPosition(float pos)
        {
            if (m_Waypoints.Length == 0)
            {
                return Vector3.zero;
            }
            if (m_Waypoints.Length == 1 || MaxPos <= 0f)
            {
                return m_Waypoints[0].position;
            }
            // This clamps even on a looped path, where Cinemachine wraps the position, so a looped
            // position past MaxPos must be normalized first.
            pos = Mathf.Clamp(pos, 0f, MaxPos);
            int index = Mathf.Min(Mathf.FloorToInt(pos), Mathf.RoundToInt(MaxPos) - 1);
            float t = pos - index;
            Waypoint a = m_Waypoints[index];
            Waypoint b = m_Waypoints[(index + 1) % m_Waypoints.Length];
            Vector3 p1 = a.position + a.tangent;
            Vector3 p2 = b.position - b.tangent;
            float u = 1f - t;
            return u * u * u * a.position + 3f * u * u * t * p1 + 3f * u * t * t * p2 + t * t * t * b.position;
        }

        public int GetWayPointIndexFromDistance(float distance)
        {
            float pos = ToNativePathUnits(NormalizeUnit(distance, PositionUnits.Distance), PositionUnits.Distance);
            return Mathf.Clamp(Mathf.FloorToInt(pos), 0, Mathf.Max(0, m_Waypoints.Length - 1));
        }

        public Vector3 GetWayPointWorldPosition(int index)
        {
            return transform.TransformPoint(m_Waypoints[index].position);
        }
    }
}
