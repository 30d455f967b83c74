/*
 * Lazily creates one shared instance of T on first access and calls its Init. Creation is guarded
 * by a lock on a static object, and no method here sets the instance back to null.
 */
using System;
using UnityEngine;


public class SimpleSingleton<T> where T : new()
{
    private static UnityEngine.Object lockObject = new UnityEngine.Object();

    public static T Instance
    {
        get
        {
            return GetInstance();
        }
    }

    public static bool isInited
    {
        get
        {
            return sInstance != null;
        }
    }

    public static T CreateInstance()
    {
        lock (lockObject)
        {
            if(sInstance != null)
            {
                return sInstance;
            }
            // T must derive from SimpleSingleton<T>; otherwise the as cast yields null and the
            // Init call throws.
            sInstance = new T();
            (sInstance as SimpleSingleton<T>).Init();
        }
        return sInstance;
    }

    public static T GetInstance()
    {
        // The unlocked null check skips the lock once an instance exists. CreateInstance checks
        // again under the lock, so only one instance is ever built.
        if (sInstance == null)
        {
            CreateInstance();
        }

        return sInstance;
    }


    public static bool HasInstance()
    {
        if (sInstance != null)
        {
            return true;
        }
        return false;
    }

    public virtual void Init()
    {
        
    }

    public virtual void Clear()
    {

    }
    private static T sInstance;
}
