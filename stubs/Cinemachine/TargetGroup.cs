// Stand-in for Cinemachine (Unity), namespace Cinemachine: CinemachineTargetGroup, a weighted set of target
// transforms with their bounds, average position and orientation. Each LateUpdate it places its own transform
// (UpdateTransform), as the game's subclass expects.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineTargetGroup : MonoBehaviour
    {
        [Serializable]
        public struct Target
        {
            public Transform target;
            public float weight;
            public float radius;
        }

        public enum PositionMode
        {
            GroupCenter,
            GroupAverage
        }

        public enum RotationMode
        {
            Manual,
            GroupAverage
        }

        public PositionMode m_PositionMode = PositionMode.GroupCenter;
        public RotationMode m_RotationMode = RotationMode.Manual;
        public List<Target> m_Targets = new List<Target>();
        public bool aoiActive = true;

        private IEnumerable<Target> Live()
        {
            foreach (Target t in m_Targets)
            {
                if (t.target != null && t.weight > 0f)
                {
                    yield return t;
                }
            }
        }

        public int TargetCount
        {
            get { int n = 0; foreach (Target t in Live()) { n++; } return n; }
        }

        public bool IsEmpty
        {
            get { return TargetCount == 0; }
        }

        public Bounds BoundingBox
        {
            get { return IsEmpty ? new Bounds(transform.position, Vector3.zero) : GetViewBounds(Matrix4x4.identity); }
        }

        public void AddTarget(Target target)
        {
            m_Targets.Add(target);
        }

        public void RemoveTarget(Transform target)
        {
            m_Targets.RemoveAll(t => t.target == target);
        }

        public void RefleshTarget(Transform target, float weight, float radius)
        {
            for (int i = 0; i < m_Targets.Count; i++)
            {
                if (m_Targets[i].target == target)
                {
                    Target t = m_Targets[i];
                    t.weight = weight;
                    t.radius = radius;
                    m_Targets[i] = t;
                }
            }
        }

        // Weighted mean of the target positions; averageWeight is the mean weight. softZone is kept for the
        // caller's signature only.
        public Vector3 CalculateAveragePosition(out float averageWeight, float softZone)
        {
            Vector3 sum = Vector3.zero;
            float weight = 0f;
            int n = 0;
            foreach (Target t in Live())
            {
                sum += t.target.position * t.weight;
                weight += t.weight;
                n++;
            }
            averageWeight = n > 0 ? weight / n : 0f;
            return weight > 0f ? sum / weight : transform.position;
        }

        public Quaternion CalculateAverageOrientation()
        {
            Vector3 forward = Vector3.zero;
            Vector3 up = Vector3.zero;
            foreach (Target t in Live())
            {
                forward += t.target.rotation * Vector3.forward * t.weight;
                up += t.target.rotation * Vector3.up * t.weight;
            }
            return forward == Vector3.zero ? transform.rotation : Quaternion.LookRotation(forward, up);
        }

        // The targets' spheres seen through a view-projection matrix, as a rect in screen fractions.
        public Rect GetScreenRect(Matrix4x4 viewProjection)
        {
            float xMin = float.MaxValue, yMin = float.MaxValue, xMax = float.MinValue, yMax = float.MinValue;
            foreach (Target t in Live())
            {
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = t.target.position + new Vector3((i & 1) == 0 ? -t.radius : t.radius, (i & 2) == 0 ? -t.radius : t.radius, (i & 4) == 0 ? -t.radius : t.radius);
                    Vector3 p = viewProjection.MultiplyPoint(corner);
                    xMin = Mathf.Min(xMin, (p.x + 1f) * 0.5f);
                    xMax = Mathf.Max(xMax, (p.x + 1f) * 0.5f);
                    yMin = Mathf.Min(yMin, (p.y + 1f) * 0.5f);
                    yMax = Mathf.Max(yMax, (p.y + 1f) * 0.5f);
                }
            }
            return xMin > xMax ? new Rect() : new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
        }

        // The targets' spheres in the space of the observer matrix.
        public Bounds GetViewBounds(Matrix4x4 observer)
        {
            bool first = true;
            Bounds b = new Bounds();
            foreach (Target t in Live())
            {
                // Every live target counts at its full position and radius whatever its weight,
                // whereas Cinemachine pulls lighter targets toward the average and shrinks their
                // radius.
                Bounds tb = new Bounds(observer.MultiplyPoint3x4(t.target.position), Vector3.one * (t.radius * 2f));
                if (first)
                {
                    b = tb;
                    first = false;
                }
                else
                {
                    b.Encapsulate(tb);
                }
            }
            return b;
        }

        public virtual void UpdateTransform()
        {
            if (IsEmpty)
            {
                return;
            }
            if (m_PositionMode == PositionMode.GroupCenter)
            {
                transform.position = BoundingBox.center;
            }
            else
            {
                float weight;
                transform.position = CalculateAveragePosition(out weight, 0f);
            }
            if (m_RotationMode == RotationMode.GroupAverage)
            {
                transform.rotation = CalculateAverageOrientation();
            }
        }

        private void LateUpdate()
        {
            UpdateTransform();
        }
    }
}
