// Stands in for the Unity engine: UnityEngine.SceneManagement (scenes are named sets of root objects; no scene data is shipped,
// so a loaded scene starts empty).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    sealed class SceneData
    {
        internal string m_Name;
        internal string m_Path;
        internal int m_Handle;
        internal bool m_Loaded;
    }

    public struct Scene : IEquatable<Scene>
    {
        readonly SceneData m_Data;

        internal Scene(SceneData data) { m_Data = data; }

        public string name => m_Data?.m_Name;
        public string path => m_Data?.m_Path ?? "";
        public int handle => m_Data?.m_Handle ?? 0;
        public bool isLoaded => m_Data != null && m_Data.m_Loaded;

        public bool IsValid() => m_Data != null;

        public GameObject[] GetRootGameObjects()
        {
            var r = new List<GameObject>();
            foreach (GameObject go in GameObject.s_All)
                if (go.transform.parent == null && go.m_Scene == m_Data && !go.m_Destroyed) r.Add(go);
            return r.ToArray();
        }

        public static bool operator ==(Scene a, Scene b) => a.m_Data == b.m_Data;
        public static bool operator !=(Scene a, Scene b) => a.m_Data != b.m_Data;
        public bool Equals(Scene other) => m_Data == other.m_Data;
        public override bool Equals(object other) => other is Scene s && Equals(s);
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        static readonly List<SceneData> s_Loaded = new List<SceneData>();
        static readonly List<(AsyncOperation op, Action done)> s_Pending = new List<(AsyncOperation, Action)>();
        static SceneData s_Active;
        static SceneData s_DontDestroy;
        static int s_NextHandle;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        internal static SceneData ActiveSceneData
        {
            get
            {
                // the player starts in the first scene of the build settings
                if (s_Active == null)
                    s_Active = Create(EngineHost.ScenesInBuild.Count > 0 ? Path.GetFileNameWithoutExtension(EngineHost.ScenesInBuild[0]) : "SampleScene");
                return s_Active;
            }
        }

        internal static SceneData DontDestroyOnLoadScene => s_DontDestroy ?? (s_DontDestroy = new SceneData { m_Name = "DontDestroyOnLoad", m_Handle = --s_NextHandle, m_Loaded = true });

        static SceneData Create(string name)
        {
            var d = new SceneData { m_Name = name, m_Handle = ++s_NextHandle, m_Loaded = true };
            d.m_Path = PathOf(name);
            s_Loaded.Add(d);
            return d;
        }

        static string PathOf(string name)
        {
            foreach (string p in EngineHost.ScenesInBuild)
                if (string.Equals(Path.GetFileNameWithoutExtension(p), name, StringComparison.OrdinalIgnoreCase)) return p;
            return "Assets/Scenes/" + name + ".unity";
        }

        public static int sceneCount => s_Loaded.Count == 0 ? 1 : s_Loaded.Count;
        public static int sceneCountInBuildSettings => EngineHost.ScenesInBuild.Count;

        public static Scene GetActiveScene() => new Scene(ActiveSceneData);

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.IsValid() || !scene.isLoaded) return false;
            s_Active = FindData(scene.name);
            return true;
        }

        public static Scene GetSceneAt(int index)
        {
            if (s_Loaded.Count == 0) return GetActiveScene();
            return new Scene(s_Loaded[index]);
        }

        static SceneData FindData(string name)
        {
            foreach (SceneData d in s_Loaded)
                if (d.m_Name == name || d.m_Path == name) return d;
            return null;
        }

        public static Scene GetSceneByName(string name) => new Scene(FindData(name));

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            SceneData d = FindData(scene.name);
            if (d != null && go.transform.parent == null) go.MoveToScene(d);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            // the engine loads it at the end of the frame; with no scene data, that is at once
            Load(sceneName, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            // Any name is accepted here and loads as an empty scene. Unity logs an error and
            // returns null for a scene that is not in the build settings.
            var op = new AsyncOperation();
            op.m_Complete = () => Load(sceneName, mode);
            s_Pending.Add((op, null));
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            SceneData d = FindData(sceneName);
            if (d == null) return null;
            var op = new AsyncOperation();
            // The last loaded scene can be unloaded here. Unity refuses to unload it.
            op.m_Complete = () => Unload(d);
            s_Pending.Add((op, null));
            return op;
        }

        static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (SceneData d in s_Loaded.ToArray()) Unload(d);
            SceneData scene = Create(name);
            if (mode == LoadSceneMode.Single) s_Active = scene;
            if (sceneLoaded == null) return;
            // like the engine, a handler that throws is logged and the others still run
            foreach (Action<Scene, LoadSceneMode> handler in sceneLoaded.GetInvocationList())
            {
                try { handler(new Scene(scene), mode); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        static void Unload(SceneData d)
        {
            foreach (GameObject go in new Scene(d).GetRootGameObjects()) go.DestroyNow();
            d.m_Loaded = false;
            s_Loaded.Remove(d);
            if (s_Active == d) s_Active = s_Loaded.Count > 0 ? s_Loaded[0] : null;
        }

        internal static void AddPending(AsyncOperation op) { s_Pending.Add((op, null)); }
        internal static void Tick()
        {
            foreach (var p in s_Pending.ToArray())
                if (p.op.Tick()) s_Pending.Remove(p);
        }

        internal static void Reset()
        {
            s_Loaded.Clear();
            s_Pending.Clear();
            s_Active = null;
            s_DontDestroy = null;
        }
    }

    public static class SceneUtility
    {
        public static string GetScenePathByBuildIndex(int buildIndex)
            => buildIndex >= 0 && buildIndex < EngineHost.ScenesInBuild.Count ? EngineHost.ScenesInBuild[buildIndex] : "";
    }
}
