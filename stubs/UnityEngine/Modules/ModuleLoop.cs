// Part of the Unity engine stand-in's modules: the engine advances animators, video players and tweens once
// per frame; here a hidden object's Update does it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal sealed class ModuleLoop : MonoBehaviour
    {
        private static ModuleLoop s_Runner;
        private static readonly List<Func<bool>> s_Ticks = new List<Func<bool>>();
        private static readonly List<Func<bool>> s_Added = new List<Func<bool>>();

        /// <summary>Calls tick once per frame from the next frame on, until it returns false (added once).</summary>
        public static void Add(Func<bool> tick)
        {
            if (!s_Ticks.Contains(tick) && !s_Added.Contains(tick)) s_Added.Add(tick);
            if (s_Runner == null)
            {
                var go = new GameObject("ModuleLoop");
                go.hideFlags = HideFlags.HideAndDontSave;
                DontDestroyOnLoad(go);
                s_Runner = go.AddComponent<ModuleLoop>();
            }
        }

        private void Update()
        {
            s_Ticks.AddRange(s_Added);
            s_Added.Clear();
            for (int i = 0; i < s_Ticks.Count; i++)
                if (!s_Ticks[i]()) s_Ticks[i] = null;
            s_Ticks.RemoveAll(t => t == null);
        }
    }
}
