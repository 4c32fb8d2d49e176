// Stand-in for the Unity engine's scene management (UnityEngine.SceneManagement), over the host's
// scene list.
using System;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene { buildIndex = UnityHost.activeScene, name = UnityHost.scenes[UnityHost.activeScene] };
        }

        // Destroys every object not marked DontDestroyOnLoad; the host then builds the scene's objects.
        public static void LoadScene(string sceneName)
        {
            int index = Array.IndexOf(UnityHost.scenes, sceneName);
            if (index < 0)
                throw new ArgumentException("Scene '" + sceneName + "' is not in the build");
            foreach (GameObject gameObject in UnityHost.objects.Where(o => !o.keepOnLoad).ToArray())
                Object.Destroy(gameObject);
            UnityHost.activeScene = index;
        }
    }
}
