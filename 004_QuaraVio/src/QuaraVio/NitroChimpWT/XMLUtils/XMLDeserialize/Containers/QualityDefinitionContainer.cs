/*
 * Maps QUALITY_DEFINITIONS XML to DeserializableQualityDefinition items and provides a typed
 * coroutine loader. Because it derives straight from GenericGameDataTypeContainer, it declares its
 * own copy of the three-number version regex.
 */
using System.Collections;
using System.Xml.Serialization;
using QuaraVio.Core.Util.XMLSerialization.XMLSerializableContainers;
using QuaraVio.NitroChimpWT.XMLUtils.XMLDeserializables;
using System.Text.RegularExpressions;
using System;

namespace QuaraVio.NitroChimpWT.XMLUtils.XMLDeserialize.Containers
{
    [XmlRoot(XML_ROOT_TAG)]
    public class QualityDefinitionContainer : GenericGameDataTypeContainer<DeserializableQualityDefinition>
    {
        private readonly Regex versionFormat = new Regex("(\\d+)\\.(\\d+)\\.(\\d+)");

        public const string XML_ROOT_TAG = "QUALITY_DEFINITIONS";

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor.
        /// </summary>
        public QualityDefinitionContainer()
            : base()
        {
        }

        public override Regex VersionFormatRegex { get { return versionFormat; } }

        /// <summary>
        /// Children use the same name as the root, so items are read as QUALITY_DEFINITIONS
        /// elements nested inside a QUALITY_DEFINITIONS root.
        /// </summary>
        [XmlElement(XML_ROOT_TAG)]
        public override DeserializableQualityDefinition[] ItemList { get; set; }

        public static IEnumerator GetWWWTextResourceCR(string defaultUrl, string cachedUrl, string url, Action<QualityDefinitionContainer> actionResult)
        {
            return GenericGameDataTypeContainer<DeserializableQualityDefinition>.GetWWWTextResourceCR<DeserializableQualityDefinition, QualityDefinitionContainer>(defaultUrl, cachedUrl, url, XML_ROOT_TAG, actionResult);
        }
    }
}
