// Stand-in for the Unity engine: UnityEngine.Screen (settable size and orientation),
// UnityEngine.Application (platform, data folders, OpenURL kept in Application.openedURLs) and the
// ScreenOrientation and RuntimePlatform enums.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum ScreenOrientation
    {
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17,
        WSAPlayerX86 = 18,
        WSAPlayerX64 = 19,
        WSAPlayerARM = 20,
        XboxOne = 27,
    }

    public static partial class Screen
    {
        static int s_Width = 1280;
        static int s_Height = 720;

        public static int width { get { return s_Width; } }
        public static int height { get { return s_Height; } }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;

        /// <summary>
        /// Takes effect at once and ignores fullscreen, unlike Unity, which applies the new size
        /// only when the current frame ends and also switches the fullscreen mode.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            s_Width = width;
            s_Height = height;
        }

        internal static void ResetState()
        {
            s_Width = 1280;
            s_Height = 720;
            orientation = ScreenOrientation.LandscapeLeft;
        }
    }

    public static partial class Application
    {
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static readonly List<string> openedURLs = new List<string>();

        public static string persistentDataPath { get; set; } = Folder("GAME_PERSISTENT_DATA_PATH", "persistent");
        public static string streamingAssetsPath { get; set; } = Folder("GAME_STREAMING_ASSETS_PATH", "streaming");

        static string Folder(string variable, string name)
        {
            string path = Environment.GetEnvironmentVariable(variable);
            if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "game", name);
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Only records the URL, unlike Unity, which hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { openedURLs.Add(url); }

        internal static void ResetState()
        {
            platform = RuntimePlatform.LinuxPlayer;
            openedURLs.Clear();
        }
    }
}
