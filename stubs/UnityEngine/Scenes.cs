// Stands in for the Unity engine (plain, no rendering): UnityEngine.SceneManagement. Scene contents come
// from the host's builders (StandInEngine.RegisterScene).
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal Scene(string name, int buildIndex)
        {
            this.name = name;
            this.buildIndex = buildIndex;
        }

        public string name { get; }
        public int buildIndex { get; }
        /// <summary>
        /// Unlike Unity, which gives the scene's actual asset path, this stub always builds the
        /// path from the name under Assets/Scenes, and gives an empty string when the name is null.
        /// </summary>
        public string path { get { return name == null ? "" : "Assets/Scenes/" + name + ".unity"; } }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        public static int sceneCount { get { return StandInEngine.loadedScenes.Count; } }
        public static Scene GetActiveScene() { return StandInEngine.activeScene; }
        public static Scene GetSceneAt(int index) { return StandInEngine.loadedScenes[index]; }

        /// <summary>Loads at the end of the current frame.</summary>
        public static void LoadScene(string sceneName) { StandInEngine.QueueLoad(sceneName, LoadSceneMode.Single, false); }

        /// <summary>Completes in the next frame.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            return StandInEngine.QueueLoad(sceneName, mode, true);
        }

        internal static void RaiseLoaded(Scene scene, LoadSceneMode mode) { sceneLoaded?.Invoke(scene, mode); }
        internal static void RaiseUnloaded(Scene scene) { sceneUnloaded?.Invoke(scene); }

        internal static void ClearEvents()
        {
            sceneLoaded = null;
            sceneUnloaded = null;
        }
    }
}
