// Stands in for the Unity engine (part 9: UnityEngine.SceneManagement). Scenes are built by the code the start or a
// test registers with UnityPlayer.RegisterScene; a load happens at the start of the next frame, as in Unity.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        internal Scene(int buildIndex, string name) { this.buildIndex = buildIndex; this.name = name; }
        public int buildIndex { get; }
        public string name { get; }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() => UnityPlayer.activeScene;
        public static Scene GetSceneByName(string name) => UnityPlayer.activeScene.name == name ? UnityPlayer.activeScene : new Scene(-1, null);
        public static void LoadScene(int sceneBuildIndex) => UnityPlayer.RequestScene(sceneBuildIndex);
        public static void LoadScene(string sceneName) => UnityPlayer.RequestScene(UnityPlayer.scenes.FindIndex(s => s.name == sceneName));

        internal static void RaiseLoaded(Scene old, Scene loaded)
        {
            activeSceneChanged?.Invoke(old, loaded);
            sceneLoaded?.Invoke(loaded, LoadSceneMode.Single);
        }
        internal static void ClearHandlers() { sceneLoaded = null; activeSceneChanged = null; }
    }
}
