// Stand-in for UnityEngine.Debug: messages go to the console and to Host.LogLines; the editor's
// debug lines are not drawn.
namespace UnityEngine
{
    public static class Debug
    {
        static void Write(string line)
        {
            System.Console.WriteLine(line);
            Host.Log(line);
        }

        static string Text(object message) { return message == null ? "Null" : message.ToString(); }

        public static void Log(object message) { Write(Text(message)); }
        public static void LogFormat(string format, params object[] args) { Write(string.Format(format, args)); }
        public static void LogWarning(object message) { Write("Warning: " + Text(message)); }
        public static void LogError(object message) { Write("Error: " + Text(message)); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }
}
