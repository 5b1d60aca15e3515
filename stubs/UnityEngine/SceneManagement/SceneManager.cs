// Stand-in for UnityEngine.SceneManagement.SceneManager: scenes are built by builders the host registers with Engine.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // At the end of the current frame (at once outside a frame).
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);

        // Progress climbs to 0.9 over a few frames; the scene loads once allowSceneActivation is true.
        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.LoadSceneAsync(sceneName);
    }
}
