// Stand-in for the engine's scene management: scenes are built by builders that the Player registers by name.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        readonly string sceneName;
        readonly int index;

        internal Scene(string name, int buildIndex)
        {
            sceneName = name;
            index = buildIndex;
        }

        // Before any load the engine's scene is an untitled one, whose name is empty.
        public string name { get { return sceneName ?? ""; } }

        public int buildIndex { get { return index; } }

        public static bool operator ==(Scene a, Scene b) { return a.sceneName == b.sceneName && a.index == b.index; }

        public static bool operator !=(Scene a, Scene b) { return !(a == b); }

        public override bool Equals(object other) { return other is Scene && this == (Scene)other; }

        public override int GetHashCode() { return (sceneName ?? "").GetHashCode() ^ index; }
    }

    public static class SceneManager
    {
        class PendingLoad
        {
            public string name;
            public int index;
            public AsyncOperation operation;
        }

        static readonly List<string> names = new List<string>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<PendingLoad> pending = new List<PendingLoad>();
        static Scene active;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        // The Player's part: the objects a scene holds, built when it loads. Build index = order of registration.
        public static void RegisterScene(string name, Action build)
        {
            if (!names.Contains(name)) names.Add(name);
            builders[name] = build;
        }

        public static Scene GetActiveScene() { return active; }

        public static void LoadScene(string sceneName) { Queue(sceneName); }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return Queue(sceneName); }

        // A scene the Player has no builder for is an empty placeholder scene, next in the build.
        static int IndexOf(string name)
        {
            if (!names.Contains(name)) names.Add(name);
            return names.IndexOf(name);
        }

        // A load takes effect at the start of the next frame; an async one waits for allowSceneActivation.
        static AsyncOperation Queue(string name)
        {
            PendingLoad p = new PendingLoad { name = name, index = IndexOf(name), operation = new AsyncOperation() };
            pending.Add(p);
            return p.operation;
        }

        // Loads asked for while a scene loads wait for the next frame.
        internal static void ProcessPending()
        {
            int count = pending.Count;
            for (int i = 0; i < count && pending.Count > 0; i++)
            {
                PendingLoad p = pending[0];
                if (!p.operation.allowSceneActivation)
                {
                    p.operation.progress = 0.9f;
                    return;
                }
                pending.RemoveAt(0);
                Load(p.name, p.index);
                p.operation.Complete();
            }
        }

        // Every load replaces the scene (the game loads no scene additively).
        static void Load(string name, int index)
        {
            foreach (GameObject go in GameObject.AllLive())
                if (!go.destroyed && go.transform.parent == null && !go.dontDestroyOnLoad && !go.isAsset) go.DestroyNow();
            Scene scene = new Scene(name, index);
            active = scene;
            Action build;
            builders.TryGetValue(name, out build);
            EngineLoop.HoldAwake();
            try
            {
                if (build != null) build();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                EngineLoop.ReleaseAwake();
            }
            EngineLoop.SendToAll("OnLevelWasLoaded", index);
            if (sceneLoaded != null) sceneLoaded(scene, LoadSceneMode.Single);
        }

        internal static void Reset()
        {
            pending.Clear();
            active = default(Scene);
        }
    }
}
