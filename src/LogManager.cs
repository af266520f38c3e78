using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Log settings chosen at start-up (Main.MainInit2): the console log on or off, and a log file in
/// persistentDataPath/Log/ that each message from Debuger is appended to while it is open.
/// </summary>
public static class LogManager
{
    private static string logFilePath;

    public static void Init(bool isOpenFileLog, bool isOpenConsoleLog)
    {
        Debuger.DebugEnable = isOpenConsoleLog;
        logFilePath = null;
        if (isOpenFileLog)
        {
            string dir = Path.Combine(Application.persistentDataPath, "Log");
            Directory.CreateDirectory(dir);
            logFilePath = Path.Combine(dir, "GameLog.txt");
        }
    }

    internal static void WriteFile(string type, string message)
    {
        if (logFilePath == null)
        {
            return;
        }
        string line = string.Format("[{0:F2}] {1}: {2}{3}", Time.realtimeSinceStartup, type, message, Environment.NewLine);
        File.AppendAllText(logFilePath, line);
    }
}
