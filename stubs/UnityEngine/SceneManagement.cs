// Stand-in for Unity's UnityEngine.SceneManagement: scenes are build indexes whose builders the host
// registers; loads and unloads take effect at the end of the frame, as in Unity, the asynchronous ones
// at the end of the next frame at the earliest: they go on in the background, one after another.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public class Scene
    {
        internal int index;
        internal string sceneName;
        internal bool loaded;
        public int buildIndex => index;
        public string name => sceneName;
        public bool isLoaded => loaded;
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        internal int frame = -1;
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<int, (string name, Action build)> builders = new Dictionary<int, (string, Action)>();
        static readonly Dictionary<int, Scene> scenes = new Dictionary<int, Scene>();
        static readonly List<(int index, bool load, LoadSceneMode mode, AsyncOperation op)> pending =
            new List<(int, bool, LoadSceneMode, AsyncOperation)>();
        static Scene active;
        // Objects made outside any loaded scene (the host's own, before the first load).
        static readonly Scene none = new Scene { index = -1, sceneName = "", loaded = true };

        internal static void Reset()
        {
            scenes.Clear(); pending.Clear(); active = null;
        }

        static Scene Get(int index)
        {
            if (!scenes.TryGetValue(index, out var s))
            {
                s = new Scene { index = index, sceneName = builders.TryGetValue(index, out var b) ? b.name : "" };
                scenes[index] = s;
            }
            return s;
        }

        public static Scene GetActiveScene() => active ?? none;
        /// <summary>
        /// Any build index gives a Scene here, made on first request with its registered name (or
        /// an empty one) and reporting isLoaded false until a load runs. Unity returns a valid
        /// Scene only for a scene that is in the build settings and already loaded.
        /// </summary>
        public static Scene GetSceneByBuildIndex(int buildIndex) => Get(buildIndex);
        internal static IEnumerable<Scene> Loaded => scenes.Values.Where(s => s.loaded).OrderBy(s => s.index);

        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) =>
            pending.Add((sceneBuildIndex, true, mode, new AsyncOperation()));

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            var op = new AsyncOperation { frame = Engine.frame };
            pending.Add((sceneBuildIndex, true, mode, op));
            return op;
        }

        /// <summary>
        /// Here an unload of a scene that isn't loaded still returns an operation, which later
        /// completes with no effect. So does an unload of the last loaded scene, which goes ahead.
        /// Unity returns null in both cases.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex)
        {
            var op = new AsyncOperation { frame = Engine.frame };
            pending.Add((sceneBuildIndex, false, LoadSceneMode.Additive, op));
            return op;
        }

        internal static void ProcessOperations()
        {
            while (pending.Count > 0 && pending[0].op.frame < Engine.frame)
            {
                var p = pending[0];
                pending.RemoveAt(0);
                if (p.load) Load(p.index, p.mode);
                else Unload(p.index);
                p.op.isDone = true;
            }
        }

        static void Load(int index, LoadSceneMode mode)
        {
            if (!builders.TryGetValue(index, out var builder))
            {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded");
                return;
            }
            if (mode == LoadSceneMode.Single)
                foreach (var s in Loaded.ToList()) Unload(s.index);
            var scene = Get(index);
            scene.loaded = true;
            if (mode == LoadSceneMode.Single || active == null) active = scene;
            Engine.Log("scene load " + index + " " + scene.name);
            var outer = Engine.buildingScene;
            Engine.buildingScene = scene;
            Engine.BeginDefer();
            try { builder.build(); }
            finally
            {
                Engine.buildingScene = outer;
                Engine.EndDefer();
            }
        }

        static void Unload(int index)
        {
            var scene = Get(index);
            if (!scene.loaded) return;
            scene.loaded = false;
            Engine.Log("scene unload " + index + " " + scene.name);
            foreach (var go in Engine.objects.ToArray())
                if (go.transform.parent == null && go.scene == scene) Engine.DestroyNow(go);
            if (active == scene) active = Loaded.FirstOrDefault();
        }
    }
}
