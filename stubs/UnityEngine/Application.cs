// Stand-in for UnityEngine.Application: an Android player. persistentDataPath is the folder named by
// the environment variable GAME_DATA_PATH (default: a temporary folder made once per process);
// streamingAssetsPath is Assets/StreamingAssets; Quit() and OpenURL are recorded in Host.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        static string s_TempData;

        internal static event Action quitting;

        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        public static int targetFrameRate { get; set; } = -1;

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    if (s_TempData == null)
                        s_TempData = Path.Combine(Path.GetTempPath(), "game-data-" + Environment.ProcessId);
                    path = s_TempData;
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string streamingAssetsPath { get { return Path.Combine(Resources.AssetsRoot, "StreamingAssets"); } }

        public static void Quit()
        {
            Host.QuitRequested = true;
            Action q = quitting;
            if (q != null) q();
        }

        public static void OpenURL(string url) { Host.OpenedUrls.Add(url); }
    }
}
