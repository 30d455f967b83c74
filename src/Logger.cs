using UnityEngine;

/// <summary>
/// The game's log. Every call goes to Unity's Debug log; context names the object the line is about.
/// </summary>
public class Logger : SimpleSingleton<Logger>
{
    public static void LogDebug(string message, Object context = null)
    {
        Debug.Log(message, context);
    }

    public static void LogInfo(string message, Object context = null)
    {
        Debug.Log(message, context);
    }

    public static void LogWarn(string message, Object context = null)
    {
        Debug.LogWarning(message, context);
    }

    public static void LogError(string message, Object context = null)
    {
        Debug.LogError(message, context);
    }

    /// <summary>
    /// Logs an error when condition is false; the caller goes on either way.
    /// </summary>
    public static void Assert(bool condition, string message = "", Object context = null)
    {
        if (!condition)
        {
            Debug.LogError("Assert failed: " + message, context);
        }
    }
}
