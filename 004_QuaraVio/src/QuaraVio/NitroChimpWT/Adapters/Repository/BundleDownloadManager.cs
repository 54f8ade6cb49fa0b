using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using QuaraVio.Contracts.AssetBundle;
using QuaraVio.Contracts.Trace;
using QuaraVio.Core;
using QuaraVio.Core.EventAggregator.Events;


namespace QuaraVio.NitroChimpWT.Adapters.Repository
{
    /// <summary>
    /// A MonoBehaviour because every asynchronous step is a coroutine started with StartCoroutine.
    /// The index, offline index, Common bundle and mode flags are static and shared by all
    /// instances, while the request queue, both bundle caches and the instance list belong to each
    /// instance.
    /// </summary>
    public class BundleDownloadManager : MonoBehaviour, IAssetBundleManager
    {
        #region properties
        /// <summary>
        /// Names of scenes built into the player; IsSceneInBuild matches against it only while
        /// UseBuildResources is true.
        /// </summary>
        public List<string> SceneNames { get; set; }

        /// <summary>
        /// When true, a scene named in SceneNames counts as built in, and PreloadSceneFromBundle
        /// skips the bundle download for it.
        /// </summary>
        public bool UseBuildResources { get; set; }

        /// <summary>
        /// Static, read by GetBundleUrl and GetIndexBundleUrl: when true, every bundle and the
        /// index are taken from StreamingAssets with cache version 0 and CRC 0.
        /// </summary>
        public static bool UseOfflineMode { get; set; }

        /// <summary>
        /// Static; when true DownloadOfflineAssetBundleIndex does nothing and leaves
        /// BundleIndexOffline as it is, so GetBundleUrl redirects to StreamingAssets only through
        /// UseOfflineMode or an offline index loaded earlier.
        /// </summary>
        public static bool ForceOnlineBundleMode { get; set; }

        /// <summary>
        /// To garbage isntances, allways the previews'one
        /// </summary>
        private List<GameObject> instancesGarbage = new List<GameObject>();

        /// <summary>
        /// Dynamic object resources list
        /// </summary>
        public List<GameObject> InstancesGarbage
        {
            get { return this.instancesGarbage; }
            set { this.instancesGarbage = value; }
        }
        
        /// <summary>
        /// Set by OnDestroy so that its cleanup runs a single time.
        /// </summary>
        public bool IsDisposed { get; protected set; }

        /// <summary>
        /// True while a ProcessQueue coroutine is draining the queue; StartInstanceRoutine checks
        /// it so one drain loop runs per instance.
        /// </summary>
        public bool IsWorking { get; protected set; }

        /// <summary>
        /// Static backing field, so the flag set by any instance in UpdateBundlesRoutine is seen
        /// through every instance's UpdatesDownloadSession.
        /// </summary>
        private static bool updatesDownloadSession;

        public bool UpdatesDownloadSession
        {
            get { return updatesDownloadSession; }
            protected set { updatesDownloadSession = value; }
        }
        #endregion //properties

        /// <summary>
        /// The active index, static so it outlives any one manager.
        /// UseAssetBundleIndexVersionRoutine replaces it only with a non-null download.
        /// InstanceRequest, PreloadSceneFromBundle, DownloadAssetBundleCommon and
        /// UpdateBundlesRoutine all read it and log an error or skip their work when it is null.
        /// </summary>
        protected static AssetBundleIndex BundleIndex { get; set; }

        /// <summary>
        /// The index shipped in StreamingAssets, loaded by DownloadOfflineAssetBundleIndex;
        /// GetBundleUrl checks it per entry to decide whether to read the local copy instead of the
        /// remote bundle.
        /// </summary>
        protected static AssetBundleIndex BundleIndexOffline { get; set; }

        /// <summary>
        /// Our bundles are big and we need to optimize memory consumption in the bundle download system.
        /// This is the solution for none heavy bundles.
        /// Updates needs to be tracked for a correct use of this.
        /// </summary>
        private readonly bool useBundleCache = true;
        /// <summary>
        /// Entry name of the bundle that ProcessQueue loads into BundleCommon before serving a
        /// request.
        /// </summary>
        protected const string BUNDLE_COMMON_NAME = "Common";
        /// <summary>
        /// Used both as the entry name of the index bundle and as the name of the AssetBundleIndex
        /// asset inside that bundle.
        /// </summary>
        protected const string BUNDLE_INDEX_NAME = "Index";

        /// <summary>
        /// Bundles loaded for asset requests, keyed by entry name plus version. For example, an
        /// entry named "Props" at version 4 gives the key "Props4". CleanCache unloads and empties
        /// this dictionary.
        /// </summary>
        private Dictionary<string, AssetBundle> assetBundleCache = new Dictionary<string, AssetBundle>();

        protected Dictionary<string, AssetBundle> AssetBundleCache
        {
            get { return this.assetBundleCache; }
        }

        /// <summary>
        /// Bundles loaded for scenes by DownloadBundleSceneCache, with the same key form as
        /// AssetBundleCache. CleanCache does not touch this dictionary, so scene bundles stay
        /// loaded, which Unity needs in order to load a scene from a bundle.
        /// </summary>
        private Dictionary<string, AssetBundle> assetBundleSceneCache = new Dictionary<string, AssetBundle>();

        protected Dictionary<string, AssetBundle> AssetBundleSceneCache
        {
            get { return this.assetBundleSceneCache; }
        }

        /// <summary>
        /// Remote root passed to AssetBundleIndexEntry.GetBundleUrl for online bundles and the
        /// online index.
        /// </summary>
        private string baseBundleUrl = "https://bundle-storage.example/bundlestest/";

        /// <summary>
        /// Static, so once the Common bundle is loaded, ProcessQueue in every instance skips it;
        /// CleanCache leaves it loaded.
        /// </summary>
        private static AssetBundle bundleCommon;

        protected AssetBundle BundleCommon
        {
            get { return bundleCommon; }
            set { bundleCommon = value; }
        }

        /// <summary>
        /// Exposes the readonly useBundleCache. InstanceRequest adds freshly loaded bundles to
        /// AssetBundleCache only while this is true, and otherwise unloads them after the asset is
        /// cloned.
        /// </summary>
        public bool UseBundleCache
        {
            get { return useBundleCache; }
        }

        /// <summary>
        /// Pending requests, served first in, first out by ProcessQueue.
        /// </summary>
        private Queue<BundleInstanceRequest> queue = new Queue<BundleInstanceRequest>();

        protected Queue<BundleInstanceRequest> Queue
        {
            get { return this.queue; }
        }
        
        /// <summary>
        /// Queues a download-only request. OnlyDownload makes InstanceRequest fetch the bundle into
        /// Unity's cache without loading any asset, and the callback's result tells through
        /// OperationComplete whether that worked.
        /// </summary>
        public virtual void CacheIndexAssetAsync(string bundleKey, Action<BundleInstanceResult> instanceDownloadedAction)
        {
            this.Queue.Enqueue(new BundleInstanceRequest
            {
                BundleKey = bundleKey,
                AssetKey = string.Empty,
                InstanceCreatedAction = instanceDownloadedAction,
                OnlyDownload = true
            });

            StartInstanceRoutine();
        }

