// Stands in for Unity's SceneManager: loads the layout src/Assets/Scenes/<name>.scene (see EngineHost).
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public class SceneManager
    {
        // As in Unity, the load happens at the end of the current frame.
        public static void LoadScene(string sceneName) { EngineHost.RequestScene(sceneName, null); }
        // Done at the end of this frame (or of the next one, when asked between frames); isDone turns true then.
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            EngineHost.RequestScene(sceneName, op);
            return op;
        }
        public static Scene GetActiveScene() { return new Scene { name = EngineHost.SceneName }; }
    }
}
