// Stand-in for the Unity engine: UnityEngine.SceneManagement (Scene, SceneManager); scenes are builders the host registered.
namespace UnityEngine.SceneManagement
{
    /// <summary>A loaded scene: its name.</summary>
    public struct Scene
    {
        public string name { get; internal set; }
    }

    /// <summary>
    /// Loads a scene at the end of the current frame (or at the start of the next one when called between frames):
    /// destroys the objects of the scene (not the DontDestroyOnLoad ones) and runs the builder the host registered.
    /// </summary>
    public static class SceneManager
    {
        public static Scene GetActiveScene() { return Engine.activeScene; }

        public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName, null); }

        /// <summary>Waits while allowSceneActivation is false; then loads and is done.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            Engine.RequestScene(sceneName, op);
            return op;
        }
    }
}
