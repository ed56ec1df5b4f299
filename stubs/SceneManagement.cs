// Stand-in for the Unity engine: UnityEngine.SceneManagement (Scene and SceneManager). Loading a
// scene only records which scene is active; the host builds scenes itself.
namespace UnityEngine.SceneManagement
{
    public partial struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static partial class SceneManager
    {
        static Scene s_Active = new Scene { name = "Game", buildIndex = 0 };

        public static Scene GetActiveScene() { return s_Active; }
        public static void LoadScene(string sceneName) { s_Active = new Scene { name = sceneName, buildIndex = -1 }; }
        public static void LoadScene(int sceneBuildIndex) { s_Active = new Scene { name = string.Empty, buildIndex = sceneBuildIndex }; }

        internal static void ResetState() { s_Active = new Scene { name = "Game", buildIndex = 0 }; }
    }
}
