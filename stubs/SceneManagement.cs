// Stand-in for Unity's scene loading (UnityEngine.SceneManagement): the host registers the scenes in
// build order, each with the code that builds its objects, and a load builds one at once.
using System;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        /// <summary>Host data: the scenes in build order, each with the code that builds it.</summary>
        public static (string name, Action build)[] Scenes = { };

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            int index = Array.FindIndex(Scenes, s => s.name == sceneName);
            if (mode == LoadSceneMode.Single)
                Engine.scene.Where(g => !g.keep).ToList().ForEach(Object.Destroy);
            Scenes[index].build();
            Debug.Log("Loaded scene " + sceneName + " (" + mode + ")");
            if (mode == LoadSceneMode.Single)
                Engine.Behaviours().ForEach(b => Engine.Send(b, "OnLevelWasLoaded", index));
            return new AsyncOperation();
        }
    }
}