        /// <summary>
        /// Unloads every cached asset bundle with Unload(true), which also destroys objects already
        /// loaded from them. It then empties the dictionary and destroys the tracked instances.
        /// Scene bundles and the Common bundle are not touched.
        /// </summary>
        public void CleanCache()
        {
            if (AssetBundleCache != null)
            {
                foreach (KeyValuePair<string, AssetBundle> item in AssetBundleCache)
                {
                    if (item.Value != null)
                    {
                        item.Value.Unload(true);
                    }
                }

                AssetBundleCache.Clear();
            }

            CleanGarbage();
        }

        /// <summary>
        /// Destroys every instance recorded by InstanceRequest; Unity carries out each Destroy at
        /// the end of the current frame.
        /// </summary>
        public void CleanGarbage()
        {
            if (instancesGarbage != null)
            {
                for (int i = 0; i < this.instancesGarbage.Count; i++)
                {
                    Destroy(this.instancesGarbage[i]);
                }
            }
        }

        /// <summary>
        /// Queues a request to load assetKey from the bundle named bundleKey and clone it.
        /// StartInstanceRoutine begins draining unless a drain loop already runs, so requests
        /// finish in the order they were queued.
        /// </summary>
        public virtual void InstanceIndexedAssetAsync(string bundleKey, string assetKey, Action<BundleInstanceResult> instanceCreatedAction)
        {
            this.Queue.Enqueue(new BundleInstanceRequest
            {
                BundleKey = bundleKey,
                AssetKey = assetKey,
                InstanceCreatedAction = instanceCreatedAction,
                OnlyDownload = false
            });

            StartInstanceRoutine();
        }

        public void IsAssetBundleIndexVersionCachedAsync(int newVersion, Action<bool> actionResult)
        {
            StartCoroutine(IsAssetBundleIndexVersionCachedRoutine(newVersion, actionResult));
        }

        /// <summary>
        /// Reports whether the Index bundle at newVersion is already in Unity's cache.
        /// Caching.MarkAsUsed returns true only for a cached URL and version, and it also refreshes
        /// that entry's last-used time. The URL comes from GetIndexBundleUrl, so in offline mode
        /// the StreamingAssets path is the one checked.
        /// </summary>
        public IEnumerator IsAssetBundleIndexVersionCachedRoutine(int newVersion, Action<bool> actionResult)
        {
            bool assetBundleCached = false;
            // Caching calls have to wait until Unity's cache system reports ready.
            while (!Caching.ready) { yield return null; }
            // A blank entry named Index is enough to build the index URL; no lookup in any index
            // is needed.
            AssetBundleIndexEntry entry = new AssetBundleIndexEntry();
            entry.name = BUNDLE_INDEX_NAME;
            {
                string urlBundle = GetIndexBundleUrl(entry);
                assetBundleCached = Caching.MarkAsUsed(urlBundle, newVersion);

                if (actionResult != null)
                {
                    actionResult.Invoke(assetBundleCached);
                }

                yield return null;
            }
        }

        /// <summary>
        /// Loads resourcePath and passes the result, together with the caller's data, to
        /// actionResult. Paths that AssetBundleIndexEntry.ParseAbsolutePath splits into a bundle
        /// key and an asset name go through the bundle queue; any other path goes to the string
        /// extension LoadFromResourcePathAsync.
        /// </summary>
        public void LoadFromResourcePathAsync(string resourcePath, Transform parentTransform, object data, Action<UnityEngine.Object, object> actionResult)
        {
            Quavarel.Log("Omega: Loading from path: " + resourcePath);
            string bundleKey;
            string assetName;
            if (AssetBundleIndexEntry.ParseAbsolutePath(resourcePath, out bundleKey, out assetName))
            {
                InstanceIndexedAssetAsync(bundleKey, assetName, (result) =>
                {
                    GameObject objectInstance = null;
                    // A failed request leaves OperationComplete false, so objectInstance stays
                    // null and the raw result.Instance is passed on below.
                    if (result.OperationComplete)
                    {
                        objectInstance = result.Instance as GameObject;
                    }

                    //See inside to stablish transform
                    if (objectInstance != null)
                    {
                        // Assigning transform.parent keeps the world position, so the local
                        // position and rotation are read first and written back, and the clone
                        // then sits at the prefab's own offsets under parentTransform. Example: a
                        // clone at (0,1,0) parented to an unrotated, unscaled object at (5,0,0)
                        // ends at world (5,1,0) rather than staying at (0,1,0).
                        Vector3 position = objectInstance.transform.localPosition;
                        Quaternion rotation = objectInstance.transform.localRotation;

                        objectInstance.transform.parent = parentTransform;
                        objectInstance.transform.localPosition = position;
                        objectInstance.transform.localRotation = rotation;
                    }

                    if (actionResult != null)
                    {
                        // When the result is not a GameObject, such as a material or null after a
                        // failure, result.Instance is passed on as it is.
                        if (objectInstance == null)
                        {
                            actionResult.Invoke(result.Instance, data);
                        }
                        else
                        {
                            actionResult.Invoke(objectInstance, data);
                        }
                    }
                });
            }
            else
            {
                // Locals captured by the callback below; the type of the loaded object decides
                // which one, if any, is set.
                GameObject objectInstance = null;
                Material materialInstance = null;
                resourcePath.LoadFromResourcePathAsync(prefab =>
                               {
                                   if (prefab != null)
                                   {
                                       GameObject prefabParsed = prefab as GameObject;
                                       if (prefabParsed != null)
                                       {
                                           Vector3 position = prefabParsed.transform.localPosition;
                                           Quaternion rotation = prefabParsed.transform.localRotation;

                                           // In this path the clone is made here, because the
                                           // loaded prefab arrives without one, and the same
                                           // save-and-restore of local position and rotation
                                           // applies.
                                           objectInstance = Instantiate(prefabParsed);
                                           objectInstance.transform.parent = parentTransform;
                                           objectInstance.transform.localPosition = position;
                                           objectInstance.transform.localRotation = rotation;
                                       }
                                       else
                                       {
                                           // Non-GameObject results are tried as a Material and
                                           // passed on without cloning.
                                           materialInstance = prefab as Material;
                                       }
                                   }
                                   else
                                   {
                                       QuaraVio.Core.Quavarel.Log("No Prefab - LoadFromResourcePathAsync");
                                   }

                                   // The order of preference is the new clone, then the material,
                                   // then whatever was loaded, possibly null, so every branch of
                                   // this callback invokes actionResult exactly once.
                                   if (actionResult != null)
                                   {
                                       if (objectInstance != null)
                                       {
                                           actionResult.Invoke(objectInstance, data);
                                       }
                                       else if (materialInstance != null)
                                       {
                                           actionResult.Invoke(materialInstance, data);
                                       }
                                       else
                                       {
                                           actionResult.Invoke(prefab, data);
                                       }
                                   }
                               });
            }
        }

