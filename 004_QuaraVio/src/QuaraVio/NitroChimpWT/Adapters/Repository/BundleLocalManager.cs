using System;
using QuaraVio.Contracts;
using QuaraVio.Core;
using UnityEngine;

namespace QuaraVio.NitroChimpWT.Adapters.Repository
{
	using QuaraVio.Contracts.AssetBundle;
    #if UNITY_4
    #else
    using UnityEngine.SceneManagement;
    #endif
 

    /// <summary>
    /// Bundle local manager.
    /// </summary>
    [Obsolete("Use only compress bundle manager", true)]
    public class BundleLocalManager : BundleDownloadManager, IAssetBundleManager
    {
        #region public methods and properties

        /// <summary>
        /// Cache the index bundle asset requested.
        /// </summary>
        /// <returns>The indexed asset async.</returns>
        /// <param name="bundleKey">Bundle key.</param>
        /// <param name="instanceDownloadedAction">Instance downloaded action.</param>
        public override void CacheIndexAssetAsync(string bundleKey, Action<BundleInstanceResult> instanceDownloadedAction)
        {
            BundleInstanceRequest request = new BundleInstanceRequest();
            request.BundleKey = bundleKey;
            request.AssetKey = string.Empty;
            request.InstanceCreatedAction = instanceDownloadedAction;
            request.OnlyDownload = true;

            this.InstanceRequest(request);
        }

        /// <summary>
        /// Instanciates the indexed asset async.
        /// </summary>
        /// <returns>The indexed asset async.</returns>
        /// <param name="bundleKey">Bundle key.</param>
        /// <param name="assetKey">Asset key.</param>
        /// <param name="instanceCreatedAction">Instance created action.</param>
        public override void InstanceIndexedAssetAsync(string bundleKey, string assetKey, Action<BundleInstanceResult> instanceCreatedAction)
        {
            // check if there is a common bundle (in case we are geting a prefab)
            if (BundleCommon == null && BundleDownloadManager.BundleIndex != null)
            {
                this.LoadCommonBundle();
            }

            BundleInstanceRequest request = new BundleInstanceRequest();
            request.BundleKey = bundleKey;
            request.AssetKey = assetKey;
            request.InstanceCreatedAction = instanceCreatedAction;
            request.OnlyDownload = false;

            this.InstanceRequest(request);
        }

        /// <summary>
        /// Gets the bundle URL.
        /// </summary>
        /// <returns>The bundle URL.</returns>
        /// <param name="entry">Entry.</param>
        /// <param name="version">Version.</param>
        /// <param name="crc">Crc.</param>
        protected override string GetBundleUrl(AssetBundleIndexEntry entry, out int version, out uint crc)
        {
            version = GetEntryVersion(entry);
            crc = GetCrcValue(entry);
            return entry.GetLocalBundleUrl();
        }

        /// <summary>
        /// Loads the asset bundle index.
        /// </summary>
        /// <returns>The asset bundle index.</returns>
        protected override AssetBundleIndex LoadAssetBundleIndex()
        {
            AssetBundleIndexEntry assetBundleToUpdate = new AssetBundleIndexEntry();
            assetBundleToUpdate.name = BUNDLE_INDEX_NAME;

            string path = assetBundleToUpdate.GetLocalBundleUrl(); 

            AssetBundle bundle = AssetBundle.LoadFromFile(path);
            
            AssetBundleIndex assetBundleIndex = null;
			if (bundle != null)
			{
				assetBundleIndex = bundle.Load(BUNDLE_INDEX_NAME) as AssetBundleIndex;
                if (assetBundleIndex == null)
                {
                    Quavarel.LogError(string.Format("Bundle index not castable"));
                }

                bundle.Unload(false);
			}
            else
            {
                Quavarel.LogError(string.Format("Bundle index not found in {0}.", path));
            }
            
            return assetBundleIndex;
        }

        #endregion

        #region Unity events

        /// <summary>
        /// Must call start event from base or will not finish setup properly.
        /// </summary>
        protected override void Start()
        {
            // Setup asset index to use the same implementation as the base
            BundleDownloadManager.BundleIndex = this.LoadAssetBundleIndex();
            base.Start();
        }

        #endregion

        #region private methods

