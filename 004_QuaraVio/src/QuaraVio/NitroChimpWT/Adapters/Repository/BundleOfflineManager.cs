using System;
using QuaraVio.Contracts.AssetBundle;

namespace QuaraVio.NitroChimpWT.Adapters.Repository
{
	using QuaraVio.Core;
	#if UNITY_4
	#else
	using UnityEngine.SceneManagement;
	#endif
	using UnityEngine;

    /// <summary>
    /// Offline bundle manager.
    /// </summary>
	[Obsolete("The offline functionality is now part of the BundleDownloadManager", true)]
    public class BundleOfflineManager : BundleDownloadManager, IAssetBundleManager
    {
        #region public methods and properties

        protected override void Start ()
        {
            //load index before all others could call for the bundle index entry
            this.UseAssetBundleIndexVersionAsync();

            base.Start();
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
            version = GetOfflineEntryVersion(entry);
            crc = GetOfflineCrcValue(entry);

			string url = entry.GetBundleUrl(Application.streamingAssetsPath, 0);

			if (!url.Contains("://"))
			{
				url = "file://"+url;
			}

			if (string.IsNullOrEmpty(url))
			{
				Quavarel.LogError(string.Format("Url not created for bundle {0}", entry.name));
			}
			
			return url;
        }

        /// <summary>
        /// Gets the crc value.
        /// </summary>
        /// <returns>The crc value.</returns>
        /// <param name="entry">Entry.</param>
        protected override uint GetCrcValue(AssetBundleIndexEntry entry)
        {
            return 0;
        } 

        /// <summary>
        /// Gets the entry version.
        /// </summary>
        /// <returns>The entry version.</returns>
        /// <param name="entry">Entry.</param>
        protected override int GetEntryVersion(AssetBundleIndexEntry entry)
        {
            return 0;
        }
        #endregion
    }
}
