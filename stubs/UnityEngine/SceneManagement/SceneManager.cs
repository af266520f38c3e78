// Stand-in for UnityEngine.SceneManagement.SceneManager and Scene: scenes are layouts in
// Assets/Scenes/<name>.json (Layout.cs). LoadScene loads at the end of the frame; LoadSceneAsync
// queues an AsyncOperation. Loading destroys every object but the DontDestroyOnLoad ones.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal string m_Name;

        public string name { get { return m_Name; } }
    }

    public static class SceneManager
    {
        static string s_Active = "";
        static string s_Pending;
        static readonly List<AsyncOperation> s_Queue = new List<AsyncOperation>();

        public static Scene GetActiveScene() { return new Scene { m_Name = s_Active }; }

        public static void LoadScene(string sceneName) { s_Pending = sceneName; }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation(sceneName);
            s_Queue.Add(op);
            return op;
        }

        // End of frame: a LoadScene call, then one step of the first queued async load.
        internal static void Tick()
        {
            if (s_Pending != null)
            {
                string name = s_Pending;
                s_Pending = null;
                Load(name);
            }
            if (s_Queue.Count == 0) return;
            AsyncOperation op = s_Queue[0];
            if (op.m_Steps < 3) op.m_Steps++;
            if (op.m_Steps >= 3 && op.allowSceneActivation)
            {
                s_Queue.RemoveAt(0);
                Load(op.m_Scene);
                op.m_IsDone = true;
            }
        }

        // Unloads the scene and builds the named one now; false if it has no layout.
        internal static bool Load(string name)
        {
            string file = Path.Combine(Resources.AssetsRoot, "Scenes", name + ".json");
            if (!File.Exists(file))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded: no layout " + file);
                return false;
            }
            World.UnloadScene(false);
            s_Active = name;
            Layout.Build(File.ReadAllText(file), false, "Scenes/" + name + ".json", null);
            return true;
        }

        internal static void Clear()
        {
            s_Active = "";
            s_Pending = null;
            s_Queue.Clear();
        }
    }
}
