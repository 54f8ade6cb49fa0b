// Stand-in for the Unity engine's WWW and WWWForm. A file:// address reads the file at once. The
// web is a folder on this machine that QUARAVIO_WEB_ROOT may name: an http(s) address is read at
// once from <folder>/<host>/<path>; with no such folder or file it fails at once as it would
// offline (error set, isDone true). A folder at the address is an asset bundle (see AssetBundle).
// LoadFromCacheOrDownload gives a version of an address downloaded before from the cache.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>No form is sent anywhere here, so what is added to it is not kept.</summary>
    public class WWWForm
    {
        public void AddField(string fieldName, string value)
        {
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName)
        {
        }
    }

    public class WWW : IDisposable
    {
        readonly string url;
        readonly byte[] content = new byte[0];
        readonly AssetBundle bundle;

        public WWW(string url)
        {
            this.url = url;
            isDone = true;
            bool file = url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase);
            string path = file ? Uri.UnescapeDataString(url.Substring("file://".Length)) : ServedPath(url);
            if (File.Exists(path))
            {
                content = File.ReadAllBytes(path);
            }
            else if (Directory.Exists(path))
            {
                bundle = new AssetBundle(path);
            }
            else
            {
                error = file ? "Couldn't open file " + path : "Cannot resolve destination host";
            }
        }

        public WWW(string url, WWWForm form) : this(url)
        {
        }

        /// <summary>Where the web root serves an http(s) address from: null with no web root.</summary>
        static string ServedPath(string url)
        {
            Uri address;
            string root = Application.webRoot;
            if (root == null || !Uri.TryCreate(url, UriKind.Absolute, out address) || (address.Scheme != Uri.UriSchemeHttp && address.Scheme != Uri.UriSchemeHttps))
            {
                return null;
            }
            return Path.Combine(root, address.Host, Uri.UnescapeDataString(address.AbsolutePath).TrimStart('/'));
        }

        /// <summary>The cached download of this version of the address, else a new one, kept when it succeeds (the crc is not checked).</summary>
        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc = 0)
        {
            WWW download;
            if (!Caching.downloads.TryGetValue(version + "@" + url, out download))
            {
                download = new WWW(url);
                if (download.error == null)
                {
                    Caching.downloads[version + "@" + url] = download;
                }
            }
            return download;
        }

        public bool isDone { get; private set; }
        public string error { get; private set; }

        public float progress
        {
            get { return 1f; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(content); }
        }

        /// <summary>A blank texture the size a PNG's header gives (1x1 for anything else).</summary>
        public Texture2D texture
        {
            get
            {
                bool png = content.Length >= 24 && content[1] == 'P' && content[2] == 'N' && content[3] == 'G';
                int width = png ? (content[16] << 24) | (content[17] << 16) | (content[18] << 8) | content[19] : 1;
                int height = png ? (content[20] << 24) | (content[21] << 16) | (content[22] << 8) | content[23] : 1;
                return new Texture2D(width, height) { name = Path.GetFileNameWithoutExtension(url ?? string.Empty) };
            }
        }

        public AssetBundle assetBundle
        {
            get { return bundle; }
        }

        public void Dispose()
        {
        }
    }
}
