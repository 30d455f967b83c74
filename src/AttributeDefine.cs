/*
 * Tags classes with editor metadata (gizmo type and cube colour, an optional error-check delegate
 * found by reflection, icons) and provides frame-based countdown timers and a looping tick mapper.
 * TickTimer counts whole ticks and converts them to seconds at 60 per second, while FloatTimer
 * counts seconds directly. TimeLooper turns an absolute tick ID into an offset inside one phase
 * according to its loop mode. Its ChangeLoopType rebases startTick so the normalized position
 * carries over when the mode or speed changes. Encode and Decode write and read the same five
 * fields in the same order.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Playables;

/// <summary>
/// 编辑器Gizmo Attribute
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
public class BipedGizmoAttribute : Attribute
{
    private Type _gizmoType;
    public Type gizmoType
    {
        set { this._gizmoType = value; }
        get { return this._gizmoType; }
    }

    private Color _cubeColor;

    public Color cubeColor
    {
        set { this._cubeColor = value; }
        get { return this._cubeColor; }
    }

    /// <summary>
    /// Stays null unless the five-argument constructor finds a matching method.
    /// </summary>
    private CheckErrorFunc _checkErrorFunctor = null;
    public CheckErrorFunc checkFunc
    {
        set { this._checkErrorFunctor = value; }
        get { return this._checkErrorFunctor; }
    }

    public BipedGizmoAttribute(Type gType, float r, float g, float b)
    {
        _gizmoType = gType;
        _cubeColor = new Color(r, g, b);
    }

    public BipedGizmoAttribute(Type gType, float r, float g, float b, string delegateName)
    {
        _gizmoType = gType;
        _cubeColor = new Color(r, g, b);
        /// 这里是反射方法传递到检查用的仿函数
        if (gType != null)
        {
            // Looks up a public static method named delegateName on the gizmo type and binds it
            // with a null target because it is static. Delegate.CreateDelegate throws if the
            // method's signature does not match CheckErrorFunc.
            MethodInfo info = gType.GetMethod(delegateName, BindingFlags.Static | BindingFlags.Public);
            if (info != null)
            {
                _checkErrorFunctor = (CheckErrorFunc)Delegate.CreateDelegate(typeof(CheckErrorFunc), null, info);
            }
            else
            {
                // A missing method is only logged, so checkFunc stays null. If gType is null, no
                // lookup and no log happen at all.
                Logger.LogInfo(string.Format("Can not find this method {0}", delegateName));
            }
        }
    }
}

public class BipedGizmoIconAttribute : PropertyAttribute
{
    private Type _iconType;
    public Type iconType
    {
        set { this._iconType = value; }
        get { return this._iconType; }
    }

    private string _strIconName = "";
    public string strIconPath
    {
        set { this._strIconName = value; }
        get { return this._strIconName; }
    }

    private Vector3 _vecOffset = Vector3.zero;
    public Vector3 vecOffset
    {
        set { this._vecOffset = value; }
        get { return this._vecOffset; }
    }

    private bool _bAllowedScale = false;
    public bool bAllowedScale
    {
        set { this._bAllowedScale = value; }
        get { return this._bAllowedScale; }
    }

    /// <summary>
    /// bAllowedScale defaults to true here even though the field initializer is false; the
    /// constructor always overwrites it.
    /// </summary>
    public BipedGizmoIconAttribute(Type ty, string strIcon, Vector3 vec, bool bAllowedScale = true)
    {
        _iconType = ty;
        _strIconName = strIcon;
        _vecOffset = vec;
        _bAllowedScale = bAllowedScale;
    }
}

/// <summary>
/// 编辑器普通Icon 图标 Attribute
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
public class BipedIconAttribute : Attribute
{
    private BipedIconType _iconType;

    public BipedIconType IconType
    {
        set { this._iconType = value; }
        get { return this._iconType; }
    }

    public BipedIconAttribute(BipedIconType stIconType)
    {
        _iconType = stIconType;
    }
}

/// <summary>
/// Usage is Reset(t) and then one Tick per frame until it returns true; every seconds value divides
/// by 60, so one tick is 1/60 s.
/// </summary>
[Serializable]
public struct TickTimer
{
    public int time;
    public int timer;

    public bool Tick()
    {
        // Keeps decrementing past zero, so timer can go negative. Example with Reset(3): ticks
        // give 2, 1, 0 (returns true, JustFinish true), then -1 (Finish still true, JustFinish now
        // false).
        timer = timer - 1;
        return Finish;
    }

    public void Reset()
    {
        timer = time;
    }

    public void Reset(int t)
    {
        time = t;
        timer = t;
    }

    public bool Finish { get { return timer <= 0; } }
    public bool JustFinish { get { return timer == 0; } }
    /// <summary>
    /// RemainTime clamps a negative timer to 0, but ElapseTime does not, so Ratio can pass 1 after
    /// an overrun. Example: time 120, timer -6 gives ElapseTime 126/60 = 2.1 and Ratio 1.05.
    /// </summary>
    public float RemainTime { get { return Mathf.Clamp(timer, 0, time) / 60.0f; } }
    public float ElapseTime { get { return (time - timer) / 60.0f; } }
    public float DurationTime { get { return (time) / 60.0f; } }
    /// <summary>
    /// A zero or negative duration yields 0 instead of dividing by zero.
    /// </summary>
    public float Ratio { get { return DurationTime <= 0 ? 0.0f : (ElapseTime / DurationTime); } }

    public void KillTimer()
    {
        // Setting exactly zero makes Finish and JustFinish both true until the next Tick.
        timer = 0;
    }
}

/// <summary>
/// Counts down in seconds. lastTimer holds the value before the latest Tick, so JustFinish can
/// detect the crossing of zero.
/// </summary>
[Serializable]
public struct FloatTimer
{
    public float time;
    public float lastTimer;
    public float timer;

    public bool Tick(float deltaTime)
    {
        lastTimer = timer;
        timer -= deltaTime;
        return Finish;
    }

    public void Reset()
    {
        timer = time;
        lastTimer = time;
    }

    public void Reset(float t)
    {
        time = t;
        timer = t;
        lastTimer = t;
    }

    public void Seek(float t)
    {
        // Clamps into [0, time] and sets lastTimer equal to timer, so JustFinish is false after
        // any seek, including ToFinish.
        timer = Mathf.Clamp(t, 0f, time);
        lastTimer = timer;
    }

    public void ToFinish()
    {
        Seek(0f);
    }

    public bool Finish { get { return timer <= 0.0f; } }
    /// <summary>
    /// True only on the Tick that moves from a non-negative value to zero or below. Example:
    /// lastTimer 0.01 with delta 0.02 gives timer -0.01, so true; on the next Tick lastTimer is
    /// negative, so false.
    /// </summary>
    public bool JustFinish { get { return (timer <= 0.0f && lastTimer >= 0.0f && lastTimer > timer); } }
    public float RemainTime { get { return Mathf.Clamp(timer, 0.0f, time); } }
    public float ElapseTime { get { return (time - timer); } }
    public float DurationTime { get { return (time); } }
    public float Ratio { get { return DurationTime <= 0 ? 0.0f : (ElapseTime / DurationTime); } }
}

[Serializable]
public struct TimeLooper
{
    public LooperType loopType;
    public int phaseTickCount;
    public int startTick;
    // > 0
    public float phaseRatio;
    // < phaseTickCount
    public int initOffSet;

    public void Encode(Biped.WriteStream stream)
    {
        stream.WriteInt((int)loopType);
        stream.WriteInt(phaseTickCount);
        stream.WriteInt(startTick);
        // phaseRatio is written with a scale of 1000; Decode must read it with the same scale and
        // the same field order.
        stream.WriteFloat(phaseRatio, 1000);
        stream.WriteInt(initOffSet);
    }

    /// <summary>
    /// Effective phase length, truncated. Example: phaseRatio 0.5 with phaseTickCount 125 gives 62.
    /// LOOP and PINGPANG divide by it with integer %, which throws when it is 0, so it must be
    /// positive.
    /// </summary>
    public int PhaseTickCount { get { return (int)(phaseRatio * phaseTickCount); } }
    public void Decode(Biped.ReadStream stream)
    {
        int l = 0;
        stream.ReadInt(ref l);
        loopType = (LooperType)l;
        stream.ReadInt(ref phaseTickCount);
        stream.ReadInt(ref startTick);
        stream.ReadFloat(ref phaseRatio, 1000);
        stream.ReadInt(ref initOffSet);
    }

    public static bool operator !=(TimeLooper l1, TimeLooper l2)
    {
        // Any differing field makes the loopers unequal; phaseRatio is compared after multiplying
        // both sides by 1000.
        return l1.loopType != l2.loopType || l1.phaseTickCount != l2.phaseTickCount || l1.startTick != l2.startTick || l1.phaseRatio*1000.0f != l2.phaseRatio*1000.0f || l1.initOffSet != l2.initOffSet;
    }

    public static bool operator ==(TimeLooper l1, TimeLooper l2)
    {
        return !(l1 != l2);
    }

    /// <summary>
    /// These use the default ValueType comparison, not the operators above.
    /// </summary>
    public override bool Equals(object obj) { return base.Equals(obj); }
    public override int GetHashCode() { return base.GetHashCode(); }

    public int GetTickOffset(int tickID)
    {
        int time = tickID - startTick;
        switch (loopType)
        {
            case LooperType.LT_STOP:
                // In STOP mode startTick holds the frozen offset itself, as stored by
                // ChangeLoopType, not a start time.
                return startTick;
            case LooperType.LT_ONCE:
                // Clamps at the phase end; before startTick the elapsed time is negative. Example:
                // PhaseTickCount 60, startTick 100: tick 130 gives 30 and tick 200 gives 60.
                return Mathf.Min(time, PhaseTickCount);
            case LooperType.LT_INVERSE_ONCE:
                return PhaseTickCount - Mathf.Min(time, PhaseTickCount);
            case LooperType.LT_LOOP:
                // initOffSet shifts the loop; C# % keeps the sign, so ticks before startTick give
                // negative offsets. Example: phase 60, initOffSet 10, time 55 gives 5.
                return (time + initOffSet) % PhaseTickCount;
            case LooperType.LT_PINGPANG:
                {
                    // Even phases run forward and odd phases run backward. Example with phase 60:
                    // time 75 is phase 1 with offset 15, giving 45; time 130 is phase 2 with
                    // offset 10, giving 10.
                    int phaseTime = time / PhaseTickCount;
                    int offset = time % PhaseTickCount;
                    if (phaseTime % 2 == 1)
                    {
                        return PhaseTickCount - offset;
                    }
                    else
                    {
                        return offset;
                    }
                }
        }
        // An unlisted loop type returns the raw elapsed ticks.
        return time;
    }

    public float GetRatioTime(int tickID)
    {
        return GetTickOffset(tickID) * 1.0f / PhaseTickCount;
    }

    public int GetTickOffsetByRatioTime(float ratio)
    {
        return (int)(ratio * PhaseTickCount);
    }

    public float GetTime(int tickID)
    {
        // Converts ticks to seconds at 60 ticks per second.
        return GetTickOffset(tickID) * (1.0f / 60.0f);
    }


    /// <summary>
    /// Switches mode and/or speed while keeping the current normalized position, so the output
    /// continues without a jump.
    /// </summary>
    public void ChangeLoopType(int tickID, LooperType lt, float ratio = 1.0f)
    {
        // A ratio that would make the effective phase length zero or negative falls back to 1.
        // Example: phaseTickCount 60 with ratio 0.01 gives 0 ticks, so ratio becomes 1.
        if (ratio == 0.0f || (int)(ratio * phaseTickCount) <= 0)
        {
            ratio = 1.0f;
        }

        if (lt == loopType && phaseRatio == ratio)
        {
            return;
        }

        // Must be read with the old mode and old ratio, before phaseRatio changes below.
        float rt = GetRatioTime(tickID);

        phaseRatio = ratio;

        // The same position in the new phase length. Example: old offset 30 of 60 gives rt 0.5;
        // new ratio 2 gives a phase of 120 and an offset of 60.
        int newTimeOffset = GetTickOffsetByRatioTime(rt);

        switch (lt)
        {
            case LooperType.LT_STOP:
                // STOP stores the offset directly, and GetTickOffset returns it unchanged.
                startTick = newTimeOffset;
                break;
            case LooperType.LT_ONCE:
                // Back-dates startTick so that tickID - startTick equals the carried-over offset.
                startTick = tickID - newTimeOffset;
                break;
            case LooperType.LT_INVERSE_ONCE:
                // Chosen so that PhaseTickCount minus the elapsed ticks equals the carried-over
                // offset.
                startTick = tickID - (PhaseTickCount - newTimeOffset);
                break;
            case LooperType.LT_LOOP:
                startTick = tickID - newTimeOffset;
                break;
            case LooperType.LT_PINGPANG:
                // Rebases into the first, forward-running phase, so a looper that was moving
                // backward resumes moving forward.
                startTick = tickID - newTimeOffset;
                break;
        }

        loopType = lt;
    }

    /// <summary>
    /// ONCE ends when the clamped offset reaches PhaseTickCount and stays there; INVERSE_ONCE ends
    /// at 0; the looping modes never end.
    /// </summary>
    public bool IsEnd(int tickID)
    {
        int time = GetTickOffset(tickID);
        switch (loopType)
        {
            case LooperType.LT_STOP:
                return true;
            case LooperType.LT_ONCE:
                return time == PhaseTickCount;
            case LooperType.LT_INVERSE_ONCE:
                return time == 0;
            case LooperType.LT_LOOP:
                return false;
            case LooperType.LT_PINGPANG:
                return false;
            default:
                return false;
        }
    }

    public int TimeDirection(int tickID)
    {
        int time = GetTickOffset(tickID);

        switch (loopType)
        {
            case LooperType.LT_STOP:
                return 0;
            case LooperType.LT_ONCE:
                return 1;
            case LooperType.LT_INVERSE_ONCE:
                return -1;
            case LooperType.LT_LOOP:
                return 1;
            case LooperType.LT_PINGPANG:
                // Recomputes the same phase parity as GetTickOffset: -1 on odd phases, 1 on even
                // phases.
                return ((tickID - startTick) / PhaseTickCount) % 2 == 1 ? -1 : 1;
        }
        return 0;
    }
}

/// <summary>
/// SwitchEvent属性
/// </summary>
public class SwitchEventListAttribute : PropertyAttribute
{
    public SwitchEventListAttribute() { }
}

/// <summary>
/// 开关类型属性 (Deprecate)
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
public class SwitchSynchronizeClassAttribute : Attribute
{
    public SwitchSynchronizeClassAttribute()
    { }
}

/// <summary>
/// 开关函数调用属性 (Deprecate)
/// </summary>
[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
public class SwitchSynchronizeMethodAttribute : Attribute
{
    public SwitchSynchronizeMethodAttribute()
    { }
}