        /// <summary>
        /// Download the bundle preload 
        /// </summary>
        protected virtual IEnumerator DownloadBundleSceneCache(AssetBundleIndexEntry entry)
        {
            // Loads the bundle for entry into AssetBundleSceneCache unless a bundle under the same
            // name-plus-version key is already there. Failures are only logged and leave the key
            // missing from the cache, so callers check the cache afterwards, as
            // PreloadSceneFromBundle does.
            string keyName = entry.name;
            if (entry != null)
            {
                while (!Caching.ready) { yield return null; }
                // GetBundleUrl below overwrites this CRC and the version, choosing them together
                // with the URL for online or offline use.
                uint crcValue = GetCrcValue(entry);
                {
                    int version = entry.version;
                    {
                        string urlBundle = GetBundleUrl(entry, out version, out crcValue);
                        {
                            AssetBundle bundle = null;

                            // Key example: entry "Forest" resolved to version 7 gives "Forest7";
                            // in offline mode the version is 0, giving "Forest0".
                            string cacheKey = entry.name + version.ToString();
                            if (assetBundleSceneCache.ContainsKey(cacheKey))
                            {
                                bundle = assetBundleSceneCache[cacheKey];
                            }
                            else
                            {
                                QuaraVio.Core.Quavarel.Log(string.Format("<color=green>Try to download bundle on URL:</color> {0}", urlBundle));
                                QuaraVio.Core.Quavarel.Log(string.Format("Download from {0}, cache version {1}", urlBundle, version));

                                // LoadFromCacheOrDownload serves the bundle from Unity's cache
                                // when that URL and version are stored, and otherwise downloads
                                // and caches it; a CRC of 0 skips the integrity check. The using
                                // block disposes the WWW once the bundle has been taken from it.
                                using (WWW bundleDownload = WWW.LoadFromCacheOrDownload(urlBundle, version, crcValue))
                                {
                                    QuaraVio.Core.Quavarel.Log(string.Format("<color=green>Downloading bundle {0}, verision {1}, crc {3}, progress {2}</color>", urlBundle, version, bundleDownload.progress, crcValue));
                                    // Polled once per frame until the download finishes.
                                    while (!bundleDownload.isDone)
                                    {
                                        yield return null;
                                    }

                                    if (bundleDownload.error == null)
                                    {
                                        bundle = bundleDownload.assetBundle;

                                        // The second ContainsKey check covers another coroutine
                                        // adding the same key while this one was yielding.
                                        if (bundle != null && !AssetBundleSceneCache.ContainsKey(cacheKey))
                                        {
                                            AssetBundleSceneCache.Add(cacheKey, bundle);
                                        }
                                    }
                                    else
                                    {
                                        QuaraVio.Core.Quavarel.LogWarning(bundleDownload.error);
                                    }
                                }
                            }

                            if (bundle == null)
                            {
                                QuaraVio.Core.Quavarel.LogError(string.Format("Bundle key '{0}' was not loaded, verision {1}, crc {2}", keyName, entry.version, crcValue));
                            }
                        }
                    }
                }
            }
            else
            {
                QuaraVio.Core.Quavarel.LogError(string.Format("<color=green>Bundle key '{0}' was not found in the index.</color>", keyName));
            }

            yield return null;
        }

        /// <summary>
        /// Download the bundle preload 
        /// </summary>
        public virtual IEnumerator PreloadSceneFromBundle(string resourcePath, Func<string, IEnumerator> continueRoutine)
        {
            // Gets a scene ready to load, then runs continueRoutine with the scene name and waits
            // for it. A scene listed in the build skips all downloading. A bundle path downloads
            // the entry's group bundle first and then the scene bundle. A path that is neither
            // does nothing and never calls continueRoutine.
            QuaraVio.Core.Quavarel.Log(string.Format("Omega: Loading from path {0}", resourcePath));
            bool isPathBundle = false;
            string sceneName = resourcePath;
            string keyName;
            string assetName;
            // For a bundle path, keyName is the index entry and assetName is the scene name.
            isPathBundle = AssetBundleIndexEntry.ParseAbsolutePath(resourcePath, out keyName, out assetName);

            if (IsSceneInBuild(assetName))
            {
                if (continueRoutine != null)
                {
                    QuaraVio.Core.Quavarel.Log(string.Format("Calling next routing scene {0}", assetName));
                    yield return StartCoroutine(continueRoutine(assetName));
                }

                yield return null;
            }
            else if (isPathBundle)
            {
                QuaraVio.Core.Quavarel.Log("Omega: Preload bundle scene " + resourcePath);
                sceneName = assetName;
                QuaraVio.Core.Quavarel.Log("Omega: Preload scene " + sceneName);
                if (BundleIndex != null)
                {
                    AssetBundleIndexEntry entry = BundleIndex.FindAssetBundleByName(keyName);
                    if (entry != null)
                    {
                        // A non-empty GroupName names another index entry, and its bundle is
                        // loaded into the scene cache ahead of the scene bundle.
                        string groupName = entry.GroupName;
                        if (!string.IsNullOrEmpty(groupName))
                        {
                            AssetBundleIndexEntry entryGroup = BundleIndex.FindAssetBundleByName(groupName);
                            if (entryGroup != null)
                            {
                                // yield return StartCoroutine waits for the download coroutine to
                                // finish before going on.
                                yield return StartCoroutine(DownloadBundleSceneCache(entryGroup));
                            }
                            else
                            {
                                QuaraVio.Core.Quavarel.LogError(string.Format("<color=green>Bundle key '{0}' was not found in the index.</color>", groupName));
                            }
                        }

                        yield return StartCoroutine(DownloadBundleSceneCache(entry));
                        
                        // GetBundleUrl is called again only to learn the version, so the key
                        // matches the one DownloadBundleSceneCache used.
                        int sceneVersion;
                        uint sceneCrc;
                        GetBundleUrl(entry, out sceneVersion, out sceneCrc);
                        bool sceneBundleLoaded = AssetBundleSceneCache.ContainsKey(entry.name + sceneVersion.ToString());
                        // The loop waits frame by frame only when the scene bundle really is in
                        // the cache; after a failed download the check is false, and the wait is
                        // skipped instead of never ending.
                        while(sceneBundleLoaded && !Application.CanStreamedLevelBeLoaded(sceneName))
                        {
                            QuaraVio.Core.Quavarel.LogError(string.Format("<color=green>Waiting to load level  '{0}' progress {1}.</color>", sceneName, Application.GetStreamProgressForLevel(sceneName)));
                            yield return null;
                        }
                    }
                    else
                    {
                        QuaraVio.Core.Quavarel.LogError(string.Format("<color=green>Bundle key '{0}' was not found in the index.</color>", keyName));
                    }
                }
                else
                {
                    QuaraVio.Core.Quavarel.LogError(string.Format("<color=green>Bundle index null.</color>"));
                }

                // Index or entry failures also reach this point, so continueRoutine still runs
                // after a logged error.
                QuaraVio.Core.Quavarel.Log(string.Format("Preload scene {0} complete", sceneName));

                if (continueRoutine != null)
                {
                    QuaraVio.Core.Quavarel.Log(string.Format("Calling next routing scene {0}", sceneName));
                    yield return StartCoroutine(continueRoutine(sceneName));
                }

                yield return null;
            }

            yield break;
        }

