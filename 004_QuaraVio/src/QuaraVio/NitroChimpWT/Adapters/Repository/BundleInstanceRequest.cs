using System;
using QuaraVio.Contracts.AssetBundle;

namespace QuaraVio.NitroChimpWT.Adapters.Repository
{
    /// <summary>
    /// Request to load a bundle and optionally instance one of its assets.
    /// </summary>
    public class BundleInstanceRequest
    {
        /// <summary>
        /// Gets or sets the bundle key.
        /// </summary>
        public string BundleKey
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the asset key.
        /// </summary>
        public string AssetKey
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the action called when the request is done.
        /// </summary>
        public Action<BundleInstanceResult> InstanceCreatedAction
        {
            // Called once when the request is handled, whether it succeeds or fails.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether only the bundle is loaded, without instancing an asset.
        /// </summary>
        public bool OnlyDownload
        {
            // When true, AssetKey is ignored and only the bundle is loaded or cached.
            get;
            set;
        }
    }
}
