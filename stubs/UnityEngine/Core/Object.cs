// Stands in for the Unity engine: UnityEngine.Object, the base of every engine object (names, cloning, destroying, finding).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61
    }

    public class Object
    {
        static int s_NextId;
        internal bool m_Destroyed;
        internal bool m_DestroyQueued;
        string m_Name;
        readonly int m_InstanceId = --s_NextId;

        /// <summary>
        /// A destroyed object still gives its name here. Unity throws when the name of a destroyed
        /// object is read.
        /// </summary>
        public virtual string name { get { return m_Name ?? ""; } set { m_Name = value; } }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() => m_InstanceId;

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;

        public static implicit operator bool(Object exists) => !IsNull(exists);

        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public override bool Equals(object other)
        {
            if (other == null) return IsNull(this);
            return other is Object o && this == o;
        }

        public override int GetHashCode() => m_InstanceId;

        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static Object Instantiate(Object original) => ObjectCloner.Clone(original, null, null);
        public static Object Instantiate(Object original, Transform parent) => ObjectCloner.Clone(original, parent, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => ObjectCloner.Clone(original, null, (position, rotation));
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => ObjectCloner.Clone(original, parent, (position, rotation));
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Instantiate((Object)original, position, rotation, parent);

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            EngineLoop.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj)) return;
            // allowDestroyingAssets is ignored here. Unity refuses to destroy an asset unless it
            // is true.
            obj.DestroyNow();
        }

        public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.MoveToScene(SceneManagement.SceneManager.DontDestroyOnLoadScene);
        }

        internal virtual void DestroyNow() { m_Destroyed = true; }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type)
        {
            Object[] all = FindObjectsOfType(type, false);
            return all.Length > 0 ? all[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            Object[] all = FindObjectsOfType(typeof(T), includeInactive);
            T[] r = new T[all.Length];
            Array.Copy(all, r, all.Length);
            return r;
        }

        public static Object[] FindObjectsOfType(Type type) => FindObjectsOfType(type, false);

        public static Object[] FindObjectsOfType(Type type, bool includeInactive)
        {
            var r = new List<Object>();
            foreach (GameObject go in GameObject.s_All.ToArray())
            {
                if (go.m_Destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(go)) r.Add(go);
                foreach (Component c in go.m_Components)
                    if (type.IsInstanceOfType(c) && !c.m_Destroyed) r.Add(c);
            }
            foreach (ScriptableObject so in ScriptableObject.s_All)
                if (type.IsInstanceOfType(so) && !so.m_Destroyed) r.Add(so);
            return r.ToArray();
        }
    }
}
