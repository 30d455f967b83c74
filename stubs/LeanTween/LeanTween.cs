// Stands in for LeanTween: a value tween does no in-between steps; once its time has passed on the frame loop it
// hands its end value to the update callback.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LTDescr
{
    internal GameObject target;
    internal float time, passed;
    internal Action end;
}

public class LeanTween
{
    private static List<LTDescr> s_Tweens;

    public static bool IsInitialised() { return s_Tweens != null; }

    public static void init()
    {
        if (s_Tweens == null) s_Tweens = new List<LTDescr>();
        ModuleLoop.Add(Tick);
    }

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        // from is never used and no in-between value is sent, unlike LeanTween, which updates from
        // the start value each frame.
        return Add(new LTDescr { target = gameObject, time = time, end = () => callOnUpdate(to) });
    }

    public static LTDescr value(GameObject gameObject, Action<Vector2> callOnUpdate, Vector2 from, Vector2 to, float time)
    {
        return Add(new LTDescr { target = gameObject, time = time, end = () => callOnUpdate(to) });
    }

    public static void cancel(GameObject gameObject)
    {
        s_Tweens?.RemoveAll(t => t.target == gameObject);
    }

    private static LTDescr Add(LTDescr d)
    {
        init();
        s_Tweens.Add(d);
        return d;
    }

    private static bool Tick()
    {
        foreach (LTDescr d in s_Tweens.ToArray())
        {
            if (d.target == null) { s_Tweens.Remove(d); continue; }
            d.passed += Time.deltaTime;
            if (d.passed < d.time) continue;
            s_Tweens.Remove(d);
            d.end();
        }
        return true;
    }
}
