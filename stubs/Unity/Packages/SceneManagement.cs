// Stand-in for UnityEngine.SceneManagement: the game starts in a first scene that stays loaded; loading a scene
// instantiates the prefab at the address named by the scene path, if there is one (e.g. a map). A root object belongs to
// the scene that was active when it was made, and unloading a scene destroys its objects.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// LoadScene and LoadSceneAsync both load at once, before returning, so the returned operation
    /// is already finished; in Unity, LoadScene completes on the next frame and the async load over
    /// later frames. Loading a scene by build index does nothing here.
    /// </summary>
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        internal SceneManager.LoadedScene _data;

        public string name => _data?.name;
        public string path => _data?.path;
        public bool isLoaded => _data != null && _data.loaded;

        public bool IsValid()
        {
            return _data != null;
        }

        public GameObject[] GetRootGameObjects()
        {
            return _data?.roots.ToArray() ?? new GameObject[0];
        }
    }

    public static class SceneManager
    {
        internal class LoadedScene
        {
            public string name;
            public string path;
            public bool loaded;
            public readonly List<GameObject> roots = new List<GameObject>();
        }

        private static readonly List<LoadedScene> s_scenes = new List<LoadedScene>();
        private static LoadedScene s_active;

        internal static LoadedScene Active => s_active;

        // Build scenes are not here (the player starts from the boot prefab): loading one by index does nothing.
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Load(sceneName, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Load(sceneName, mode);
            return CompletedOperation();
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            LoadedScene scene = Find(sceneName);
            if (scene != null)
            {
                Unload(scene);
            }
            return CompletedOperation();
        }

        public static Scene GetActiveScene()
        {
            return new Scene { _data = s_active };
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded)
            {
                return false;
            }
            s_active = scene._data;
            return true;
        }

        public static Scene GetSceneByPath(string scenePath)
        {
            return new Scene { _data = Find(scenePath) };
        }

        public static Scene GetSceneByName(string name)
        {
            return new Scene { _data = Find(name) };
        }

        /// <summary>
        /// Find also drops any scene whose roots have all been destroyed, and clears the active
        /// scene if that scene was dropped; in Unity, a scene stays loaded after its objects are
        /// destroyed.
        /// </summary>
        private static LoadedScene Find(string nameOrPath)
        {
            // A scene whose objects were all destroyed (the player quit) is gone.
            s_scenes.RemoveAll(s => s.roots.Count > 0 && s.roots.TrueForAll(r => r == null));
            s_active = s_scenes.Contains(s_active) ? s_active : null;
            return s_scenes.Find(s => s.path == nameOrPath || s.name == nameOrPath);
        }

        private static void Load(string path, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (LoadedScene old in s_scenes.ToArray())
                {
                    Unload(old);
                }
            }
            var scene = new LoadedScene { path = path, name = Path.GetFileNameWithoutExtension(path), loaded = true };
            s_scenes.Add(scene);
            if (AddressableAssets.AddressablesFolder.FileOf(path) != null
                && AddressableAssets.AddressablesFolder.Load(path, typeof(GameObject)) is GameObject prefab)
            {
                GameObject instance = Object.Instantiate(prefab);
                instance._scene = scene;
                scene.roots.Add(instance);
            }
            if (mode == LoadSceneMode.Single)
            {
                s_active = scene;
            }
        }

        private static void Unload(LoadedScene scene)
        {
            foreach (GameObject root in GameObject.SceneRoots.FindAll(r => r._scene == scene).Concat(scene.roots).Distinct())
            {
                if (root != null)
                {
                    Object.Destroy(root);
                }
            }
            scene.loaded = false;
            s_scenes.Remove(scene);
            if (s_active == scene)
            {
                s_active = s_scenes.Count > 0 ? s_scenes[0] : null;
            }
        }

        private static AsyncOperation CompletedOperation()
        {
            return new AsyncOperation();
        }
    }
}
