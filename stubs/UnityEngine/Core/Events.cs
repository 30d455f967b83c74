// Stands in for the Unity engine: UnityEngine.Events (UnityEvent and UnityAction; listeners added at run time are really called).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] internal readonly List<Delegate> m_Listeners = new List<Delegate>();

        protected void Add(Delegate d) { if (d != null) m_Listeners.Add(d); }

        protected void Remove(Delegate d)
        {
            int i = m_Listeners.LastIndexOf(d);
            if (i >= 0) m_Listeners.RemoveAt(i);
        }

        public void RemoveAllListeners() { m_Listeners.Clear(); }

        protected System.Reflection.MethodInfo FindMethod_Impl(string name, object targetObj) => targetObj?.GetType().GetMethod(name);

        // listeners added at run time are not serialized: a cloned object starts with an empty event
        internal UnityEventBase CloneEvent() => (UnityEventBase)Activator.CreateInstance(GetType(), true);
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }

        public void Invoke()
        {
            foreach (Delegate d in m_Listeners.ToArray()) ((UnityAction)d)();
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in m_Listeners.ToArray()) ((UnityAction<T0>)d)(arg0);
        }
    }
}
