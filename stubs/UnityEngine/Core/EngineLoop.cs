// Stands in for the Unity engine: the player loop (component life cycle, messages, frames, delayed destroys, invokes).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>The one entry the host and the tests use to drive the engine stand-in.</summary>
    public static class EngineHost
    {
        /// <summary>Runs one frame: Start, fixed steps, Update, coroutines, invokes, LateUpdate, end of frame, destroys.</summary>
        public static void RunFrame(float deltaTime) { EngineLoop.RunFrame(deltaTime); }

        /// <summary>Set by Application.Quit; the host ends its loop when it sees it.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Sends OnApplicationQuit to every live behaviour once (RunFrame does it after Application.Quit; the host
        /// calls it when it stops for another reason).</summary>
        public static void Quit() { EngineLoop.SendQuit(); }

        /// <summary>Destroys every object and clears scenes, time, input and pending work (for tests).</summary>
        public static void Reset() { EngineLoop.Reset(); }

        // The paths default to the project's folders found above the running program (the host sets its own); the
        // persistent folder defaults to one of this process's own under the temp folder.
        public static string DataPath { get; set; } = Path.Combine(ProjectRoot(), "Assets");
        public static string StreamingAssetsPath { get; set; } = Path.Combine(ProjectRoot(), "Assets", "StreamingAssets");
        public static string PersistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "unity-persistent-" + Environment.ProcessId);

        /// <summary>Folder that Resources.Load reads (text assets and JSON settings files).</summary>
        public static string ResourcesPath { get; set; } = Path.Combine(ProjectRoot(), "Assets", "Resources");

        static string ProjectRoot()
        {
            for (string dir = AppContext.BaseDirectory; dir != null; dir = Path.GetDirectoryName(dir))
                if (Directory.Exists(Path.Combine(dir, "Assets"))) return dir;
            return Directory.GetCurrentDirectory();
        }

        /// <summary>The scene paths of the build settings (e.g. "Assets/Scenes/Level1.unity"), in build order.</summary>
        public static List<string> ScenesInBuild { get; } = new List<string>();
    }

    sealed class MainThreadContext : SynchronizationContext
    {
        readonly Queue<(SendOrPostCallback, object)> m_Queue = new Queue<(SendOrPostCallback, object)>();
        internal int m_ThreadId;

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (m_Queue) m_Queue.Enqueue((d, state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread.ManagedThreadId == m_ThreadId) { d(state); return; }
            using (var done = new ManualResetEventSlim())
            {
                Post(s => { try { d(s); } finally { done.Set(); } }, state);
                done.Wait();
            }
        }

        public override SynchronizationContext CreateCopy() => this;

        internal void Pump()
        {
            while (true)
            {
                (SendOrPostCallback d, object state) item;
                lock (m_Queue)
                {
                    if (m_Queue.Count == 0) return;
                    item = m_Queue.Dequeue();
                }
                try { item.d(item.state); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal void Clear() { lock (m_Queue) m_Queue.Clear(); }
    }

    static class EngineLoop
    {
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<(Object obj, float time)> s_Destroys = new List<(Object, float)>();
        static readonly List<(MonoBehaviour owner, string method, float time)> s_Invokes = new List<(MonoBehaviour, string, float)>();
        static readonly MainThreadContext s_Context = new MainThreadContext();
        internal static SynchronizationContext Context => s_Context;
        static float s_FixedAccumulator;

        internal static void EnsureContext()
        {
            if (SynchronizationContext.Current != s_Context)
            {
                s_Context.m_ThreadId = Thread.CurrentThread.ManagedThreadId;
                SynchronizationContext.SetSynchronizationContext(s_Context);
            }
        }

        internal static void QueueDestroy(Object obj, float t)
        {
            if (obj.m_DestroyQueued && t <= 0f) return;
            obj.m_DestroyQueued = true;
            s_Destroys.Add((obj, Time.time + Math.Max(0f, t)));
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time)
        {
            s_Invokes.Add((owner, method, Time.time + Math.Max(0f, time)));
        }

        internal static void RunFrame(float deltaTime)
        {
            EnsureContext();
            Time.BeginFrame(deltaTime);
            Input.BeginFrame();
            RunStarts();

            s_FixedAccumulator += Time.deltaTime;
            int steps = 0;
            while (s_FixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f && steps++ < 10)
            {
                s_FixedAccumulator -= Time.fixedDeltaTime;
                Time.BeginFixedStep();
                Each("FixedUpdate");
                Coroutines.Run(Coroutines.Phase.Fixed);
            }
            Time.EndFixedSteps();

            RunStarts();
            Each("Update");
            s_Context.Pump();
            RunInvokes();
            Coroutines.Run(Coroutines.Phase.Update);
            SceneManager.Tick();
            Each("LateUpdate");
            RenderCameras();
            Coroutines.Run(Coroutines.Phase.EndOfFrame);
            RunDestroys();
            s_Context.Pump();
            if (EngineHost.QuitRequested) SendQuit();
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Started || !mb.m_Awoken || mb.m_Destroyed || !mb.isActiveAndEnabled) continue;
                mb.m_Started = true;
                object r = Messages.Call(mb, "Start", null);
                if (r is IEnumerator e && mb && mb.gameObject.activeInHierarchy) Coroutines.Start(mb, e);
            }
        }

        static void Each(string message)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (mb.m_Started && !mb.m_Destroyed && mb.isActiveAndEnabled && Messages.Has(mb, message))
                    Messages.Call(mb, message, null);
        }

        // Nothing is drawn: each enabled camera on an active object sends its components' render messages, the image
        // effects getting a blank source texture of the camera's size and the camera's target (null: the screen).
        static void RenderCameras()
        {
            Camera[] cameras;
            lock (Camera.s_Cameras) cameras = Camera.s_Cameras.ToArray();
            foreach (Camera cam in cameras)
            {
                if (!cam || !cam.isActiveAndEnabled) continue;
                Camera.current = cam;
                var image = new object[] { new RenderTexture(cam.pixelWidth, cam.pixelHeight, 24), cam.targetTexture };
                foreach (string message in new[] { "OnPreRender", "OnPostRender", "OnRenderImage" })
                    foreach (Component c in cam.gameObject.m_Components.ToArray())
                        if (c is MonoBehaviour mb && !mb.m_Destroyed && mb.isActiveAndEnabled && Messages.Has(mb, message))
                            Messages.Call(mb, message, message == "OnRenderImage" ? image : null);
            }
            Camera.current = null;
        }

        static void RunInvokes()
        {
            var due = s_Invokes.FindAll(i => i.time <= Time.time);
            s_Invokes.RemoveAll(i => i.time <= Time.time);
            foreach (var i in due)
                if (i.owner) Messages.Call(i.owner, i.method, null);
        }

        static void RunDestroys()
        {
            var due = s_Destroys.FindAll(d => d.time <= Time.time);
            s_Destroys.RemoveAll(d => d.time <= Time.time);
            foreach (var d in due) d.obj.DestroyNow();
        }

        static bool s_QuitSent;

        internal static void SendQuit()
        {
            if (s_QuitSent) return;
            s_QuitSent = true;
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (!mb.m_Destroyed) Messages.Call(mb, "OnApplicationQuit", null);
        }

        internal static void Reset()
        {
            foreach (GameObject go in GameObject.s_All.ToArray())
                if (go.transform.parent == null) go.DestroyNow();
            foreach (ScriptableObject so in ScriptableObject.s_All.ToArray()) so.DestroyNow();
            GameObject.s_All.Clear();
            s_Behaviours.Clear();
            s_Destroys.Clear();
            s_Invokes.Clear();
            s_Context.Clear();
            s_FixedAccumulator = 0f;
            Coroutines.Clear();
            Time.Reset();
            Input.Reset();
            SceneManager.Reset();
            Resources.Reset();
            EngineHost.QuitRequested = false;
            s_QuitSent = false;
        }
    }

    /// <summary>Awake, OnEnable, OnDisable and OnDestroy as the engine sends them.</summary>
    static class Lifecycle
    {
        internal static void Added(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            EngineLoop.EnsureContext();
            EngineLoop.s_Behaviours.Add(mb);
            if (c.gameObject.activeInHierarchy) Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Messages.Call(mb, "Awake", null);
            }
            if (mb.m_Enabled && !mb.m_EnableCalled && !mb.m_Destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.m_EnableCalled = true;
                Messages.Call(mb, "OnEnable", null);
            }
        }

        static void Disable(MonoBehaviour mb)
        {
            if (!mb.m_EnableCalled) return;
            mb.m_EnableCalled = false;
            Messages.Call(mb, "OnDisable", null);
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            foreach (GameObject g in go.Walk(!active))
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || mb.m_Destroyed) continue;
                    if (active) Wake(mb);
                    else
                    {
                        Disable(mb);
                        Coroutines.StopAll(mb);
                    }
                }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || b.gameObject == null || !b.gameObject.activeInHierarchy) return;
            if (mb.m_Enabled) Wake(mb);
            else Disable(mb);
        }

        internal static void Destroyed(Component c)
        {
            if (c.m_Destroyed) return;
            if (c is MonoBehaviour mb)
            {
                Disable(mb);
                if (mb.m_Awoken) Messages.Call(mb, "OnDestroy", null);
                Coroutines.StopAll(mb);
                EngineLoop.s_Behaviours.Remove(mb);
            }
            if (!(c is Transform)) c.gameObject.RemoveComponent(c);
            c.m_Destroyed = true;
        }
    }

    /// <summary>Finds and calls the engine's message methods (Awake, Update, SendMessage targets) by name; a two-argument
    /// message (OnRenderImage) takes its arguments as an object array.</summary>
    static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo[]> s_Cache = new Dictionary<(Type, string), MethodInfo[]>();

        static MethodInfo[] Find(Type type, string name)
        {
            lock (s_Cache)
            {
                if (s_Cache.TryGetValue((type, name), out MethodInfo[] found)) return found;
                var list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && m.GetParameters().Length <= 2 && !m.IsAbstract) list.Add(m);
                    if (list.Count > 0) break;
                }
                return s_Cache[(type, name)] = list.ToArray();
            }
        }

        internal static bool Has(object target, string name) => Find(target.GetType(), name).Length > 0;

        /// <summary>Calls the method with the value (or with none); returns what it returned.</summary>
        internal static object Call(object target, string name, object value)
        {
            MethodInfo[] ms = Find(target.GetType(), name);
            MethodInfo pick = null;
            foreach (MethodInfo m in ms)
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 1 && value != null && ps[0].ParameterType.IsInstanceOfType(value)) { pick = m; break; }
                if (ps.Length == 2 && value is object[] args && args.Length == 2) { pick = m; break; }
                if (ps.Length == 0 && pick == null) pick = m;
            }
            if (pick == null) return null;
            try
            {
                int n = pick.GetParameters().Length;
                return pick.Invoke(target, n == 0 ? null : n == 1 ? new[] { value } : (object[])value);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        internal static bool Send(GameObject go, string name, object value)
        {
            bool any = false;
            foreach (Component c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_Destroyed && Has(mb, name))
                {
                    any = true;
                    Call(mb, name, value);
                }
            return any;
        }
    }
}
