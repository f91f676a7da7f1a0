// Stand-in for UnityEngine.SceneManagement: a scene is built by the builder the start registered for
// its name; loading one destroys what DontDestroyOnLoad does not keep. As in Unity, the load happens
// at the start of the next frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<KeyValuePair<string, AsyncOperation>> pending = new List<KeyValuePair<string, AsyncOperation>>();
        static Scene active;

        /// <summary>Registers how the scene <paramref name="name"/> is built (the stand-in for the scene file).</summary>
        public static void RegisterScene(string name, Action build)
        {
            builders[name] = build;
        }

        public static Scene GetActiveScene()
        {
            return active;
        }

        public static void LoadScene(string name)
        {
            LoadSceneAsync(name);
        }

        public static AsyncOperation LoadSceneAsync(string name)
        {
            if (!builders.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            AsyncOperation op = new AsyncOperation();
            pending.Add(new KeyValuePair<string, AsyncOperation>(name, op));
            return op;
        }

        internal static void ProcessPending()
        {
            while (pending.Count > 0)
            {
                var next = pending[0];
                pending.RemoveAt(0);
                Load(next.Key);
                next.Value.Complete();
            }
        }

        static void Load(string name)
        {
            foreach (GameObject go in Engine.LiveObjects().Where(g => g.transform.parent == null && !g.dontDestroyOnLoad).ToArray())
                Engine.DestroyNow(go);
            active = new Scene { name = name };
            Engine.Build(builders[name], false);
        }

        internal static void Clear()
        {
            pending.Clear();
            active = default(Scene);
        }
    }
}
