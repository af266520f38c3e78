// Stand-in for UnityEngine.AsyncOperation: a scene loading in the background (SceneManager). Its
// progress climbs to 0.9 over three frames, then it waits for allowSceneActivation and loads at the
// end of that frame; a coroutine yielding it resumes after the load.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal readonly string m_Scene;
        internal int m_Steps;
        internal bool m_IsDone;

        internal AsyncOperation(string scene) { m_Scene = scene; allowSceneActivation = true; }

        public float progress { get { return m_IsDone ? 1f : m_Steps >= 3 ? 0.9f : m_Steps * 0.3f; } }

        public bool allowSceneActivation { get; set; }

        internal override bool KeepWaiting { get { return !m_IsDone; } }
    }
}
