// Stand-in for UnityEngine.YieldInstruction, WaitForSeconds and WaitForEndOfFrame: what a coroutine
// yields to wait. The scheduler (Coroutine.cs) waits while KeepWaiting is true.
namespace UnityEngine
{
    public class YieldInstruction
    {
        internal virtual bool KeepWaiting { get { return false; } }
    }

    // Waits this many seconds of game (scaled) time.
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    // Resumes at the end of the frame, after LateUpdate and the tweens.
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
}