        public virtual void UpdateBundlesAsync(int previousVersion, int newVersion, Action<bool> actionResult)
        {
            StartCoroutine(UpdateBundlesRoutine(previousVersion, newVersion, actionResult));
        }

        /// <summary>
        /// The default of -1 makes DownloadAssetBundleIndex return the StreamingAssets index
        /// instead of downloading one.
        /// </summary>
        public virtual void UseAssetBundleIndexVersionAsync(int newVersion = -1, Action<bool> actionResult = null)
        {
            StartCoroutine(UseAssetBundleIndexVersionRoutine(newVersion, actionResult));
        }

        protected void Awake()
        {
            // OnDestroy unregisters this singleton again.
            Quavarel.RegisterSingleton<IAssetBundleManager>(this);
        }

        /// <summary>
        /// Download the bundle
        /// </summary>
        protected virtual IEnumerator DownloadAssetBundleCommon()
        {
            // Loads the Common bundle into the static BundleCommon, wrapped in DownloadAssetBundle
            // Start and End events, with InProgress progress while the download runs. With no
            // index or no Common entry, nothing is loaded but End is still published, and
            // BundleCommon stays null, so ProcessQueue tries again before its next request.
            Quavarel.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(new BackgroundProcessArguments("DownloadAssetBundle", BackgroundProcessPhase.Start));
            if (BundleIndex == null)
            {
                // Debug.Break pauses play mode in the editor. The error is then logged and the
                // lookup below yields null.
                Debug.Break();
                QuaraVio.Core.Quavarel.LogError("Bundle index null");
            }

            AssetBundleIndexEntry entry = BundleIndex != null ? BundleIndex.FindAssetBundleByName(BUNDLE_COMMON_NAME) : null;
            if (entry != null)
            {
                int version = entry.version;
                {
                    // Version and CRC come from GetBundleUrl, so in offline mode Common is loaded
                    // from StreamingAssets with version 0.
                    uint crc = 0;
                    {
                        string urlBundle = GetBundleUrl(entry, out version, out crc);
                        // The wait for Caching.ready comes after URL resolution here, but still
                        // before the cache is touched.
                        while (!Caching.ready) { yield return null; }
                        {
                            QuaraVio.Core.Quavarel.Log("Download common from " + urlBundle + ", cache version " + version);
                            using (WWW bundleDownload = WWW.LoadFromCacheOrDownload(urlBundle, version, crc))
                            {
                                while (!bundleDownload.isDone)
                                {
                                    Quavarel.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(new BackgroundProcessArguments("DownloadAssetBundle", BackgroundProcessPhase.InProgress, bundleDownload.progress));
                                    yield return null;
                                }
                                if (bundleDownload.error == null)
                                {
                                    // A finished download without a bundle leaves BundleCommon
                                    // null, so the next ProcessQueue pass retries.
                                    if(bundleDownload.assetBundle != null)
                                     {
                                        BundleCommon = bundleDownload.assetBundle;
                                        yield return null;
                                     }
                                     else
                                     {
                                         Quavarel.LogWarning("Bundle common not found in " + urlBundle);
                                     }
                                }
                                else
                                {
                                    Quavarel.LogWarning(bundleDownload.error);
                                }
                            }
                        }
                    }
                }
            }
            Quavarel.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(new BackgroundProcessArguments("DownloadAssetBundle", BackgroundProcessPhase.End));
            yield return null;
        }

        /// <summary>
        /// Download the bundle
        /// </summary>
        protected IEnumerator DownloadAssetBundleIndex(int version, Action<AssetBundleIndex> actionResult)
        {
            // Produces an AssetBundleIndex for the given version and passes it to actionResult, or
            // null on failure. The offline index is loaded first if it is missing, since
            // GetBundleUrl consults it. Version -1 returns that offline index without any
            // download; any other version downloads the Index bundle for that version.
            AssetBundleIndex downloadedAssetBundleIndex = null;

            Quavarel.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(new BackgroundProcessArguments("SearchUpdates", BackgroundProcessPhase.Start));

            while (!Caching.ready) { yield return null; }
            // Loaded at most once while it succeeds; after a failure it stays null and is tried
            // again here.
            if (BundleIndexOffline == null)
            {
                yield return StartCoroutine(DownloadOfflineAssetBundleIndex());
            }

            if (version == -1)
            {
                if (actionResult != null)
                {
                    actionResult.Invoke(BundleIndexOffline);
                }
            }
            else
            {
                AssetBundleIndexEntry entry = new AssetBundleIndexEntry();
                entry.name = BUNDLE_INDEX_NAME;
                {
                    // GetIndexBundleUrl, not GetBundleUrl, builds this URL, so the offline index's
                    // entries do not redirect the index download; only UseOfflineMode does.
                    string urlBundle = GetIndexBundleUrl(entry);
                    {
                        AssetBundle bundle = null;

                        QuaraVio.Core.Quavarel.Log(string.Format("Download Index from {0}, cache version {1}", urlBundle, entry.version));
                        // The requested version is the cache version: a version Unity already
                        // stores is reused, and a new number downloads again. No CRC is passed, so
                        // none is checked.
                        using (WWW bundleDownload = WWW.LoadFromCacheOrDownload(urlBundle, version))
                        {
                            while (!bundleDownload.isDone)
                            {
                                Quavarel.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(new BackgroundProcessArguments("SearchUpdates", BackgroundProcessPhase.InProgress, bundleDownload.progress));
                                yield return null;
                            }

                            if (bundleDownload.error == null)
                            {
                                bundle = bundleDownload.assetBundle;
                            }
                            else
                            {
                                Quavarel.LogWarning(bundleDownload.error);
                            }
                        }

                        if (bundle != null)
                        {
                            // The asset inside the Index bundle is also named Index.
                            AssetBundleRequest bundleLoadrequest = bundle.LoadAssetAsync(BUNDLE_INDEX_NAME, typeof(AssetBundleIndex));

                            while (!bundleLoadrequest.isDone)
                            {
                                yield return null;
                            }
                            // The loaded asset is cloned because bundle.Unload(true) below
                            // destroys every object loaded from the bundle; the clone survives the
                            // unload.
                            downloadedAssetBundleIndex = Instantiate(bundleLoadrequest.asset) as AssetBundleIndex;

                            // A null here means the loaded asset was not an AssetBundleIndex.
                            if (downloadedAssetBundleIndex == null)
                            {
                                Quavarel.LogError(string.Format("Bundle index not castable"));
                            }

                            bundle.Unload(true);
                        }
                        else
                        {
                            QuaraVio.Core.Quavarel.LogWarning(string.Format("Bundle index not found in {0}, web error", urlBundle));
                        }
                    }
                }

                if (actionResult != null)
                {
                    actionResult.Invoke(downloadedAssetBundleIndex);
                }
            }

            Quavarel.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(new BackgroundProcessArguments("SearchUpdates", BackgroundProcessPhase.End));
            yield return null;
        }

