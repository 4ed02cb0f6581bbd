using UnityEngine;
using UnityEngine.SceneManagement;

namespace TapjoyUnity.Internal
{
    public sealed class TapjoyUnityInit : MonoBehaviour
    {
        static bool initialized = false;

        void Awake()
        {

            if (!initialized)
            {
                initialized = true;
                #if UNITY_ANDROID
                ApiBindingAndroid.Install();
                #endif

                SceneManager.sceneLoaded += (scene, mode) => UnityDependency.OnSceneLoaded(scene, scene.buildIndex, scene.name, scene.path, (int)mode);
                SceneManager.sceneUnloaded += scene => UnityDependency.OnSceneUnloaded(scene, scene.buildIndex, scene.name, scene.path);

                UnityDependency.sceneCount = () => SceneManager.sceneCount;
                UnityDependency.GetSceneAt = (index) => SceneManager.GetSceneAt(index);

                UnityDependency.ToJson = JsonUtility.ToJson;
            }
        }
    }
}
