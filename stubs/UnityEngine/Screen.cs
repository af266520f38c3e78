// Stand-in for UnityEngine.Screen, ScreenOrientation, SystemInfo and Handheld: a 1920×1080 landscape
// device; Vibrate is counted in Host.VibrateCount.
namespace UnityEngine
{
    public static class Screen
    {
        static ScreenOrientation m_Orientation = ScreenOrientation.LandscapeLeft;

        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }

        // As on a device: with AutoRotation the reported orientation stays the current physical one.
        public static ScreenOrientation orientation
        {
            get { return m_Orientation; }
            set { if (value != ScreenOrientation.AutoRotation) m_Orientation = value; }
        }

        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "Stand-in Android device"; } }
    }

    public static class Handheld
    {
        public static void Vibrate() { Host.VibrateCount++; }
    }
}
