/*
 * Lets JsonUtility, which cannot parse a top-level JSON array, read one by wrapping it in an
 * object whose "array" field matches Wrapper.
 */
using UnityEngine;
using System;

public class JsonHelper
{
    public static T[] getJsonArray<T>(string json)
    {
        string newJson = "{ \"array\": " + json + "}";
        Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(newJson);
        return wrapper.array;
    }

    [Serializable]
    private class Wrapper<T>
    {
        public T[] array; 
    }
}
