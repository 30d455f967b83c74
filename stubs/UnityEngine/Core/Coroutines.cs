// Stands in for the Unity engine: coroutines and the yield instructions (WaitForSeconds, WaitUntil, ...), AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal int m_WaitFrame;
        internal float m_ResumeAt;
        internal bool m_Done;
        internal Action m_Continuation;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;

        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }

        public override bool keepWaiting => !m_Predicate();
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_WaitUntil = -1f;

        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (m_WaitUntil < 0f) m_WaitUntil = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < m_WaitUntil) return true;
                m_WaitUntil = -1f;
                return false;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal Action m_Complete;
        internal int m_StartFrame = Time.frameCount;
        bool m_Loaded;
        bool m_IsDone;

        public virtual bool isDone => m_IsDone;

        /// <summary>
        /// Progress here only jumps from 0 to 0.9 (one frame after the request) and then to 1,
        /// while Unity reports loading progress in between.
        /// </summary>
        public float progress => m_IsDone ? 1f : m_Loaded ? 0.9f : 0f;


        public bool allowSceneActivation { get; set; } = true;

        // called by the frame loop: loads on a later frame than the request, finishes once activation is allowed
        internal bool Tick()
        {
            if (m_IsDone) return true;
            if (Time.frameCount > m_StartFrame) m_Loaded = true;
            if (!m_Loaded || !allowSceneActivation) return false;
            m_IsDone = true;
            m_Complete?.Invoke();
            return true;
        }
    }

    /// <summary>Stands in for the awaiter extensions that scripts use to await a yield instruction in an async method.</summary>
    public static class YieldInstructionAwaitExtensions
    {
        public static YieldAwaiter GetAwaiter(this WaitForSeconds instruction) => new YieldAwaiter(instruction);
    }

    public sealed class YieldAwaiter : INotifyCompletion
    {
        readonly object m_Wait;

        internal YieldAwaiter(object wait) { m_Wait = wait; }

        public bool IsCompleted => false;

        public void OnCompleted(Action continuation)
        {
            // the continuation goes to the main thread's frame loop, whichever thread awaited
            if (SynchronizationContext.Current == EngineLoop.Context) Coroutines.Await(m_Wait, continuation);
            else EngineLoop.Context.Post(_ => Coroutines.Await(m_Wait, continuation), null);
        }

        public void GetResult() { }
    }

    static class Coroutines
    {
        internal enum Phase { Update, Fixed, EndOfFrame }

        static readonly List<Coroutine> s_All = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { m_Owner = owner, m_Routine = routine };
            co.m_Stack.Push(routine);
            s_All.Add(co);
            Step(co);
            return co;
        }

        // an async method awaiting a yield instruction: it goes on in the frame loop once the wait is over
        internal static void Await(object wait, Action continuation)
        {
            var co = new Coroutine { m_Continuation = continuation, m_Wait = wait, m_WaitFrame = Time.frameCount };
            if (wait is WaitForSeconds w) co.m_ResumeAt = Time.time + w.m_Seconds;
            s_All.Add(co);
        }

        static void Step(Coroutine co)
        {
            if (co.m_Continuation != null)
            {
                Finish(co);
                co.m_Continuation();
                return;
            }
            while (!co.m_Done)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.m_Done) return;
                if (!moved)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object cur = top.Current;
                if (cur is IEnumerator nested) { co.m_Stack.Push(nested); continue; }
                co.m_Wait = cur;
                co.m_WaitFrame = Time.frameCount;
                if (cur is WaitForSeconds w) co.m_ResumeAt = Time.time + w.m_Seconds;
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.m_Done = true;
            co.m_Stack.Clear();
            s_All.Remove(co);
        }

        static bool Ready(Coroutine co, Phase phase)
        {
            object w = co.m_Wait;
            if (w is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
            if (phase != Phase.Update) return false;
            if (w is WaitForSeconds) return Time.time >= co.m_ResumeAt && Time.frameCount > co.m_WaitFrame;
            if (w is Coroutine other) return other.m_Done;
            if (w is AsyncOperation op) return op.isDone;
            return Time.frameCount > co.m_WaitFrame;
        }

        internal static void Run(Phase phase)
        {
            foreach (Coroutine co in s_All.ToArray())
                if (!co.m_Done && Ready(co, phase)) Step(co);
        }

        internal static void Stop(MonoBehaviour owner, Coroutine co, IEnumerator routine)
        {
            foreach (Coroutine c in s_All.ToArray())
                if (c.m_Owner == owner && (c == co || (routine != null && c.m_Routine == routine)))
                    Finish(c);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_All.ToArray())
                if (ReferenceEquals(c.m_Owner, owner)) Finish(c);
        }

        internal static void Clear()
        {
            foreach (Coroutine c in s_All.ToArray()) Finish(c);
        }
    }

    public static class Time
    {
        static readonly System.Diagnostics.Stopwatch s_Clock = System.Diagnostics.Stopwatch.StartNew();
        static float s_DeltaTime;
        static float s_UnscaledDeltaTime;
        static bool s_InFixed;

        public static float time { get; private set; }
        public static float deltaTime => s_InFixed ? fixedDeltaTime : s_DeltaTime;
        public static float unscaledDeltaTime => s_UnscaledDeltaTime;
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup => (float)s_Clock.Elapsed.TotalSeconds;

        internal static void BeginFrame(float dt)
        {
            frameCount++;
            s_UnscaledDeltaTime = dt;
            // The frame time is taken as given; Unity caps deltaTime at Time.maximumDeltaTime.
            s_DeltaTime = dt * timeScale;
            time += s_DeltaTime;
        }

        /// <summary>
        /// Only deltaTime changes during fixed steps here; time keeps the frame's value, while
        /// Unity's Time.time inside FixedUpdate gives Time.fixedTime.
        /// </summary>
        internal static void BeginFixedStep()
        {
            s_InFixed = true;
        }

        internal static void EndFixedSteps() { s_InFixed = false; }

        internal static void Reset()
        {
            time = 0f;
            s_DeltaTime = s_UnscaledDeltaTime = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            s_InFixed = false;
            s_Clock.Restart();
        }
    }
}
