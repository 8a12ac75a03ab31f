// Stand-in for UnityEngine.Screen: a fixed-size virtual screen that keeps the mode and resolution it is given.
namespace UnityEngine
{
    public static class Screen
    {
        private static Resolution _current = new Resolution { width = 1920, height = 1080, refreshRate = 60 };

        public static int width => _current.width;

        public static int height => _current.height;

        public static Resolution currentResolution => _current;

        public static Resolution[] resolutions => new[] { _current };

        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;

        public static bool fullScreen
        {
            get => fullScreenMode != FullScreenMode.Windowed;
            set => fullScreenMode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed;
        }

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
        {
            _current = new Resolution { width = width, height = height, refreshRate = _current.refreshRate };
            fullScreenMode = fullscreenMode;
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            SetResolution(width, height, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed);
        }
    }
}
