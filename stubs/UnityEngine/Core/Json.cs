// Stands in for the Unity engine: JsonUtility (hands on to Newtonsoft.Json with the engine's rules: public and
// [SerializeField] fields, not properties, not [NonSerialized]), TextAsset and Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        sealed class FieldsOnly : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var chain = new List<Type>();
                for (Type t = objectType; t != null && t != typeof(object) && t != typeof(Object)
                    && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                    chain.Insert(0, t);
                var r = new List<MemberInfo>();
                foreach (Type t in chain)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                            && Serializer.IsSerializedType(f.FieldType))
                            r.Add(f);
                return r;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                if (typeof(Object).IsAssignableFrom(p.PropertyType)) p.Converter = s_ObjectRef;
                return p;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract c = base.CreateObjectContract(objectType);
                if (c.DefaultCreator == null && !objectType.IsAbstract)
                    c.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
                return c;
            }
        }

        // A reference to an engine object is written as its instance id; read back, an object stands for an asset that
        // is not shipped, so it becomes a blank one of the field's type.
        sealed class ObjectRef : JsonConverter
        {
            public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null) return null;
                reader.Skip();
                return Resources.Blank(objectType, objectType.Name);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteStartObject();
                writer.WritePropertyName("instanceID");
                writer.WriteValue(value is Object o && o ? o.GetInstanceID() : 0);
                writer.WriteEndObject();
            }
        }

        static readonly ObjectRef s_ObjectRef = new ObjectRef();

        static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsOnly(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, s_Settings);
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        /// <summary>
        /// For a MonoBehaviour or ScriptableObject type, this builds an instance without running
        /// its constructor; Unity refuses to create new instances of these types and throws an
        /// ArgumentException.
        /// </summary>
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (json.TrimStart().StartsWith("[")) throw new ArgumentException("JSON must represent an object type.");
            try { return JsonConvert.DeserializeObject(json, type, s_Settings); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            try { JsonConvert.PopulateObject(json, objectToOverwrite, s_Settings); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        public TextAsset() : this("") { }

        public TextAsset(string text) { m_Bytes = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }

        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

        public string text => System.Text.Encoding.UTF8.GetString(m_Bytes);

        public override string ToString() => text;
    }

    /// <summary>Resources: shipped text assets and JSON settings under EngineHost.ResourcesPath; any other asset is a blank
    /// placeholder of the asked type.</summary>
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> s_Loaded = new Dictionary<(string, Type), Object>();

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path) => Load(path, GuessType(path));

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (s_Loaded.TryGetValue((path, systemTypeInstance), out Object o) && o) return o;
            o = Create(path, systemTypeInstance);
            if (o != null)
            {
                o.name = Path.GetFileName(path);
                s_Loaded[(path, systemTypeInstance)] = o;
            }
            return o;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(EngineHost.ResourcesPath, path);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta"))
                .Select(f => Load<T>(Path.Combine(path, Path.GetFileNameWithoutExtension(f)).Replace('\\', '/')))
                .Where(a => a != null).ToArray();
        }

        // the engine's own assets (fonts and the like) are blank objects of that name
        public static T GetBuiltinResource<T>(string path) where T : Object
        {
            var o = (T)Activator.CreateInstance(typeof(T));
            o.name = path;
            return o;
        }

        /// <summary>
        /// Nothing is freed, and loaded objects stay cached; Unity frees the assets that nothing
        /// refers to.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); UnityEngine.SceneManagement.SceneManager.AddPending(op); return op; }

        static string FindFile(string path)
        {
            string full = Path.Combine(EngineHost.ResourcesPath, path);
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            string name = Path.GetFileName(full);
            return Directory.GetFiles(dir, name + ".*").FirstOrDefault(f => !f.EndsWith(".meta"));
        }

        // an untyped load is answered by what the folder holds: prefabs, materials, textures
        static Type GuessType(string path)
        {
            if (FindFile(path) is string f && !f.EndsWith(".json")) return typeof(TextAsset);
            string p = "/" + path.ToLowerInvariant();
            string kind = p.Contains("/material/") ? "UnityEngine.Material" : p.Contains("/texture/") ? "UnityEngine.Texture2D" : null;
            return (kind != null ? typeof(Object).Assembly.GetType(kind) : null) ?? typeof(GameObject);
        }

        static Object Create(string path, Type type)
        {
            string file = FindFile(path);
            if (type == typeof(TextAsset) || type == typeof(Object) && file != null)
                return file == null ? null : new TextAsset(File.ReadAllBytes(file));
            // A path with no shipped file still yields a blank object of the asked type, while
            // Unity returns null for a missing resource; here only a TextAsset request gives null.
            Object o = Blank(type, Path.GetFileName(path));
            // settings that a resource object holds ship as a JSON file of its serialized fields
            if (file != null && file.EndsWith(".json") && (o is ScriptableObject || o is MonoBehaviour))
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file), o);
            return o;
        }

        internal static void Reset() { s_Loaded.Clear(); }

        // built with the fewest arguments that it takes (all left empty), so that its own initial values are set
        static Object Construct(Type type)
        {
            foreach (ConstructorInfo c in type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .OrderBy(c => c.GetParameters().Length))
            {
                object[] args = c.GetParameters().Select(p => p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray();
                try { return (Object)c.Invoke(args); }
                catch (TargetInvocationException) { }
            }
            return (Object)RuntimeHelpers.GetUninitializedObject(type);
        }

        /// <summary>A blank asset of the asked type (a prefab is an inactive-in-scene asset object).</summary>
        internal static Object Blank(Type type, string name)
        {
            Object o;
            if (type == typeof(GameObject) || type == typeof(Object)) o = GameObject.CreateAsset(name);
            else if (typeof(Component).IsAssignableFrom(type)) o = GameObject.CreateAsset(name).AddComponent(type);
            else if (typeof(ScriptableObject).IsAssignableFrom(type)) o = ScriptableObject.CreateInstance(type);
            else if (type.IsAbstract) return null;
            else o = Construct(type);
            o.name = name;
            return o;
        }
    }
}
