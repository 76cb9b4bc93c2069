/*
 * Gates Unity console output behind one flag, so log, warning and error calls print only in a
 * debug build or when a marker file or folder exists at the storage root.
 */
using System;
using System.IO;
using UnityEngine;

public static class ADebug
{
    /// <summary>
    /// Removes the app-specific folder segment from the external files path to reach the storage
    /// root, then appends the marker name.
    /// </summary>
    static string _rootPath = AJavaTools.GameInfo.GetExternalFilesPath().Replace("Android/data/com.zenmetor.contractkiller3/files", String.Empty) + ".gludebug";
    
    private static Boolean _allowDebugLogs { get; set; }

    /// <summary>
    /// Call before logging: the flag starts false, so all earlier messages are dropped.
    /// </summary>
    public static void Init()
    {
        _allowDebugLogs = UnityEngine.Debug.isDebugBuild || File.Exists(_rootPath) || Directory.Exists(_rootPath);
    }

    public static void Log(String message)
    {
        if (_allowDebugLogs)
        {
            UnityEngine.Debug.Log(message);
        }
    }

    public static void Warning(String message)
    {
        if (_allowDebugLogs)
        {
            UnityEngine.Debug.LogWarning(message);
        }
    }

    public static void LogError(String message)
    {
        if (_allowDebugLogs)
        {
            UnityEngine.Debug.LogError(message);
        }
    }
}
