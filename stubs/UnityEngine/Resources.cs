// Stand-in for the Unity engine's Resources and TextAsset. Text assets are read from the folders
// named "Resources" in the part folders (00*/Resources/<path>.xml|.txt|.json|.bytes) under the
// repository root. A data asset (a ScriptableObject) is read from a plain data file there,
// <path>.asset: JSON whose "m_Script" names the asset's class and whose other members fill its
// serialized fields as JsonUtility does; a path gives the same asset until EngineLoop.Reset. Art (textures, sprites, audio clips, materials) comes back as a blank
// placeholder named after the path; prefabs and other engine assets are not written and come
// back null, as Unity answers for a path it does not hold. A test may place an engine asset that it
// built by code (a prefab's GameObject, a ScriptableObject) at a path, as the game's build holds it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] content;

        public TextAsset(string text)
        {
            content = Encoding.UTF8.GetBytes(text ?? string.Empty);
        }

        internal TextAsset(byte[] bytes)
        {
            content = bytes;
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(content); }
        }

        public override string ToString()
        {
            return text;
        }
    }

    public static class Resources
    {
        static readonly string[] textExtensions = { ".xml", ".txt", ".json", ".bytes", ".csv" };
        internal const string DataAssetExtension = ".asset";
        static readonly Dictionary<string, Object> placed = new Dictionary<string, Object>();
        static readonly Dictionary<string, ScriptableObject> loadedDataAssets = new Dictionary<string, ScriptableObject>();

        /// <summary>
        /// For tests only: the path gives this asset until EngineLoop.Reset. A GameObject placed
        /// leaves the scene, as a prefab asset is: only its copies run.
        /// </summary>
        public static void PlaceForTests(string path, Object asset)
        {
            placed[path] = asset;
            (asset as GameObject)?.DetachFromScene();
        }

        internal static void ClearPlaced()
        {
            placed.Clear();
            loadedDataAssets.Clear();
        }

        public static Object Load(string path)
        {
            Object asset;
            return placed.TryGetValue(path, out asset) ? asset : (Object)LoadDataAsset(path) ?? LoadText(path);
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset;
            if (placed.TryGetValue(path, out asset))
            {
                // A component type asked of a prefab gives that component of its root, as in Unity.
                return systemTypeInstance.IsInstanceOfType(asset) ? asset : (asset as GameObject)?.GetComponent(systemTypeInstance);
            }
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                return systemTypeInstance == typeof(TextAsset) ? LoadText(path) : Load(path);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance))
            {
                ScriptableObject dataAsset = LoadDataAsset(path);
                return systemTypeInstance.IsInstanceOfType(dataAsset) ? dataAsset : null;
            }
            return Placeholder(path, systemTypeInstance);
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        /// <summary>Nothing is held in memory beyond what the code keeps: a finished operation.</summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation { isDone = true };
        }

        static TextAsset LoadText(string path)
        {
            string file = FindFile(path, textExtensions);
            return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
        }

        static ScriptableObject LoadDataAsset(string path)
        {
            ScriptableObject asset;
            if (!loadedDataAssets.TryGetValue(path, out asset))
            {
                string file = FindFile(path, DataAssetExtension);
                asset = file == null ? null : ReadDataAsset(file);
                loadedDataAssets[path] = asset;
            }
            return asset;
        }

        /// <summary>The data asset that a plain data file holds, named after the file.</summary>
        internal static ScriptableObject ReadDataAsset(string file)
        {
            ScriptableObject asset = JsonUtility.FromDataFile(File.ReadAllText(file));
            asset.name = Path.GetFileNameWithoutExtension(file);
            return asset;
        }

        /// <summary>The first part folder's Resources file of the path with one of the extensions.</summary>
        static string FindFile(string path, params string[] extensions)
        {
            string relative = path.Replace('\\', '/').Trim('/');
            foreach (string part in Directory.GetDirectories(RepositoryRoot.Path, "00*").OrderBy(d => d, StringComparer.Ordinal))
            {
                foreach (string extension in extensions)
                {
                    string file = Path.Combine(part, "Resources", relative + extension);
                    if (File.Exists(file))
                    {
                        return file;
                    }
                }
            }
            return null;
        }

        static Object Placeholder(string path, Type type)
        {
            Object art = null;
            if (type == typeof(Texture2D) || type == typeof(Texture))
            {
                art = new Texture2D(1, 1);
            }
            else if (type == typeof(Sprite))
            {
                art = new Sprite();
            }
            else if (type == typeof(AudioClip))
            {
                art = new AudioClip();
            }
            else if (type == typeof(Material))
            {
                art = new Material();
            }
            if (art != null)
            {
                art.name = Path.GetFileName(path.TrimEnd('/'));
            }
            return art;
        }
    }
}
