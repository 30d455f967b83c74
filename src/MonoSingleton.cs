/*
 * Gives each component type T one shared instance. On first access through Instance or
 * GetInstance, it takes the instance from the scene or adds it to a new GameObject. The static
 * fields belong to each closed type MonoSingleton<T>, so every T keeps its own instance and flags.
 * Once an instance has been set up, hasInitEver stays true, so after that instance is destroyed,
 * access returns null instead of making a new one. Subclasses override Init for setup and
 * BeforeDestroy for teardown.
 */
using System;
using UnityEngine;
/// <summary>
/// 单例类型使用MonoSingleton的方法：
/// 1. 继承并使用MonoSingleton
/// public class MySingleton : MonoSingleton<MySingleton> { }
/// 2. 仅在需要使用单例类的地方调用Instance方法以获取单例对象
/// MonoSingleton.Instance.DoSomething();
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T sInstance = null;
    private static bool hasInitEver = false;
    private static bool applicationIsQuitting = false;
    private static object _lock = new object();
    public static bool isInited { get { return sInstance != null; } }
    private bool initFlag;
    public static T Instance
    {
        get
        {
            return GetInstance();
        }
    }

    public static T CreateInstance()
    {
        if (sInstance != null)
        {
            Logger.LogError("Instance already create:{0}" + typeof(T).ToString(), null);
            return sInstance;
        }
        // Only a first-time creation searches or builds; after a destroyed instance this returns
        // whatever sInstance holds, which is null.
        if (!hasInitEver)
        {
            sInstance = (T)FindObjectOfType(typeof(T));
            if (sInstance == null)
            {
                GameObject tmpO = new GameObject(typeof(T).ToString());
                sInstance = tmpO.AddComponent<T>();
            }
            hasInitEver = true;
            (sInstance as MonoSingleton<T>)?.Init();
        }
        return sInstance;
    }

    /// <summary>
    /// 销毁之前的一些操作
    /// </summary>
    public virtual void BeforeDestroy()
    {
    }

    public void OnDestroy()
    {
        // BeforeDestroy runs only when some instance of T was ever initialized.
        if (hasInitEver)
        {
            BeforeDestroy();
        }
        applicationIsQuitting = true;
    }

    /// <summary>
    /// 获取单例对象。尚未初始化时在场景中查找或创建；曾初始化但已被销毁时返回null。
    /// 当场景中有多个对应此类型的对象时，保留第一个并销毁其他对象，同时发出警告。
    /// </summary>
    /// <returns></returns>
    public static T GetInstance()
    {
        if (sInstance == null)
        {
            // A null reference with hasInitEver set means the instance was destroyed, so no
            // replacement is made.
            if (hasInitEver)
            {
                return null;
            }

            Type type = typeof(T);
            lock (_lock)
            {
                T[] tmpInstances = FindObjectsOfType<T>();
                // hasInitEver is checked again inside the lock because another caller may have
                // finished setup while this one waited.
                if (tmpInstances.Length > 0 && !hasInitEver)
                {
                    sInstance = tmpInstances[0];
                    if (tmpInstances.Length > 1)
                    {
                        Debug.LogWarning("Multiple instances of singleton " + type + " found; destroying all but the first.");
                        // Each extra copy loses its whole GameObject, not only the component.
                        for (int i = 1; i < tmpInstances.Length; i++)
                            DestroyImmediate(tmpInstances[i].gameObject);
                    }
                    (sInstance as MonoSingleton<T>).Init();
                    hasInitEver = true;
                }
                else
                {
                    CreateInstance();
                }
            }
        }

        return sInstance;
    }

    public static bool HasInstance()
    {
        return sInstance != null;
    }

    public void DoInit()
    {
        // initFlag is per instance, so repeated DoInit calls on one object run DontDestroyOnLoad
        // and Init only once.
        if (!initFlag)
        {
            DontDestroyOnLoad(this);
            Init();
            initFlag = true;
        }
    }

    /// <summary>
    /// 初始化
    /// 永久单例需要在此方法最后添加DontDestroyOnLoad(gameOjbect)以避免场景切换的影响
    /// </summary>
    public virtual void Init()
    {
    }

    /// <summary>
    /// 可以被重载，以清空单例数据。
    /// </summary>
    public virtual void Clear()
    {
    }
}
