using UnityEngine;

/// <summary>
/// The game's switchable log: messages reach Unity's Debug log only while DebugEnable is on (the
/// console-log option of Main), and the LogManager log file whenever that file is open.
/// </summary>
public static class Debuger
{
    public static bool DebugEnable = true;

    public static void Log(string message)
    {
        if (DebugEnable)
        {
            Debug.Log(message);
        }
        LogManager.WriteFile("Log", message);
    }

    public static void LogWarning(string message)
    {
        if (DebugEnable)
        {
            Debug.LogWarning(message);
        }
        LogManager.WriteFile("Warning", message);
    }
}
