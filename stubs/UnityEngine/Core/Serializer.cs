// Stands in for the Unity engine: what its serializer does to a script's fields when a component is created
// (null lists, arrays, strings, UnityEvents and [Serializable] objects get empty values) and when an object is cloned.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    static class Serializer
    {
        /// <summary>
        /// Nesting stops after depth 7 here; Unity's serializer goes 10 levels deep before it
        /// stops.
        /// </summary>
        const int MaxDepth = 7;

        /// <summary>The fields the engine serializes: public or [SerializeField], not static, const, readonly or [NonSerialized].</summary>
        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
                && t != typeof(ScriptableObject) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) yield return f;
                }
        }

        static bool IsSerializableClass(Type t)
            => t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
               && t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;

        static bool IsElementType(Type t)
            => t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
               || (t.IsValueType && (t.Namespace == "UnityEngine" || t.IsDefined(typeof(SerializableAttribute), false))) || IsSerializableClass(t);

        // a field type the engine writes: a value, an engine object reference, a serializable object, or an array or list of them
        internal static bool IsSerializedType(Type t)
            => IsElementType(t) || (t.IsArray && t.GetArrayRank() == 1 && IsElementType(t.GetElementType()))
               || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && IsElementType(t.GetGenericArguments()[0]));

        /// <summary>Gives null serialized fields the empty values that the engine's deserializer leaves in them.</summary>
        internal static void FillDefaults(object obj) { Fill(obj, 0); }

        static void Fill(object obj, int depth)
        {
            if (depth > MaxDepth) return;
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                Type t = f.FieldType;
                object v = f.GetValue(obj);
                if (v == null)
                {
                    v = EmptyValue(t, depth);
                    if (v != null) f.SetValue(obj, v);
                }
                else if (!t.IsValueType && IsSerializableClass(t)) Fill(v, depth + 1);
            }
        }

        static object EmptyValue(Type t, int depth)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray && t.GetArrayRank() == 1 && IsElementType(t.GetElementType())) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && IsElementType(t.GetGenericArguments()[0])) return Activator.CreateInstance(t);
            if (IsSerializableClass(t) && depth < MaxDepth)
            {
                object o = Activator.CreateInstance(t, true);
                Fill(o, depth + 1);
                return o;
            }
            return null;
        }

        /// <summary>Copies the serialized fields of one object onto another, mapping references to cloned engine objects;
        /// fields of types the engine does not write keep the clone's own initial values.</summary>
        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            if (from.GetType().Assembly == typeof(Object).Assembly)
            {
                // an engine component: the engine copies all of its state
                for (Type t = from.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsInitOnly) f.SetValue(to, IsSerializedType(f.FieldType) ? CloneValue(f.GetValue(from), map, 0) : f.GetValue(from));
                return;
            }
            CopySerialized(from, to, map, 0);
        }

        static void CopySerialized(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
                if (IsSerializedType(f.FieldType)) f.SetValue(to, CloneValue(f.GetValue(from), map, depth));
        }

        static object CloneValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object c) ? c : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || (t.IsValueType && t.Namespace == "UnityEngine")) return v;
            if (v is Events.UnityEventBase ev) return ev.CloneEvent();
            if (depth > MaxDepth) return null;
            if (v is Array a)
            {
                Array r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(CloneValue(a.GetValue(i), map, depth + 1), i);
                return r;
            }
            if (v is IList list)
            {
                var r = (IList)Activator.CreateInstance(t);
                foreach (object e in list) r.Add(CloneValue(e, map, depth + 1));
                return r;
            }
            // The copy keeps the value's runtime type, whereas Unity, without SerializeReference,
            // rebuilds a nested object as its declared field type.
            object copy = t.IsValueType ? v : Activator.CreateInstance(t, true);
            CopySerialized(v, copy, map, depth + 1);
            return copy;
        }
    }

    /// <summary>Object.Instantiate: clones a game object hierarchy (or a scriptable object) with its components' serialized fields.</summary>
    static class ObjectCloner
    {
        internal static Object Clone(Object original, Transform parent, (Vector3 pos, Quaternion rot)? place)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                Serializer.CopyFields(so, copy, new Dictionary<Object, Object>());
                copy.name = so.name + "(Clone)";
                ScriptableObject.s_All.Add(copy);
                return copy;
            }
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) throw new ArgumentException("Cannot instantiate " + original.GetType().Name);

            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component from, Component to)>();
            GameObject root = CloneTree(src, null, map, pairs);
            root.name = src.name + "(Clone)";
            foreach (var p in pairs)
                if (!(p.from is Transform)) Serializer.CopyFields(p.from, p.to, map);

            Transform rt = root.transform;
            if (place.HasValue)
            {
                rt.SetParentRaw(parent);
                rt.position = place.Value.pos;
                rt.rotation = place.Value.rot;
            }
            else if (parent != null) rt.SetParentRaw(parent);
            if (parent == null) root.m_Scene = SceneManagement.SceneManager.ActiveSceneData;

            // the clones wake up together, once all fields are in place
            foreach (var p in pairs)
                if (p.to is MonoBehaviour) Lifecycle.Added(p.to);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name) { layer = src.layer, tag = src.tag };
            go.SetActiveRaw(src.activeSelf);
            map[src] = go;
            Transform st = src.transform;
            if (st.GetType() != typeof(Transform)) go.AddComponent(st.GetType());
            Transform t = go.transform;
            map[st] = t;
            pairs.Add((st, t));
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            if (parent != null) t.SetParentRaw(parent);
            foreach (Component c in src.m_Components.ToArray())
            {
                if (c is Transform) continue;
                Component copy = go.CreateComponent(c.GetType());
                if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                go.m_Components.Add(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in st.m_Children.ToArray())
                CloneTree(child.gameObject, t, map, pairs);
            return go;
        }
    }
}
