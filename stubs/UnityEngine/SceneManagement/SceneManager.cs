// Stand-in for the Unity engine's UnityEngine.SceneManagement.SceneManager, which also does the
// level loading of Application.LoadLevel*. Engine scenes are not written, so a loaded scene is
// empty: a load destroys every root object not kept with DontDestroyOnLoad (not for additive
// loads), makes the scene the loaded one and sends OnLevelWasLoaded(index) to the scripts. A plain
// load happens at the end of the frame; an async one at the end of a later frame, then isDone.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        class PendingLoad
        {
            public string Name;
            public bool Additive;
            public int RequestFrame;
            public AsyncOperation Operation;
        }

        static readonly List<PendingLoad> pending = new List<PendingLoad>();
        static readonly List<string> sceneNames = new List<string>();

        internal static string activeSceneName = string.Empty;

        /// <summary>The build index of the scene loaded last.</summary>
        internal static int ActiveSceneIndex
        {
            get { return IndexOf(activeSceneName); }
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = activeSceneName };
        }

        public static void LoadScene(string sceneName)
        {
            Queue(sceneName, -1, false, false);
        }

        /// <summary>The build index of a scene: scenes are numbered in the order they are first named.</summary>
        static int IndexOf(string name)
        {
            int index = sceneNames.IndexOf(name);
            if (index < 0)
            {
                sceneNames.Add(name);
                index = sceneNames.Count - 1;
            }
            return index;
        }

        static string NameOf(int index)
        {
            while (sceneNames.Count <= index)
            {
                sceneNames.Add("Scene" + sceneNames.Count);
            }
            return sceneNames[index];
        }

        internal static AsyncOperation Queue(string name, int index, bool additive, bool async)
        {
            var load = new PendingLoad
            {
                Name = name ?? NameOf(index),
                Additive = additive,
                RequestFrame = async ? Time.frameCount : -1,
                Operation = async ? new AsyncOperation() : null
            };
            pending.Add(load);
            return load.Operation;
        }

        /// <summary>Run by EngineLoop at the end of each frame.</summary>
        internal static void RunPending()
        {
            foreach (PendingLoad load in pending.ToList())
            {
                if (load.RequestFrame < Time.frameCount)
                {
                    pending.Remove(load);
                    Load(load);
                }
            }
        }

        static void Load(PendingLoad load)
        {
            if (!load.Additive)
            {
                foreach (GameObject go in EngineLoop.SceneObjects.ToList())
                {
                    if (!go.isDestroyed && go.transform.parent == null && !go.keptOnLoad)
                    {
                        go.DestroyNow();
                    }
                }
                activeSceneName = load.Name;
            }
            if (load.Operation != null)
            {
                load.Operation.isDone = true;
            }
            EngineLoop.Broadcast("OnLevelWasLoaded", IndexOf(load.Name));
        }

        internal static void Reset()
        {
            pending.Clear();
            sceneNames.Clear();
            activeSceneName = string.Empty;
        }
    }
}
