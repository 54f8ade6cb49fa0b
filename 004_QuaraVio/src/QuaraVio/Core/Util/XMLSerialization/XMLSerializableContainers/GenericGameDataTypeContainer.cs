using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;
using QuaraVio.Core.Interfaces.XMLSerialization;
using QuaraVio.Core.Util.XMLSerialization.XMLSerializables;
using UnityEngine;

namespace QuaraVio.Core.Util.XMLSerialization.XMLSerializableContainers
{
    /// <summary>
    /// A game data XML file: a versioned list of rows. Each subclass names its root tag and maps
    /// its own row tag onto ItemList by overriding it with an XmlElement attribute.
    /// The data comes from three sources: the default copy shipped with the game, the copy cached
    /// on the device by the last download, and the server. The newest version of the three wins.
    /// </summary>
    public class GenericGameDataTypeContainer<T> : IGenericDataContainer<T> where T : DeserializableBaseObject
    {
        /// <summary>
        /// One serializer per container type and root tag; building one is expensive.
        /// </summary>
        private static readonly Dictionary<string, XmlSerializer> serializers = new Dictionary<string, XmlSerializer>();

        private readonly Regex defaultVersionFormat = new Regex("(\\d+)\\.(\\d+)");

        private T[] itemList;
        private string version;
        private int[] versionValues;

        public GenericGameDataTypeContainer()
        {
        }

        #region Properties

        /// <summary>
        /// The rows. Subclasses override this to give the row element its tag.
        /// </summary>
        [XmlIgnore]
        public virtual T[] ItemList
        {
            get
            {
                return itemList;
            }
            set
            {
                itemList = value;
            }
        }

        /// <summary>
        /// The version text of the file; a new value is parsed again on the next read of
        /// VersionValues.
        /// </summary>
        [XmlElement("VERSION")]
        public string Version
        {
            get
            {
                return version;
            }
            set
            {
                version = value;
                versionValues = null;
            }
        }

        /// <summary>
        /// The numbers of the version, in the order of the groups of VersionFormatRegex. A version
        /// that does not match gives no numbers, which counts as older than any other.
        /// </summary>
        [XmlIgnore]
        public int[] VersionValues
        {
            get
            {
                if (versionValues == null)
                {
                    ParseVersion();
                }
                return versionValues;
            }
        }

