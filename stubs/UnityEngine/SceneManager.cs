// Stand-in for UnityEngine.SceneManagement (engine not available here): scenes built by host-registered builders.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        sealed class Entry
        {
            public Scene scene;
            public Action build;
        }

        sealed class Pending
        {
            public Entry entry;
            public AsyncOperation op;
        }

        static readonly List<Entry> entries = new List<Entry>();
        static readonly List<Pending> pending = new List<Pending>();
        static Scene active = new Scene { name = "", buildIndex = -1 };

        public static void Register(string name, int buildIndex, Action build)
        {
            entries.RemoveAll(e => e.scene.name == name);
            entries.Add(new Entry { scene = new Scene { name = name, buildIndex = buildIndex }, build = build });
        }

        public static Scene GetActiveScene() { return active; }

        public static void LoadScene(int buildIndex) { Load(Get(e => e.scene.buildIndex == buildIndex, buildIndex.ToString())); }
        public static void LoadScene(string sceneName) { Load(Get(e => e.scene.name == sceneName, sceneName)); }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation();
            pending.Add(new Pending { entry = Get(e => e.scene.name == sceneName, sceneName), op = op });
            return op;
        }

        static Entry Get(Predicate<Entry> match, string what)
        {
            Entry e = entries.Find(match);
            // A scene that was never registered throws ArgumentException here, where Unity logs an
            // error, loads nothing and gives null from LoadSceneAsync.
            if (e == null) throw new ArgumentException("Scene '" + what + "' couldn't be loaded because it has not been registered.");
            return e;
        }

        // Called outside a frame: loads now. Called during a frame: loads at the end of it, as Unity does.
        static void Load(Entry e)
        {
            if (Engine.inFrame) pending.Add(new Pending { entry = e });
            else Load(e, null);
        }

        static void Load(Entry e, AsyncOperation op)
        {
            foreach (GameObject go in new List<GameObject>(Engine.objects))
            {
                if (!go.destroyed && ReferenceEquals(go.transform.parentT, null) && !go.keepOnLoad) Engine.DestroyNow(go);
            }
            active = e.scene;
            Engine.Build(e.build);
            // The scene is built within this one call, so the operation turns done in one step,
            // where Unity's async load can take several frames.
            if (op != null) op.isDone = true;
        }

        // Frame start runs async loads queued last frame; frame end runs loads asked for during the frame.
        internal static void RunPending(bool async)
        {
            foreach (Pending p in pending.ToArray())
            {
                if ((p.op != null) != async) continue;
                pending.Remove(p);
                Load(p.entry, p.op);
            }
        }

        internal static void Clear()
        {
            entries.Clear();
            pending.Clear();
            active = new Scene { name = "", buildIndex = -1 };
        }
    }
}
