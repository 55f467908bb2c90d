// Stand-in for Unity's application, screen and input settings (the engine is not here): plain values.
namespace UnityEngine
{
    public enum ThreadPriority { Normal = 2 }

    public enum TextAnchor { MiddleCenter = 4 }

    public static class Application
    {
        static string _persistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "AM");
        // Settable by the host (start/, tests); the folder exists when read, as in Unity.
        public static string persistentDataPath
        {
            get { System.IO.Directory.CreateDirectory(_persistentDataPath); return _persistentDataPath; }
            set { _persistentDataPath = value; }
        }
        public static int targetFrameRate { get; set; } = -1;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
        public static void Quit() { FrameLoop.QuitRequested = true; }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        public static Resolution[] resolutions { get; } = { new Resolution { width = 1920, height = 1080 } };

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width; Screen.height = height; fullScreen = fullscreen;
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public static class Input
    {
        public static bool multiTouchEnabled { get; set; } = true;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public static class ScreenCapture
    {
        // Nothing is drawn, so there is no picture to write.
        public static void CaptureScreenshot(string filename) { }
    }

    public struct LayerMask
    {
        static readonly string[] Builtin = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        // The layers every Unity project has; -1 for any other name.
        public static int NameToLayer(string layerName) { return layerName == "" ? -1 : System.Array.IndexOf(Builtin, layerName); }
    }
}
