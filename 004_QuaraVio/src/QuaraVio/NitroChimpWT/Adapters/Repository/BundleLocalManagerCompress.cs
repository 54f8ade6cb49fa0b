using System;
using System.Collections;
using System.Collections.Generic;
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
    public class BundleLocalManagerCompress : BundleDownloadManager, IAssetBundleManager
    {
        #region Unity events

        /// <summary>
        /// preload all scene info bundles
        /// </summary>
        public override IEnumerator PreloadSceneFromBundle(string resourcePath, Func<string, IEnumerator> continueRoutine)
        {
            bool isPathBundle = false;
			string sceneName = resourcePath;

			string keyName;
			string assetName;
			isPathBundle = AssetBundleIndexEntry.ParseAbsolutePath(resourcePath, out keyName, out assetName);

			if (isPathBundle)
			{
				Quavarel.Log("Preload bundle scene " + resourcePath);
				sceneName = assetName;
			}

			Quavarel.Log("Preload scene " + sceneName);

			yield return base.StartCoroutine(continueRoutine(sceneName));
        }
        #endregion

		/// <summary>
		/// Downloads the offline index only.
		/// </summary>
		/// <returns>The offline index bundle.</returns>
		protected override IEnumerator DownloadOfflineAssetBundleIndex()
		{
			yield return null;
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
			string url = entry.GetLocalBundleUrl();

			// Android specific fix!!!
			if (!url.Contains("://"))
			{
				url = "jar:file://"+url;
			}
			if (string.IsNullOrEmpty(url))
			{
				Quavarel.LogError(string.Format("Url not created for bundle {0}", entry.name));
			}

			return url;
		}

		/// <summary>
		/// Gets the index bundle URL.
		/// </summary>
		/// <returns>The index bundle URL.</returns>
		/// <param name="entry">Entry.</param>
		protected override string GetIndexBundleUrl(AssetBundleIndexEntry entry)
		{
			int version = 0;
			uint crc = 0;
			return this.GetBundleUrl(entry, out version, out crc);
		}

		/// <summary>
		/// Implementation to process the queue using the offline implementation
		/// </summary>
		protected override IEnumerator ProcessQueue()
		{
			// this IEnumerator queue is stop and let it run untils it's gone
			this.IsWorking = true;

			// we need to verify the bundle index before we dispatch messages
			yield return base.StartCoroutine(this.UseAssetBundleIndexVersionRoutine());

			// do the rest of the processing
			yield return base.StartCoroutine(base.ProcessQueue());
		}
    }
}
