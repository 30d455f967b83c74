// Stands in for Unity's animation module: an Animator runs the states of its controller (entered by Play, by a
// trigger, or after the previous state has played once), keeps parameters, and raises the enter/exit callbacks
// of the StateMachineBehaviours on those states. No poses are computed.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class AnimatorControllerParameter
    {
        public string name { get; set; }
    }

    /// <summary>One state of a controller: what the controller asset would hold.</summary>
    [Serializable]
    public class AnimatorState
    {
        public string name;
        public float length = 1f;
        public bool loop;
        /// <summary>Trigger that moves any state to this one.</summary>
        public string trigger;
        /// <summary>State that follows once this one has played through (none: it stays).</summary>
        public string next;
        public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimatorControllerParameter[] parameters = new AnimatorControllerParameter[0];
        /// <summary>The first state is the default one.</summary>
        public List<AnimatorState> states = new List<AnimatorState>();
    }

    public struct AnimatorStateInfo
    {
        internal string m_Name;
        public int fullPathHash { get; internal set; }
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public bool loop { get; internal set; }
        public bool IsName(string name)
        {
            return m_Name != null && (name == m_Name || Animator.StringToHash(name) == fullPathHash);
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        private RuntimeAnimatorController m_Controller;
        private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        private readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        private AnimatorState m_State;
        private float m_StateTime;

        public float speed { get; set; } = 1f;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set { m_Controller = value; m_State = null; Run(); }
        }

        public AnimatorControllerParameter[] parameters => m_Controller != null ? m_Controller.parameters : new AnimatorControllerParameter[0];

        // Unity hashes names with CRC32.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return (int)~crc;
        }

        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public void SetBool(string name, bool value) { m_Bools[name] = value; }

        public void SetTrigger(string name)
        {
            Run();
            AnimatorState to = Find(s => s.trigger == name);
            if (to != null) Enter(to);
        }

        /// <summary>
        /// This does nothing. SetTrigger here switches state at once, so no trigger stays set. In
        /// Unity a set trigger waits until a transition consumes it.
        /// </summary>
        public void ResetTrigger(string name) { }

        /// <summary>
        /// The layer is ignored, since only the one base layer exists here. Unity picks the layer
        /// by its index.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            Run();
            AnimatorState to = Find(s => s.name == stateName || "Base Layer." + s.name == stateName);
            if (to != null) Enter(to, normalizedTime * to.length);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Run();
            return Info(m_State);
        }

        private AnimatorState Find(Predicate<AnimatorState> match)
        {
            return m_Controller != null ? m_Controller.states.Find(match) : null;
        }

        private AnimatorStateInfo Info(AnimatorState s)
        {
            if (s == null) return default;
            return new AnimatorStateInfo
            {
                m_Name = s.name, fullPathHash = StringToHash("Base Layer." + s.name),
                length = s.length, loop = s.loop, normalizedTime = s.length > 0f ? m_StateTime / s.length : 1f
            };
        }

        private void Enter(AnimatorState to, float time = 0f)
        {
            AnimatorState from = m_State;
            if (from != null)
                foreach (var b in from.behaviours.ToArray()) b.OnStateExit(this, Info(from), 0);
            m_State = to;
            m_StateTime = time;
            foreach (var b in to.behaviours.ToArray()) b.OnStateEnter(this, Info(to), 0);
        }

        // Starts the per-frame run once the animator is used; the default state is entered first.
        private void Run()
        {
            if (m_State == null && m_Controller != null && m_Controller.states.Count > 0 && isActiveAndEnabled)
                Enter(m_Controller.states[0]);
            ModuleLoop.Add(Tick);
        }

        private bool Tick()
        {
            if (this == null) return false;
            if (m_State == null || !isActiveAndEnabled) return true;
            m_StateTime += Time.deltaTime * speed;
            AnimatorState s = m_State;
            if (s.length >= 0f && m_StateTime >= s.length && !string.IsNullOrEmpty(s.next))
            {
                AnimatorState to = Find(x => x.name == s.next);
                if (to != null) Enter(to);
            }
            return true;
        }
    }
}
