// Stand-in for UnityEngine.Time: deterministic frames of 1/60 s; deltaTime and time are scaled by
// timeScale (fixed at the frame's start), unscaledDeltaTime and realtimeSinceStartup are not.
namespace UnityEngine
{
    public static class Time
    {
        internal const double Frame = 1.0 / 60.0;
        internal static double s_Time, s_Realtime;
        internal static float s_DeltaTime = (float)Frame, s_TimeScale = 1f;

        public static float deltaTime { get { return s_DeltaTime; } }
        public static float unscaledDeltaTime { get { return (float)Frame; } }
        public static float time { get { return (float)s_Time; } }
        public static float realtimeSinceStartup { get { return (float)s_Realtime; } }
        public static float fixedDeltaTime { get { return 0.02f; } }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        internal static void Advance()
        {
            s_DeltaTime = (float)(Frame * s_TimeScale);
            s_Time += Frame * s_TimeScale;
            s_Realtime += Frame;
        }

        internal static void Reset()
        {
            s_Time = s_Realtime = 0;
            s_TimeScale = 1f;
            s_DeltaTime = (float)Frame;
        }
    }
}
