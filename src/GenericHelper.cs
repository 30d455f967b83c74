using System.Collections;
using UnityEngine;

/// <summary>
/// Runs coroutines for callers of their own, on a hidden object that lives across scenes.
/// </summary>
public static class GenericHelper
{
    class Runner : MonoBehaviour
    {
    }

    static Runner runner;

    public static Coroutine StartCoroutine(IEnumerator routine)
    {
        if (runner == null)
        {
            GameObject go = new GameObject("GenericHelper");
            Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<Runner>();
        }
        return runner.StartCoroutine(routine);
    }
}