        /// <summary>
        /// Download the bundle index offline
        /// </summary>
        protected virtual IEnumerator DownloadOfflineAssetBundleIndex()
        {
            // Loads the index shipped in StreamingAssets into BundleIndexOffline with cache
            // version 0, and does nothing when ForceOnlineBundleMode is set. On failure
            // BundleIndexOffline becomes null, so DownloadAssetBundleIndex tries again on its next
            // call.
            if (!ForceOnlineBundleMode)
            {
                AssetBundleIndex downloadedAssetBundleIndex = null;

                AssetBundleIndexEntry entry = new AssetBundleIndexEntry();
                entry.name = BUNDLE_INDEX_NAME;
                {
                    string urlBundle = GetOfflineBundleUrl(entry);
                    {
                        while (!Caching.ready)
                        {
                            yield return null;
                        }

                        AssetBundle bundle = null;

                        // Version 0 for the local index, the same as GetOfflineEntryVersion
                        // returns for local bundles.
                        int version = 0;

                        QuaraVio.Core.Quavarel.Log(string.Format("Download offline Index from {0}, cache version {1}", urlBundle, version));
                        using (WWW bundleDownload = WWW.LoadFromCacheOrDownload(urlBundle, version))
                        {
                            while (!bundleDownload.isDone)
                            {
                                yield return null;
                            }

                            if (bundleDownload.error == null)
                            {
                                bundle = bundleDownload.assetBundle;
                            }
                            else
                            {
                                QuaraVio.Core.Quavarel.LogWarning(bundleDownload.error);
                            }
                        }

                        if (bundle != null)
                        {
                            AssetBundleRequest bundleLoadrequest = bundle.LoadAssetAsync(BUNDLE_INDEX_NAME, typeof(AssetBundleIndex));

                            while (!bundleLoadrequest.isDone)
                            {
                                yield return null;
                            }

                            // Cloned for the same reason as the online index: Unload(true)
                            // destroys the loaded original.
                            downloadedAssetBundleIndex = Instantiate(bundleLoadrequest.asset) as AssetBundleIndex;

                            if (downloadedAssetBundleIndex == null)
                            {
                                Quavarel.LogError(string.Format("Bundle index not castable"));
                            }

                            bundle.Unload(true);
                        }
                        else
                        {
                            QuaraVio.Core.Quavarel.LogWarning(string.Format("Bundle index not found in {0}, web error", urlBundle));
                        }
                    }
                }

                BundleIndexOffline = downloadedAssetBundleIndex;

                yield return null;
            }
        }

