/*
 * Replaces UnityEngine.Debug for code in the global namespace: C# finds this global Debug type
 * before one imported by a using directive, so unqualified calls such as Debug.Log land here. Each
 * method forwards its arguments to UnityEngine.Debug only when IsEnable returns true. IsEnable
 * returns false, so every call, Break included, does nothing.
 */
using System;
using UnityEngine;

public static class Debug {

    public static void Log(object message) {
        if (IsEnable()) {
            // Fully qualified so the call reaches Unity's logger instead of recursing into this
            // class.
            UnityEngine.Debug.Log(message);
        }
    }

    public static void Log(object message, UnityEngine.Object context) {
        if (IsEnable()) {
            UnityEngine.Debug.Log(message, context);
        }
    }

   public static void LogWarning(object message) {
        if (IsEnable()) {
            UnityEngine.Debug.LogWarning(message);
        }
    }

    public static void LogWarning(object message, UnityEngine.Object context) {
        if (IsEnable()) {
            UnityEngine.Debug.LogWarning(message, context);
        }
    }

    public static void LogError(object message) {
        if (IsEnable()) {
            UnityEngine.Debug.LogError(message);
        }
    }

    public static void LogError(object message, UnityEngine.Object context) {
        if (IsEnable()) {
            UnityEngine.Debug.LogError(message, context);
        }
    }

    public static void LogException(Exception exception) {
        if (IsEnable()) {
            UnityEngine.Debug.LogException(exception);
        }
    }

    public static void LogException(Exception exception, UnityEngine.Object context) {
        if (IsEnable()) {
            UnityEngine.Debug.LogException(exception, context);
        }
    }

    public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) {
        if (IsEnable()) {
            UnityEngine.Debug.DrawLine(start, end, color, duration, depthTest);
        }
    }

    public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true) {
        if (IsEnable()) {
            UnityEngine.Debug.DrawRay(start, dir, color, duration, depthTest);
        }
    }

    public static void ClearDeveloperConsole() {
        if (IsEnable()) {
            UnityEngine.Debug.ClearDeveloperConsole();
        }
    }

    public static void Break() {
        if (IsEnable()) {
            UnityEngine.Debug.Break();
        }
    }


    // Log出力有効判定
    private static bool IsEnable()
    {
	    // The single switch for all methods above; returning true here would enable every one of
	    // them.
	    return false;
    }
}
