// Stands in for the Unity engine: GameObject (active state, tag, layer, components, finding, messages).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> s_All = new List<GameObject>();
        [ThreadStatic] internal static GameObject s_Constructing;

        internal readonly List<Component> m_Components = new List<Component>();
        internal SceneData m_Scene;
        internal bool m_IsAsset;
        Transform m_Transform;
        bool m_ActiveSelf = true;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_Scene = SceneManager.ActiveSceneData;
            s_All.Add(this);
            m_Transform = (Transform)CreateComponent(typeof(Transform));
            m_Components.Add(m_Transform);
            foreach (Type t in components) AddComponent(t);
        }

        public GameObject gameObject => this;
        public Transform transform => m_Transform;
        /// <summary>
        /// Any int is kept here; Unity accepts only layers 0 to 31 and logs an error otherwise.
        /// </summary>
        public int layer { get; set; }

        public string tag
        {
            get { return m_Tag; }
            // Any string is accepted here and an empty one becomes "Untagged"; Unity rejects a tag
            // that is not defined in the tag settings.
            set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        public bool CompareTag(string tag) => m_Tag == tag;

        public Scene scene => new Scene(transform.root.gameObject.m_Scene);

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || m_IsAsset || !m_ActiveSelf) return false;
                Transform p = m_Transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        internal void SetActiveRaw(bool value) { m_ActiveSelf = value; }

        /// <summary>An asset object (a loaded prefab): kept out of the scene, never active, cloned by Instantiate.</summary>
        internal static GameObject CreateAsset(string name)
        {
            var go = new GameObject(name);
            s_All.Remove(go);
            go.m_IsAsset = true;
            go.m_Scene = null;
            return go;
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            if (was != activeInHierarchy) Lifecycle.ActivationChanged(this, !was);
        }

        internal void MoveToScene(SceneData scene)
        {
            m_Scene = scene;
        }

        internal Component CreateComponent(Type type)
        {
            GameObject prev = s_Constructing;
            s_Constructing = this;
            try { return (Component)Activator.CreateInstance(type, true); }
            finally { s_Constructing = prev; }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (m_Destroyed) return null;
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && !req.IsAbstract && GetComponent(req) == null) AddComponent(req);
            if (typeof(Transform).IsAssignableFrom(componentType))
                return ReplaceTransform(componentType);
            // There is no DisallowMultipleComponent check here, so a second copy is added where
            // Unity would refuse it.
            Component c = CreateComponent(componentType);
            m_Components.Add(c);
            Serializer.FillDefaults(c);
            Lifecycle.Added(c);
            return c;
        }

        Transform ReplaceTransform(Type type)
        {
            if (m_Transform.GetType() == type) return m_Transform;
            Transform old = m_Transform;
            Transform t = (Transform)CreateComponent(type);
            Serializer.FillDefaults(t);
            t.TakeOver(old);
            m_Components[m_Components.IndexOf(old)] = t;
            m_Transform = t;
            old.m_Destroyed = true;
            return t;
        }

        internal void RemoveComponent(Component c) { m_Components.Remove(c); }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components)
                if (c.GetType().Name == type) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var r = new List<T>();
            GetComponents(r);
            return r.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (Component c in m_Components.ToArray())
                if (c is T t) results.Add(t);
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (GameObject go in Walk(includeInactive))
                foreach (Component c in go.m_Components)
                    if (c is T t) return t;
            return default(T);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            foreach (GameObject go in Walk(includeInactive))
            {
                Component c = go.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var r = new List<T>();
            GetComponentsInChildren(includeInactive, r);
            return r.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            foreach (GameObject go in Walk(includeInactive))
                foreach (Component c in go.m_Components.ToArray())
                    if (c is T t) results.Add(t);
        }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (Transform p = m_Transform; p != null; p = p.parent)
            {
                if (!includeInactive && !p.gameObject.activeInHierarchy) continue;
                foreach (Component c in p.gameObject.m_Components)
                    if (c is T t) return t;
            }
            return default(T);
        }

        // this object and its descendants, depth first; inactive ones only when asked
        internal IEnumerable<GameObject> Walk(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (Transform child in m_Transform.m_Children.ToArray())
                foreach (GameObject go in child.gameObject.Walk(includeInactive))
                    yield return go;
        }

        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Messages.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in s_All.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (name.IndexOf('/') < 0 ? go.name == name : MatchesPath(go, name)) return go;
            }
            return null;
        }

        static bool MatchesPath(GameObject go, string path)
        {
            bool rooted = path.StartsWith("/");
            string[] parts = path.Trim('/').Split('/');
            Transform t = go.transform;
            for (int i = parts.Length - 1; i >= 0; i--)
            {
                if (t == null || t.name != parts[i]) return false;
                t = t.parent;
            }
            return !rooted || t == null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in s_All.ToArray())
                if (go.activeInHierarchy && go.m_Tag == tag) return go;
            return null;
        }

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            if (activeInHierarchy) Lifecycle.ActivationChanged(this, false);
            foreach (Transform child in m_Transform.m_Children.ToArray()) child.gameObject.DestroyNow();
            foreach (Component c in m_Components.ToArray()) Lifecycle.Destroyed(c);
            m_Transform.SetParentRaw(null);
            s_All.Remove(this);
            m_Destroyed = true;
        }
    }
}
