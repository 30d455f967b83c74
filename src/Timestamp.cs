/*
 * Singleton exposing wall-clock time since the Unix epoch in seconds or milliseconds, plus the
 * system tick counter. It also caches Time.realtimeSinceStartup, refreshing it in every Update and
 * FixedUpdate.
 */
using System;
using UnityEngine;

public class Timestamp : MonoSingleton<Timestamp>
{
    public static TimeSpan upTime;
    public static float curRealTime;
    public static long Current
    {
        get
        {
            DateTime dtloc = new DateTime(1970, 1, 1);
            TimeSpan timetime = (DateTime.Now.ToUniversalTime() - dtloc);
            // Dividing milliseconds by 1000 and casting truncates to whole seconds.
            return (long)(timetime.TotalMilliseconds/1000);
        }
    }
    public static long CurrentMs
    {
        get
        {
            DateTime dtloc = new DateTime(1970, 1, 1);
            TimeSpan timetime = (DateTime.Now.ToUniversalTime() - dtloc);

            return (long)(timetime.TotalMilliseconds);
        }
    }
    public static long CurrentRealtimeMs
    {
        get
        {
            // Environment.TickCount is an int of milliseconds since system start, so it wraps to
            // negative after about 24.9 days.
            return Environment.TickCount;
        }
    }
    
    public override void Init()
    {
        base.Init();
        // Keeps the object alive across scene loads.
        DontDestroyOnLoad(this);
        curRealTime = Time.realtimeSinceStartup;
    }

    public void FixedUpdate()
    {
        curRealTime = Time.realtimeSinceStartup;
    }

    public void Update()
    {
        curRealTime = Time.realtimeSinceStartup;
    }
}
