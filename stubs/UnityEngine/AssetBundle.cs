// Stand-in for the Unity engine's AssetBundle, AssetBundleRequest and Caching. Bundles are engine
// assets that are not written: none can be loaded (LoadFromFile answers null), and nothing is in
// the download cache.
using System;

namespace UnityEngine
{
    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class AssetBundle : Object
    {
        public static AssetBundle LoadFromFile(string path)
        {
            return null;
        }

        public Object Load(string name)
        {
            return null;
        }

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            return new AssetBundleRequest { isDone = true };
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }

    public static class Caching
    {
        public static bool ready
        {
            get { return true; }
        }

        /// <summary>Nothing is in the cache, so no cached bundle is marked.</summary>
        public static bool MarkAsUsed(string url, int version)
        {
            return false;
        }
    }
}
