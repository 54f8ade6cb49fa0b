// Stand-in for the Unity engine's WWW and WWWForm. There is no network: a file:// address reads
// the file at once; any other address fails at once as it would offline (error set, isDone true).
// Asset bundles are engine assets that are not written, so assetBundle is always null.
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

        public WWW(string url)
        {
            this.url = url;
            isDone = true;
            if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                string path = Uri.UnescapeDataString(url.Substring("file://".Length));
                if (File.Exists(path))
                {
                    content = File.ReadAllBytes(path);
                }
                else
                {
                    error = "Couldn't open file " + path;
                }
            }
            else
            {
                error = "Cannot resolve destination host";
            }
        }

        public WWW(string url, WWWForm form) : this(url)
        {
        }

        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return new WWW(url);
        }

        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc)
        {
            return new WWW(url);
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
            get { return null; }
        }

        public void Dispose()
        {
        }
    }
}
