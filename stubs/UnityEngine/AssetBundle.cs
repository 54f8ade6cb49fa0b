// Stand-in for the Unity engine's AssetBundle, AssetBundleRequest and Caching. A bundle is a folder
// (fetched through WWW from a file:// or served address, or opened by LoadFromFile) holding its
// assets in the form Resources holds them: a data asset as <name>.asset (read by
// Resources.ReadDataAsset), any other file as a text asset; they are read when the bundle is
// opened, and Unload keeps them. Caching holds the versions of each address that
// WWW.LoadFromCacheOrDownload has downloaded, until EngineLoop.Reset.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class AssetBundle : Object
    {
        readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        internal AssetBundle(string folder)
        {
            name = Path.GetFileName(folder.TrimEnd('/'));
            foreach (string file in Directory.GetFiles(folder))
            {
                Object asset = Path.GetExtension(file) == Resources.DataAssetExtension ? (Object)Resources.ReadDataAsset(file) : new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
                assets[asset.name] = asset;
            }
        }

        /// <summary>The bundle in the folder at the path; null when there is none.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            return Directory.Exists(path) ? new AssetBundle(path) : null;
        }

        public Object Load(string name)
        {
            Object asset;
            return assets.TryGetValue(name, out asset) ? asset : null;
        }

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            Object asset = Load(name);
            return new AssetBundleRequest { isDone = true, asset = type.IsInstanceOfType(asset) ? asset : null };
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }

    public static class Caching
    {
        /// <summary>The successful downloads by "version@address".</summary>
        internal static readonly Dictionary<string, WWW> downloads = new Dictionary<string, WWW>();

        public static bool ready
        {
            get { return true; }
        }

        /// <summary>Whether this version of the address is in the cache.</summary>
        public static bool MarkAsUsed(string url, int version)
        {
            return downloads.ContainsKey(version + "@" + url);
        }
    }
}
