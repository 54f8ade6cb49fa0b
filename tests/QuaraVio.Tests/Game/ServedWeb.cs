using System;
using System.IO;

namespace QuaraVio.Tests.Game
{
    /// <summary>
    /// The game's web servers for one test: a fresh folder that QUARAVIO_WEB_ROOT names, holding
    /// what each address serves under its host and path. Disposing it takes the machine offline.
    /// </summary>
    internal sealed class ServedWeb : IDisposable
    {
        readonly string root = Path.Combine(Path.GetTempPath(), "QuaraVio.Web." + Guid.NewGuid().ToString("N"));

        public ServedWeb()
        {
            Directory.CreateDirectory(root);
            Environment.SetEnvironmentVariable("QUARAVIO_WEB_ROOT", root);
        }

        /// <summary>Serves the text at the address (an asset bundle's asset at "bundle address/asset file").</summary>
        public void Serve(string url, string text)
        {
            var address = new Uri(url);
            string file = Path.Combine(root, address.Host, address.AbsolutePath.TrimStart('/'));
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, text);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("QUARAVIO_WEB_ROOT", null);
            Directory.Delete(root, true);
        }
    }
}