        /// <summary>
        /// Downloads the asset bundle with the given key name and instances an asset key name from it.
        /// If it was already downloaded, it instances from the cache.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="progressBase"></param>
        protected IEnumerator InstanceRequest(BundleInstanceRequest request, float progressBase)
        {
            // Serves one request. It finds the entry in BundleIndex, resolves URL, version and CRC
            // with GetBundleUrl, and then either only downloads (OnlyDownload) or loads, clones
            // and returns the named asset. For a non-null request, InstanceCreatedAction gets the
            // result at the end; OperationComplete stays false after any lookup or download
            // failure, and Instance is set only for instancing requests.
            BundleInstanceResult result = new BundleInstanceResult();
            if (request != null)
            {
                // Download-only and instancing requests report under different event names,
                // DownloadAssetBundle and InstanceAssetBundle, with matching Start and End.
                if (request.OnlyDownload)
                {
                    Quavarel.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(new BackgroundProcessArguments("DownloadAssetBundle", BackgroundProcessPhase.Start));
                }
                else
                {
                    Quavarel.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(new BackgroundProcessArguments("InstanceAssetBundle", BackgroundProcessPhase.Start));
                }

                QuaraVio.Core.Quavarel.Log(string.Format("<color=green>Instance request been process, bundle '{0}'; asset: '{1}'</color>", request.BundleKey, request.AssetKey));
                if (BundleIndex != null)
                {
                    AssetBundleIndexEntry entry = BundleIndex.FindAssetBundleByName(request.BundleKey);
                    if (entry != null)
                    {
                        while (!Caching.ready)
                        {
                            yield return null;
                        }

                        uint crcValue = GetCrcValue(entry);
                        {
                            int version = entry.version;
                            {
                                string urlBundle = GetBundleUrl(entry, out version, out crcValue);
                                {
                                    AssetBundle bundle = null;

                                    // Same name-plus-version key form as the scene cache, so
                                    // "Props" at version 4 gives "Props4".
                                    string cacheKey = entry.name + version.ToString();
                                    // A cache hit needs no download. A download-only request is
                                    // complete at once, and an instancing request goes straight to
                                    // loading its asset.
                                    if (AssetBundleCache.ContainsKey(cacheKey))
                                    {
                                        QuaraVio.Core.Quavarel.Log(string.Format("<color=green>Use cache version of bundle on URL:</color> {0} Cache key: {1}", urlBundle, cacheKey));
                                        bundle = AssetBundleCache[cacheKey];
                                        // An instancing request is marked complete only after its
                                        // asset is loaded below.
                                        if (request.OnlyDownload)
                                            result.OperationComplete = true;
                                    }
                                    else
                                    {
                                        QuaraVio.Core.Quavarel.Log(string.Format("<color=green>Try to download bundle on URL:</color> {0}", urlBundle));
                                        QuaraVio.Core.Quavarel.Log(string.Format("Download from {0}, cache version {1}", urlBundle, version));

                                        using (WWW bundleDownload = WWW.LoadFromCacheOrDownload(urlBundle, version, crcValue))
                                        {
                                            QuaraVio.Core.Quavarel.Log(string.Format("<color=green>Downloading bundle {0}, verision {1}, crc {3}, progress {2}</color>", urlBundle, version, bundleDownload.progress, crcValue));
                                            while (!bundleDownload.isDone)
                                            {
                                                if (request.OnlyDownload)
                                                {
                                                    // Published progress: with progressBase 0 it is the
                                                    // raw download progress; otherwise a tenth of the
                                                    // download progress is added to the base. Example:
                                                    // base 0.5 at 40% gives 0.5 + 0.1 × 0.4 = 0.54.
                                                    Quavarel.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(new BackgroundProcessArguments("DownloadAssetBundle", BackgroundProcessPhase.InProgress, (progressBase) != 0f ? progressBase + 0.1f * bundleDownload.progress : bundleDownload.progress));
                                                }
                                                else
                                                {
                                                    Quavarel.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(new BackgroundProcessArguments("InstanceAssetBundle", BackgroundProcessPhase.InProgress, (progressBase) != 0f ? progressBase + 0.1f * bundleDownload.progress : bundleDownload.progress));
                                                }
                                                yield return null;
                                            }

                                            // Download-only requests never read
                                            // bundleDownload.assetBundle, so nothing is added to
                                            // AssetBundleCache; finishing the WWW is what stores
                                            // the file in Unity's cache under this URL and
                                            // version.
                                            if (bundleDownload.error == null)
                                            {
                                                if (request.OnlyDownload)
                                                {
                                                    result.OperationComplete = true;
                                                }
                                                else
                                                {
                                                    // The bundle goes into AssetBundleCache so later
                                                    // requests for the same key skip the download;
                                                    // ContainsKey covers a key added while this
                                                    // coroutine was yielding.
                                                    bundle = bundleDownload.assetBundle;
                                                    if (bundle != null && !AssetBundleCache.ContainsKey(cacheKey) && UseBundleCache)
                                                    {
                                                        AssetBundleCache.Add(cacheKey, bundle);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                QuaraVio.Core.Quavarel.LogWarning("Omega: Bundle error: " + bundleDownload.error);
                                            }
                                        }
                                    }
                                    
                                    if (!request.OnlyDownload)
                                    {
                                        if (bundle != null)
                                        {
                                            // A missing asset key is logged and leaves
                                            // OperationComplete false.
                                            if (string.IsNullOrEmpty(request.AssetKey))
                                            {
                                                QuaraVio.Core.Quavarel.LogError(string.Format("<color=green>No asset key for bundle {0}</color>", request.BundleKey));
                                            }
                                            else
                                            {
                                                AssetBundleRequest bundleLoadrequest = bundle.LoadAssetAsync(request.AssetKey, typeof(UnityEngine.Object));
                                                bundleLoadrequest.allowSceneActivation = true;
                                                while (!bundleLoadrequest.isDone)
                                                {
                                                    yield return null;
                                                }
                                                {
                                                    // Only GameObjects are cloned; any other asset type
                                                    // takes the else branch and is returned as loaded.
                                                    GameObject baseInstance = bundleLoadrequest.asset as GameObject;

                                                    if (baseInstance != null)
                                                    {
                                                        // The loaded prefab is deactivated before cloning so
                                                        // the clone starts inactive; its Awake and OnEnable
                                                        // run only when it is activated one frame later.
                                                        baseInstance.SetActive(false);
                                                        GameObject resultInstance = Instantiate(baseInstance) as GameObject;
                                                        result.Instance = resultInstance;
                                                        yield return null;
                                                        if (resultInstance != null)
                                                        {
                                                            resultInstance.SetActive(true);
                                                            // Each clone is recorded so CleanGarbage can destroy
                                                            // it later.
                                                            instancesGarbage.Add(resultInstance);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Materials, textures and other non-GameObject
                                                        // assets are returned as loaded, without cloning.
                                                        result.Instance = bundleLoadrequest.asset;
                                                    }
                                                }

                                                result.OperationComplete = true;
                                                QuaraVio.Core.Quavarel.Log(string.Format("<color=green>Instance created bundle {0}, asset {1}</color>", request.BundleKey, request.AssetKey));
                                                if (!UseBundleCache)
                                                {
                                                    // Unload(false) frees the bundle but keeps the clone
                                                    // and the loaded asset alive.
                                                    bundle.Unload(false);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            QuaraVio.Core.Quavarel.LogError(string.Format("Bundle key '{0}' was not loaded, verision {1}, crc {2}", request.BundleKey, entry.version, crcValue));
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        QuaraVio.Core.Quavarel.LogError(string.Format("<color=green>Bundle key '{0}' was not found in the index.</color>", request.BundleKey, request.AssetKey));
                    }
                }
                else
                {
                    QuaraVio.Core.Quavarel.LogError(string.Format("<color=green>Bundle index null.</color>", request.BundleKey, request.AssetKey));
                }
            }
            else
            {
                QuaraVio.Core.Quavarel.LogError(string.Format("<color=green>Bundle index not found.</color>", request.BundleKey, request.AssetKey));
            }

            // The callback runs after the request is fully handled and before the End event is
            // published.
            if (request.InstanceCreatedAction != null)
            {
                QuaraVio.Core.Quavarel.Log(string.Format("<color=green>Instance returned bundle {0}, asset {1}, instance null {2} , is downloadOnly {3}</color>", request.BundleKey, request.AssetKey, result.Instance == null, request.OnlyDownload));
                request.InstanceCreatedAction(result);
            }

            // The End event mirrors the Start event chosen at the top, so listeners see matching
            // pairs.
            if (request.OnlyDownload)
            {
                Quavarel.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(new BackgroundProcessArguments("DownloadAssetBundle", BackgroundProcessPhase.End));
            }
            else
            {
                Quavarel.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(new BackgroundProcessArguments("InstanceAssetBundle", BackgroundProcessPhase.End));
            }

            yield return null;
        }

        /// <summary>
        /// DEPRECATED, all defined from editor
        /// </summary>
        /// <returns>The asset bundle index.</returns>
        protected virtual AssetBundleIndex LoadAssetBundleIndex()
        {
            // Returns the current static index as it is.
            return BundleIndex;
        }

        /// <summary>
        /// Runs the teardown once: it unloads cached bundles, destroys tracked instances, drops
        /// queued requests, stops this component's coroutines and unregisters the singleton. The
        /// static index, the Common bundle and the scene cache are not released here.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (!IsDisposed)
            {
                CleanCache();
                if (Queue != null)
                {
                    Queue.Clear();
                }
                // StopAllCoroutines ends this component's running downloads and its drain loop.
                StopAllCoroutines();
                Quavarel.UnregisterSingleton<IAssetBundleManager>();
            }

            IsDisposed = true;
        }

        /// <summary>
        /// Drains the queue one request at a time, each waiting for the previous one to finish, and
        /// loads the Common bundle first whenever it is still missing. Requests queued while the
        /// loop runs are picked up by the same loop, because the count is checked on each pass.
        /// </summary>
        protected virtual IEnumerator ProcessQueue()
        {
            // Set before the first yield, and StartCoroutine runs this far before it returns, so a
            // second StartInstanceRoutine in the same frame starts no second loop.
            this.IsWorking = true;
            while (this.Queue.Count > 0)
            {
                if (this.BundleCommon == null)
                {
                    yield return StartCoroutine(DownloadAssetBundleCommon());
                }

                // Dequeue runs before the Count arguments are read, so Count is what remains. The
                // progress base is 1 when nothing remains and 0 otherwise: one remaining takes the
                // explicit 0, and with two or more the integer division 1 / n gives 0.
                yield return StartCoroutine(InstanceRequest(Queue.Dequeue(), Queue.Count != 1 ? 1 / ((Queue.Count != 0) ? Queue.Count : 1) : 0));
            }
            this.IsWorking = false;
            yield return null;

            QuaraVio.Core.Quavarel.Log("<color=green>Bundle download queue finished.</color>");
        }

        /// <summary>
        /// Drains anything queued before the component started.
        /// </summary>
        protected virtual void Start()
        {
            StartInstanceRoutine();
        }

        /// <summary>
        /// Starts ProcessQueue unless one is already running; it is called after every enqueue.
        /// </summary>
        protected void StartInstanceRoutine()
        {
            if (!IsWorking)
            {
                StartCoroutine(ProcessQueue());
            }
        }

        /// <summary>
        /// Makes sure every build-included bundle except Index is in Unity's cache, downloading
        /// missing ones in turn through InstanceRequest with OnlyDownload. sumControl starts at the
        /// entry count and drops by one per entry, whether skipped, already cached or downloaded,
        /// so actionResult and End fire when the last entry is handled. Example: entries Index, A
        /// (cached) and B (stale) go 3 → 2 → 1 → 0 on B's callback, and actionResult gets true only
        /// if B completed.
        /// </summary>
        protected IEnumerator UpdateBundlesRoutine(int previousVersion, int newVersion, Action<bool> actionResult)
        {
            bool updateComplete = true;
            
            TraceContextParameterCollection eventParams = new TraceContextParameterCollection();
            int downloadCount = 0;
            
            Quavarel.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(new BackgroundProcessArguments("UpdatingAssetBundles", BackgroundProcessPhase.Start));
            while (!Caching.ready) { yield return null; }

            TrackedBundleVersion versionTracker = new TrackedBundleVersion();
            string progressTemplate = "{0}/{1}";
            // The loop runs only when an index exists and
            // VersionUtilities.IsLowerVersion(minimumRequiredVersion, current version) returns
            // false. Otherwise the else branch logs and reports updateComplete, still true, at
            // once.
            if (BundleIndex != null && !VersionUtilities.IsLowerVersion(BundleIndex.minimumRequiredVersion, versionTracker.current.version))
            {
                BundleInstanceRequest request = null;
                int sumControl = BundleIndex.indexedAssets.Count;
                for (int i = 0; i < BundleIndex.indexedAssets.Count; i++)
                {
                    // Skips the entry named Index, by exact name, and any entry not flagged
                    // includeBuild; both still count down sumControl.
                    if (BundleIndex.indexedAssets[i].includeBuild && (string.Compare(BundleIndex.indexedAssets[i].name, BUNDLE_INDEX_NAME) != 0))
                    {
                        int version = 0;
                        uint crc = 0;
                        string urlBundle = GetBundleUrl(BundleIndex.indexedAssets[i], out version, out crc);
                        // MarkAsUsed returns true when this URL and version are already cached and
                        // refreshes its last-used time, so bundles that are up to date are only
                        // counted off.
                        if (Caching.MarkAsUsed(urlBundle, version))
                        {
                            QuaraVio.Core.Quavarel.Log(string.Format("<color=green>Cache time updated for url:'{0}' version:'{1}'</color>", urlBundle, version));
                            Quavarel.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(new BackgroundProcessArguments("UpdatingAssetBundles", BackgroundProcessPhase.InProgress, i / ((BundleIndex.indexedAssets.Count != 0) ? BundleIndex.indexedAssets.Count : 1), string.Format(progressTemplate, i, BundleIndex.indexedAssets.Count)));
                            sumControl--;
                            if (sumControl == 0)
                            {
                                if (actionResult != null)
                                {
                                    actionResult.Invoke(updateComplete);
                                }
                                Quavarel.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(new BackgroundProcessArguments("UpdatingAssetBundles", BackgroundProcessPhase.End));
                            }
                        }
                        else
                        {
                            // A static flag, so every instance can tell that this session
                            // downloaded updates.
                            UpdatesDownloadSession = true;
                            QuaraVio.Core.Quavarel.Log(string.Format("<color=green>Omega: Downloading updated for url:'{0}' version:'{1}'</color>", urlBundle, version));
                            
                            request = new BundleInstanceRequest
                            {
                                BundleKey = BundleIndex.indexedAssets[i].name,
                                AssetKey = string.Empty,
                                InstanceCreatedAction = (updateResult) =>
                                {
                                    // updateComplete is a running AND over all downloads, so one
                                    // failure keeps it false for the final report.
                                    updateComplete = updateComplete && updateResult != null && updateResult.OperationComplete;
                                    if (updateResult != null && updateResult.OperationComplete)
                                    {
                                        downloadCount++;
                                        // Each successful download logs the running count as a
                                        // DownloadCount analytic, then clears the parameters so
                                        // the next log starts empty.
                                        eventParams.Add(new TraceContextParameter("DownloadCount", downloadCount.ToString()));
                                        Quavarel.LogAnalytic("loading_download_start", eventParams);
                                        eventParams.Clear();          
                                        QuaraVio.Core.Quavarel.Log(string.Format("UpdateComplete from asset instance creation ({0})", urlBundle));
                                    }
                                    else
                                    {
                                        QuaraVio.Core.Quavarel.LogWarning(string.Format("Update not complete from asset instance creation ({0})", urlBundle));
                                    }
                                    Quavarel.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(new BackgroundProcessArguments("UpdatingAssetBundles", BackgroundProcessPhase.InProgress, i / ((BundleIndex.indexedAssets.Count != 0) ? BundleIndex.indexedAssets.Count : 1), string.Format(progressTemplate, i, BundleIndex.indexedAssets.Count)));
                                    sumControl--;

                                    if (sumControl == 0)
                                    {
                                        if (actionResult != null)
                                        {
                                            actionResult.Invoke(updateComplete);
                                        }
                                        Quavarel.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(new BackgroundProcessArguments("UpdatingAssetBundles", BackgroundProcessPhase.End));
                                    }
                                },
                                OnlyDownload = true
                            };
                            // Called directly rather than queued, so it bypasses ProcessQueue and
                            // its Common bundle check; yield return waits for this download before
                            // the next entry.
                            yield return StartCoroutine(InstanceRequest(request, i / BundleIndex.indexedAssets.Count));
                        }
                    }
                    else
                    {
                        Quavarel.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(new BackgroundProcessArguments("UpdatingAssetBundles", BackgroundProcessPhase.InProgress, i / ((BundleIndex.indexedAssets.Count != 0) ? BundleIndex.indexedAssets.Count : 1), string.Format(progressTemplate, i, BundleIndex.indexedAssets.Count)));
                        sumControl--;
                        if (sumControl == 0)
                        {
                            if (actionResult != null)
                            {
                                actionResult.Invoke(updateComplete);
                            }
                            Quavarel.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(new BackgroundProcessArguments("UpdatingAssetBundles", BackgroundProcessPhase.End));
                        }
                    }
                    // One frame passes between entries.
                    yield return null;
                }
            }
            else
            {
                if (BundleIndex != null)
                {
                    Quavarel.LogWarning(string.Format("Index required version {0} application version {1}", BundleIndex.minimumRequiredVersion, versionTracker.current.version));
                }

                if (actionResult != null)
                {
                    actionResult.Invoke(updateComplete);
                }

                Quavarel.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(new BackgroundProcessArguments("UpdatingAssetBundles", BackgroundProcessPhase.End));
            }
        }

        /// <summary>
        /// Empty in this class; subclasses can override it.
        /// </summary>
        protected virtual void UpdateShaders(GameObject objectInstance)
        {
        }

        /// <summary>
        /// Downloads the index for newVersion and makes it the active BundleIndex only when one
        /// arrives, so a failed download keeps the previous index. actionResult gets true on
        /// success; with -1, the offline index becomes active if it loaded.
        /// </summary>
        protected IEnumerator UseAssetBundleIndexVersionRoutine(int newVersion = -1, Action<bool> actionResult = null)
        {
            bool downloadCompleted = false;
            AssetBundleIndex downloadedAssetBundle = null;

            yield return StartCoroutine(DownloadAssetBundleIndex(newVersion, downloadedIndex => 
                {
                    QuaraVio.Core.Quavarel.Log(string.Format("Bundle index downloaded: {0}", downloadedIndex != null));
                    downloadedAssetBundle = downloadedIndex;
                    downloadCompleted = true; 
                }));

            yield return null;

            while (!downloadCompleted)
            {
                yield return null;
            }

            // A null result leaves the previous BundleIndex in place.
            if (downloadedAssetBundle != null)
            {
                BundleIndex = downloadedAssetBundle;
            }

            if (actionResult != null)
            {
                actionResult.Invoke(downloadedAssetBundle != null);
            }

            yield return null;
        }
        #region BundleReferences

        /// <summary>
        /// Resolves where and how to fetch entry: online by default, with the entry's version and
        /// platform CRC; from StreamingAssets with version 0 and CRC 0 when UseOfflineMode is set
        /// or the offline index includes the entry. Example: an online entry at version 5 yields
        /// the remote URL and 5, while the same entry listed in BundleIndexOffline yields the file
        /// URL and 0, and Unity's cache keeps the two apart by URL.
        /// </summary>
        protected virtual string GetBundleUrl(AssetBundleIndexEntry entry, out int version, out uint crc)
        {
            // The online CRC and URL are set first and stand whenever no offline rule replaces
            // them.
            crc = GetCrcValue(entry);
            string url = entry.GetBundleUrl(baseBundleUrl);

            // Offline mode is checked first, so the offline index is consulted only when it is
            // off.
            if (UseOfflineMode)
            {
                QuaraVio.Core.Quavarel.Log("<color=green>Get offlinemode URL</color>");
                url = GetOfflineBundleUrl(entry);
                crc = GetOfflineCrcValue(entry);
                version = GetOfflineEntryVersion(entry);
            }
            else if (BundleIndexOffline != null)
            {
                // With the offline index loaded, entries it includes come from StreamingAssets
                // even online; the others keep their online version.
                if (BundleIndexOffline.IsAssetEntryIncluded(entry))
                {
                    url = GetOfflineBundleUrl(entry);
                    crc = GetOfflineCrcValue(entry);
                    version = GetOfflineEntryVersion(entry);
                }
                else
                {
                    version = GetEntryVersion(entry);
                }
            }
            else
            {
                version = GetEntryVersion(entry);
            }

            return url;
        }
        #endregion //BundleReferences

        #region ExtensionPoints

        /// <summary>
        /// By now, extensible
        /// </summary>
        /// <param name="entry"></param>
        protected virtual uint GetCrcValue(AssetBundleIndexEntry entry)
        {
            // CRC 0 for a null entry, otherwise the entry's CRC for its current platform;
            // LoadFromCacheOrDownload skips the check when it is 0.
            uint crc = 0;
            if (entry != null)
            {
                crc = entry.GetCrcForPlatform(entry.CurrentPlatform);
            }

            return crc;
        }

        /// <summary>
        /// By now, extensible
        /// </summary>
        /// <param name="entry"></param>
        /// <returns></returns>
        protected virtual int GetEntryVersion(AssetBundleIndexEntry entry)
        {
            // The online cache version, read straight from the index entry.
            return entry.version;
        }

        /// <summary>
        /// Index URL: StreamingAssets in offline mode, otherwise under the remote root; unlike
        /// GetBundleUrl, it ignores the offline index.
        /// </summary>
        protected virtual string GetIndexBundleUrl(AssetBundleIndexEntry entry)
        {
            string url = string.Empty;
            if (UseOfflineMode)
            {
                url = GetOfflineBundleUrl(entry);
            }
            else
            {
                url = entry.GetBundleUrl(baseBundleUrl);
            }

            return url;
        }

        protected string GetOfflineBundleUrl(AssetBundleIndexEntry entry)
        {
            string url = entry.GetBundleUrl(Application.streamingAssetsPath,0);

            if (!url.Contains("://"))
            {
                url = "file://" + url;
            }

            if (string.IsNullOrEmpty(url))
            {
                QuaraVio.Core.Quavarel.LogError(string.Format("Url not created for bundle {0}", entry.name));
            }

            return url;
        }

        /// <summary>
        /// Local bundles are loaded with CRC 0, which LoadFromCacheOrDownload treats as no check.
        /// </summary>
        protected uint GetOfflineCrcValue(AssetBundleIndexEntry entry)
        {
            return 0;
        }

        /// <summary>
        /// Local bundles use cache version 0, in line with the offline index download.
        /// </summary>
        protected int GetOfflineEntryVersion(AssetBundleIndexEntry entry)
        {
            return 0;
        }
        #endregion ExtensionPoints

        /// <summary>
        /// True only when UseBuildResources is on and SceneNames holds sceneName exactly;
        /// List.IndexOf compares strings with ordinal equality, so case matters.
        /// </summary>
        protected virtual bool IsSceneInBuild(string sceneName)
        {
            QuaraVio.Core.Quavarel.Log(string.Format("Omega: Checking scene in build: {0}", sceneName));
            bool result = false;
            if (UseBuildResources && SceneNames != null && SceneNames.Count > 0)
            {
                int indexOf = SceneNames.IndexOf(sceneName);
                result = indexOf > -1;
            }

            QuaraVio.Core.Quavarel.Log(string.Format("Omega: Checked scene in build {0} with result: {1}", sceneName, result));
            return result;
        }
    }
}