        /// <summary>
        /// Instanciates a bundle object
        /// </summary>
        /// <param name="request">Download bundle, request.</param>
        private void InstanceRequest(BundleInstanceRequest request)
        {
            if (request != null)
            {
                Quavarel.Log(string.Format("Instance request been process, bundle '{0}'; asset: '{1}'", request.BundleKey, request.AssetKey));

                BundleInstanceResult resultInstance = new BundleInstanceResult();
                if (BundleDownloadManager.BundleIndex != null)
                {
                    AssetBundleIndexEntry matchingAssetBundleIndex = BundleDownloadManager.BundleIndex.FindAssetBundleByName(request.BundleKey);

                    if (matchingAssetBundleIndex != null)
                    {
                        int version = 0;
                        uint crc = 0;
                        string bundlePath = this.GetBundleUrl(matchingAssetBundleIndex, out version, out crc);
                        Quavarel.Log(string.Format("Asset bundle local path {0}", bundlePath));

						AssetBundle freezeBundle = null;

                        // Check if the bundle is in cache
                        string bundleKey = string.Format("{0}{1}", matchingAssetBundleIndex.name, version);
                        if (AssetBundleCache.ContainsKey(bundleKey))
                        {
                            freezeBundle = AssetBundleCache[bundleKey];
                        }
                        else
                        {
                            freezeBundle = AssetBundle.LoadFromFile(bundlePath);

                            if (freezeBundle != null && !AssetBundleCache.ContainsKey(bundleKey) && this.UseBundleCache)
                            {
                                AssetBundleCache.Add(bundleKey, freezeBundle);
                            }
                        }

                        if (freezeBundle != null)
                        {
                            resultInstance.OperationComplete = true;

                            if (!request.OnlyDownload)
                            {
                                if (string.IsNullOrEmpty(request.AssetKey))
                                {
                                    Quavarel.LogError(string.Format("<color=green>No asset key for bundle {0}</color>", request.BundleKey));
                                }
                                else
                                {
                                    resultInstance.Instance = freezeBundle.Load(request.AssetKey); // Debug use "Load(assetKey)" to load with a link to the asset

                                    // Check that instance is not null, and is a game object (could be scriptable object that does not disable and 
                                    GameObject instanceAsGameObject = resultInstance.Instance as GameObject;
                                    if (instanceAsGameObject != null)
                                    {
                                        instanceAsGameObject.SetActive(false); // we disable it so it does not awake when we create the instance
                                        GameObject newResultInstance = GameObject.Instantiate(instanceAsGameObject) as GameObject;
                                        resultInstance.Instance = newResultInstance;

                                        // It's a game object!! so we activate only if is a game object
                                        if (newResultInstance != null)
                                        {
                                            newResultInstance.SetActive(true);
                                            this.InstancesGarbage.Add(newResultInstance);
                                        } 
                                    }
                                }

                            }

                            if (!this.UseBundleCache)
                            {
                                freezeBundle.Unload(false);
                            }
                        }
                        else
                        {
                            Quavarel.LogError(string.Format("Bundle key '{0}' was not loaded, verision {1}, crc {2}", request.BundleKey, matchingAssetBundleIndex.version, crc));
                        }
                    }
                    else
                    {
                        Quavarel.LogError(string.Format("Bundle key '{0}' was not found in the index.", request.BundleKey, request.AssetKey));
                    }
                }

                if (request.InstanceCreatedAction != null)
                {
                    Quavarel.Log(string.Format("<color=green>Instance returned bundle {0}, asset {1}, instance null {2}</color>", request.BundleKey, request.AssetKey, resultInstance.Instance == null));
                    request.InstanceCreatedAction(resultInstance);
                }
            }
            else
            {
                Quavarel.LogException(new ArgumentNullException("request"));
            }
        }

        /// <summary>
        /// Loads the bundle common
        /// </summary>
        private void LoadCommonBundle()
        {
            AssetBundleIndexEntry matchingAssetBundleIndex = BundleDownloadManager.BundleIndex.FindAssetBundleByName(BUNDLE_COMMON_NAME);
            string path = matchingAssetBundleIndex.GetLocalBundleUrl();

            var freezeBundle = AssetBundle.LoadFromFile(path);

            if (freezeBundle != null)
            {
                BundleCommon = freezeBundle;
            }
            else
            {
                Quavarel.LogError(string.Format("Bundle common not found in {0}.", path));
            }
        }

        #endregion
    }
}
