// Stand-in for the Unity engine (part): scenes (none are written; loading one clears the world).
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        // Destroys every object not kept by DontDestroyOnLoad, then tells the listeners.
        public static void LoadScene(string sceneName)
        {
            foreach (var r in Engine.Roots.ToArray()) if (!r.keep) Engine.DestroyNow(r, true);
            sceneLoaded?.Invoke(new Scene { name = sceneName }, LoadSceneMode.Single);
        }

        internal static void Clear() => sceneLoaded = null;
    }
}

// Named by a using in src, nothing in it is used; a namespace is only seen from another assembly through a type in it.
namespace UnityEngine.SocialPlatforms { internal static class Namespace { } }
