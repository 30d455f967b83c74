// Stands in for the Unity engine: LayerMask, AnimationCurve, Keyframe, Gradient.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        // Unity's built-in layers; the project's own layers (its settings are not shipped) are numbered from 8 in the
        // order they are first asked for.
        static readonly List<string> s_Names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

        [SerializeField] int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            int i = s_Names.IndexOf(layerName);
            if (i >= 0) return i;
            if (s_Names.Count >= 32) return -1;
            // Unity gives -1 for a name not defined in its settings; here a new name takes the
            // next free layer until all 32 are used.
            s_Names.Add(layerName);
            return s_Names.Count - 1;
        }


        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int l = NameToLayer(n);
                if (l >= 0) mask |= 1 << l;
            }
            return mask;
        }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] List<Keyframe> m_Keys = new List<Keyframe>();

        // Hermite interpolation between the keys; clamped outside them
        public float Evaluate(float time)
        {
            int n = m_Keys.Count;
            if (n == 0) return 0f;
            if (time <= m_Keys[0].time) return m_Keys[0].value;
            if (time >= m_Keys[n - 1].time) return m_Keys[n - 1].value;
            int i = 1;
            while (m_Keys[i].time < time) i++;
            Keyframe a = m_Keys[i - 1], b = m_Keys[i];
            float dt = b.time - a.time;
            if (dt <= 0f) return b.value;
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
            return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * dt * a.outTangent
                 + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * dt * b.inTangent;
        }
    }

    [Serializable]
    public class Gradient
    {
        // Unity's default gradient: white, opaque
        [SerializeField] List<Color> m_Colors = new List<Color> { Color.white, Color.white };
        [SerializeField] List<float> m_Times = new List<float> { 0f, 1f };

        public Color Evaluate(float time)
        {
            if (m_Colors.Count == 0) return Color.white;
            if (time <= m_Times[0]) return m_Colors[0];
            for (int i = 1; i < m_Times.Count; i++)
                if (time <= m_Times[i])
                    return Color.Lerp(m_Colors[i - 1], m_Colors[i], (time - m_Times[i - 1]) / Math.Max(1E-06f, m_Times[i] - m_Times[i - 1]));
            return m_Colors[m_Colors.Count - 1];
        }
    }
}