        /// <summary>
        /// The version format: major and minor number here; the game containers use three numbers.
        /// </summary>
        [XmlIgnore]
        public virtual Regex VersionFormatRegex
        {
            get
            {
                return defaultVersionFormat;
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Fills VersionValues from Version through VersionFormatRegex.
        /// </summary>
        public void ParseVersion()
        {
            List<int> values = new List<int>();

            if (!string.IsNullOrEmpty(version) && VersionFormatRegex != null)
            {
                Match match = VersionFormatRegex.Match(version);

                if (match.Success)
                {
                    for (int i = 1; i < match.Groups.Count; i++)
                    {
                        int value;
                        if (match.Groups[i].Success && int.TryParse(match.Groups[i].Value, out value))
                        {
                            values.Add(value);
                        }
                    }
                }
            }

            versionValues = values.ToArray();
        }

        /// <summary>
        /// True when this version is lower than the version of the given container, number by
        /// number from the first; a missing number counts as 0. Equal versions are not older.
        /// </summary>
        public bool IsThisVersionOlder(IGenericDataContainer<T> container)
        {
            bool isOlder = false;

            if (container != null)
            {
                int[] thisValues = VersionValues;
                int[] otherValues = container.VersionValues ?? new int[0];
                int length = Math.Max(thisValues.Length, otherValues.Length);

                for (int i = 0; i < length; i++)
                {
                    int thisValue = i < thisValues.Length ? thisValues[i] : 0;
                    int otherValue = i < otherValues.Length ? otherValues[i] : 0;

                    if (thisValue != otherValue)
                    {
                        isOlder = thisValue < otherValue;
                        break;
                    }
                }
            }

            return isOlder;
        }

        #endregion

        #region Loading

        /// <summary>
        /// Loads the container from the default copy (a Resources path, or an address), the cached
        /// file and the server address, and passes the newest of those that read to actionResult,
        /// or null when none does. A download that wins is written to the cached file. When the
        /// server address is empty or is the cached file itself (offline), nothing is downloaded.
        /// </summary>
        public static IEnumerator GetWWWTextResourceCR<ItemType, ContainerType>(string defaultUrl, string cachedUrl, string url, string rootTag, Action<ContainerType> actionResult)
            where ItemType : DeserializableBaseObject
            where ContainerType : GenericGameDataTypeContainer<ItemType>
        {
            XmlRootAttribute root = new XmlRootAttribute(rootTag);
            ContainerType result = null;

            // Default data shipped with the game
            if (!string.IsNullOrEmpty(defaultUrl))
            {
                string defaultText = null;

                if (defaultUrl.Contains("://"))
                {
                    WWW defaultResource = new WWW(defaultUrl);
                    yield return defaultResource;

                    if (string.IsNullOrEmpty(defaultResource.error))
                    {
                        defaultText = defaultResource.text;
                    }
                }
                else
                {
                    TextAsset defaultAsset = Resources.Load<TextAsset>(defaultUrl);

                    if (defaultAsset != null)
                    {
                        defaultText = defaultAsset.text;
                    }
                }

                result = LoadCollectionFromText<ItemType, ContainerType>(defaultText, root);
            }

            // Data cached by the last download
            string cachePath = ToFilePath(cachedUrl);
            result = Newest<ItemType, ContainerType>(result, LoadCollectionFromFile<ItemType, ContainerType>(cachePath, root));

            // Data on the server
            if (!string.IsNullOrEmpty(url) && ToFilePath(url) != cachePath)
            {
                WWW resource = new WWW(url);
                yield return resource;

                if (string.IsNullOrEmpty(resource.error) && !string.IsNullOrEmpty(resource.text))
                {
                    ContainerType downloaded = LoadCollectionFromText<ItemType, ContainerType>(resource.text, root);

                    if (downloaded != null && Newest<ItemType, ContainerType>(result, downloaded) == downloaded)
                    {
                        result = downloaded;
                        SaveText(cachePath, resource.text);
                    }
                }
                else
                {
                    Quavarel.LogWarning(string.Format("Game data {0} not downloaded from {1}: {2}", rootTag, url, resource.error));
                }
            }

            if (actionResult != null)
            {
                actionResult(result);
            }
        }

        /// <summary>
        /// Reads the container from a file; null when the file is missing or does not read.
        /// </summary>
        public static ContainerType LoadCollectionFromFile<ItemType, ContainerType>(string filePath, XmlRootAttribute root)
            where ItemType : DeserializableBaseObject
            where ContainerType : GenericGameDataTypeContainer<ItemType>
        {
            ContainerType result = null;
            string path = ToFilePath(filePath);

            if (!string.IsNullOrEmpty(path) && File.Exists(path))
            {
                result = LoadCollectionFromText<ItemType, ContainerType>(File.ReadAllText(path), root);
            }

            return result;
        }

        /// <summary>
        /// Reads the container from XML text; null when the text is empty or not a container with
        /// this root tag.
        /// </summary>
        public static ContainerType LoadCollectionFromText<ItemType, ContainerType>(string xmlText, XmlRootAttribute root)
            where ItemType : DeserializableBaseObject
            where ContainerType : GenericGameDataTypeContainer<ItemType>
        {
            ContainerType result = null;

            if (!string.IsNullOrEmpty(xmlText))
            {
                try
                {
                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.DtdProcessing = DtdProcessing.Prohibit;
                    settings.XmlResolver = null;

                    using (StringReader textReader = new StringReader(xmlText))
                    using (XmlReader reader = XmlReader.Create(textReader, settings))
                    {
                        result = GetSerializer(typeof(ContainerType), root).Deserialize(reader) as ContainerType;
                    }
                }
                catch (InvalidOperationException exception)
                {
                    Quavarel.LogWarning(string.Format("Game data {0} could not be read: {1}", root != null ? root.ElementName : typeof(ContainerType).Name, exception.Message));
                    result = null;
                }
                catch (XmlException exception)
                {
                    Quavarel.LogWarning(string.Format("Game data {0} could not be read: {1}", root != null ? root.ElementName : typeof(ContainerType).Name, exception.Message));
                    result = null;
                }

                if (result != null)
                {
                    if (result.ItemList == null)
                    {
                        result.ItemList = new ItemType[0];
                    }
                    result.ParseVersion();
                }
            }

            return result;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// The newer of two containers; the first when they have the same version.
        /// </summary>
        private static ContainerType Newest<ItemType, ContainerType>(ContainerType first, ContainerType second)
            where ItemType : DeserializableBaseObject
            where ContainerType : GenericGameDataTypeContainer<ItemType>
        {
            if (first == null)
            {
                return second;
            }
            if (second == null)
            {
                return first;
            }
            return first.IsThisVersionOlder(second) ? second : first;
        }

        private static XmlSerializer GetSerializer(Type containerType, XmlRootAttribute root)
        {
            string key = string.Format("{0}|{1}", containerType.FullName, root != null ? root.ElementName : string.Empty);
            XmlSerializer serializer;

            lock (serializers)
            {
                if (!serializers.TryGetValue(key, out serializer))
                {
                    serializer = root != null ? new XmlSerializer(containerType, root) : new XmlSerializer(containerType);
                    serializers.Add(key, serializer);
                }
            }

            return serializer;
        }

        /// <summary>
        /// A local path, from a path or a file:// address.
        /// </summary>
        private static string ToFilePath(string url)
        {
            string path = url;

            if (!string.IsNullOrEmpty(path) && path.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                path = Uri.UnescapeDataString(path.Substring("file://".Length));
            }

            return path;
        }

        private static void SaveText(string filePath, string text)
        {
            if (!string.IsNullOrEmpty(filePath) && !filePath.Contains("://"))
            {
                try
                {
                    string folder = Path.GetDirectoryName(filePath);

                    if (!string.IsNullOrEmpty(folder))
                    {
                        Directory.CreateDirectory(folder);
                    }

                    File.WriteAllText(filePath, text);
                }
                catch (IOException exception)
                {
                    Quavarel.LogWarning(string.Format("Game data not cached in {0}: {1}", filePath, exception.Message));
                }
                catch (UnauthorizedAccessException exception)
                {
                    Quavarel.LogWarning(string.Format("Game data not cached in {0}: {1}", filePath, exception.Message));
                }
            }
        }

        #endregion
    }
}
