// Stand-in for UnityEngine.SceneManagement (the Unity engine is not here): LoadScene unloads the
// active scene's objects at the end of the frame and makes a new scene of that name active, filled
// by the code a host registered for it (EngineHost.RegisterScene).
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal EngineHost.SceneData data;

        public string name
        {
            get { return data.name; }
        }

        public void GetRootGameObjects(List<GameObject> rootGameObjects)
        {
            rootGameObjects.Clear();
            rootGameObjects.AddRange(data.roots);
        }
    }

    public class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene { data = EngineHost.activeScene };
        }

        public static void LoadScene(string sceneName)
        {
            string name = sceneName.Replace('\\', '/');
            name = name.Substring(name.LastIndexOf('/') + 1);
            if (name.EndsWith(".unity"))
            {
                name = name.Substring(0, name.Length - ".unity".Length);
            }
            EngineHost.RequestScene(name);
        }
    }
}
