// Stand-in for the Unity engine's Application: the game runs in play mode on an Android phone
// whose network is the folder QUARAVIO_WEB_ROOT may name (see WWW), else none; Quit() asks the
// host's player loop to stop; OpenURL only records the address.
// persistentDataPath is a folder on this machine (QUARAVIO_DATA_PATH may point it elsewhere).
// The level calls hand on to the scene loading in SceneManagement/SceneManager.cs.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum SystemLanguage
    {
        English = 10,
        Spanish = 34
    }

    public static class Application
    {
        internal static bool quitRequested;
        static readonly List<string> openedUrls = new List<string>();

        public static bool isPlaying
        {
            get { return true; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.Android; }
        }

        /// <summary>The Android package name of the build.</summary>
        public static string bundleIdentifier
        {
            get { return "com.quaravio.game"; }
        }

        public static int targetFrameRate { get; set; } = -1;

        internal static NetworkReachability? reachability;

        /// <summary>$QUARAVIO_WEB_ROOT when it names a folder: the web that WWW serves addresses from.</summary>
        internal static string webRoot
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("QUARAVIO_WEB_ROOT");
                return !string.IsNullOrEmpty(root) && Directory.Exists(root) ? root : null;
            }
        }

        /// <summary>Reachable while there is a web root, unless a test has said otherwise since EngineLoop.Reset.</summary>
        public static NetworkReachability internetReachability
        {
            get { return reachability ?? (webRoot != null ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable); }
            set { reachability = value; }
        }

        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        /// <summary>$QUARAVIO_DATA_PATH, else ~/.local/share/QuaraVio; created when first asked for.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("QUARAVIO_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "QuaraVio");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>The repository root (the folder holding QuaraVio.sln) stands for the game's data folder.</summary>
        public static string dataPath
        {
            get { return RepositoryRoot.Path; }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(dataPath, "StreamingAssets"); }
        }

        /// <summary>The addresses OpenURL was given, oldest first (for the host and tests).</summary>
        public static IReadOnlyList<string> OpenedURLs
        {
            get { return openedUrls; }
        }

        public static void OpenURL(string url)
        {
            openedUrls.Add(url);
        }

        public static void Quit()
        {
            quitRequested = true;
        }

        // ---------------------------------------------------------------- levels

        /// <summary>The build index of the scene loaded last.</summary>
        public static int loadedLevel
        {
            get { return SceneManager.ActiveSceneIndex; }
        }

        public static string loadedLevelName
        {
            get { return SceneManager.activeSceneName; }
        }

        public static void LoadLevel(string name)
        {
            SceneManager.Queue(name, -1, false, false);
        }

        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            return SceneManager.Queue(levelName, -1, false, true);
        }

        public static AsyncOperation LoadLevelAsync(int index)
        {
            return SceneManager.Queue(null, index, false, true);
        }

        public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
        {
            return SceneManager.Queue(levelName, -1, true, true);
        }

        public static AsyncOperation LoadLevelAdditiveAsync(int index)
        {
            return SceneManager.Queue(null, index, true, true);
        }

        /// <summary>Every scene can be loaded at once: nothing is streamed.</summary>
        public static bool CanStreamedLevelBeLoaded(string levelName)
        {
            return true;
        }

        public static float GetStreamProgressForLevel(string levelName)
        {
            return 1f;
        }
    }
}
