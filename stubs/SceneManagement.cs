// Stand-in for the Unity engine: UnityEngine.SceneManagement (SceneManager). There is one scene;
// the host builds it itself.
namespace UnityEngine.SceneManagement
{
    public static partial class SceneManager
    {
    }
}
