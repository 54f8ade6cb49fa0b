using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QuaraVio.Contracts.AssetBundle
{
    /// <summary>
    /// Loads assets and scenes from the indexed asset bundles (downloaded, cached or shipped) and
    /// keeps the instances it made, so that they can be cleaned up. Registered as a singleton by the
    /// component that implements it.
    /// </summary>
    public interface IAssetBundleManager
    {
        List<string> SceneNames { get; set; }

        bool UseBuildResources { get; set; }

        List<GameObject> InstancesGarbage { get; set; }

        bool IsDisposed { get; }

        /// <summary>
        /// True while queued requests are being served.
        /// </summary>
        bool IsWorking { get; }

        bool UpdatesDownloadSession { get; }

        bool UseBundleCache { get; }

        void CacheIndexAssetAsync(string bundleKey, Action<BundleInstanceResult> instanceDownloadedAction);

        void CleanCache();

        void CleanGarbage();

        void InstanceIndexedAssetAsync(string bundleKey, string assetKey, Action<BundleInstanceResult> instanceCreatedAction);

        void IsAssetBundleIndexVersionCachedAsync(int newVersion, Action<bool> actionResult);

        IEnumerator IsAssetBundleIndexVersionCachedRoutine(int newVersion, Action<bool> actionResult);

        void LoadFromResourcePathAsync(string resourcePath, Transform parentTransform, object passObject, Action<UnityEngine.Object, object> loadedCallback);

        IEnumerator PreloadSceneFromBundle(string resourcePath, Func<string, IEnumerator> continueRoutine);

        void UpdateBundlesAsync(int previousVersion, int newVersion, Action<bool> actionResult);

        void UseAssetBundleIndexVersionAsync(int newVersion, Action<bool> actionResult);
    }
}
