// Stands in for DOTween and DOTween Pro (DG.Tweening): a tween does no in-between steps; once its delay and
// duration have passed on the frame loop it sets its end value and then calls its completion callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal object target;
        internal object id;
        internal float delay, duration, elapsed;
        internal Action setEndValue;
        internal Action onComplete;

        internal void Kill(bool complete = false)
        {
            if (!DOTween.s_Tweens.Remove(this)) return;
            if (complete) Complete();
        }

        internal void Complete()
        {
            setEndValue?.Invoke();
            onComplete?.Invoke();
        }
    }

    public class Tweener : Tween { }

    public static class DOTween
    {
        internal static readonly List<Tween> s_Tweens = new List<Tween>();

        internal static T Play<T>(T t) where T : Tween
        {
            s_Tweens.Add(t);
            ModuleLoop.Add(Tick);
            return t;
        }

        private static bool Tick()
        {
            foreach (Tween t in s_Tweens.ToArray())
            {
                // A tween whose target is destroyed is dropped, as with DOTween's safe mode.
                if (t.target is UnityEngine.Object o && o == null) { s_Tweens.Remove(t); continue; }
                t.elapsed += Time.deltaTime;
                if (t.elapsed < t.delay + t.duration) continue;
                s_Tweens.Remove(t);
                t.Complete();
            }
            return true;
        }

        internal static int Kill(object targetOrId, bool complete = false)
        {
            var hit = s_Tweens.FindAll(t => Equals(t.target, targetOrId) || Equals(t.id, targetOrId));
            foreach (Tween t in hit) t.Kill(complete);
            return hit.Count;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Play(new Tweener
            {
                target = target, duration = duration,
                setEndValue = () => { Vector3 p = target.localPosition; p.y = endValue; target.localPosition = p; }
            });
        }
    }

    /// <summary>DOTween Pro's animation component: its settings come from the inspector (not shipped).</summary>
    public class DOTweenAnimation : MonoBehaviour
    {
        public string id = "";
        public float delay;
        public float duration = 1f;
        public int loops = 1;
        public UnityEvent onComplete;

        public void DORestart()
        {
            DOTween.Kill(this);
            DOTween.Play(new Tweener { target = this, id = id, delay = delay, duration = duration * Math.Max(1, loops), onComplete = () => onComplete?.Invoke() });
        }

        public void DORestartById(string id)
        {
            if (this.id == id) DORestart();
        }
    }

    /// <summary>DOTween Pro's path component: moves the object to the last waypoint when the path's time is up.</summary>
    public class DOTweenPath : MonoBehaviour
    {
        public float delay;
        public float duration = 1f;
        public List<Vector3> wps = new List<Vector3>();
        public UnityEvent onComplete;

        public void DORestart(bool fromHere = false)
        {
            DOTween.Kill(this);
            DOTween.Play(new Tweener
            {
                target = this, delay = delay, duration = duration,
                setEndValue = () => { if (wps.Count > 0) transform.position = wps[wps.Count - 1]; },
                onComplete = () => onComplete?.Invoke()
            });
        }
    }
}
