// Stand-in for the Unity engine: Application and Screen.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>Paths, frame-rate wish and Quit (which asks the host to stop: StandIn.QuitRequested).</summary>
    public static class Application
    {
        /// <summary>The folder StreamingAssets beside the program's assembly.</summary>
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

        public static int targetFrameRate { get; set; } = -1;

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            StandIn.QuitRequested = true;
        }
    }

    /// <summary>The screen size in pixels (portrait 1080×1920).</summary>
    public static class Screen
    {
        public static int width { get; internal set; } = 1080;

        public static int height { get; internal set; } = 1920;
    }
}
