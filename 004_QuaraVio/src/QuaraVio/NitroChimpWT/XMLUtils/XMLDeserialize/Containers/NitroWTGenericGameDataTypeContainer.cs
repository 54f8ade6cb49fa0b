/*
 * Gives every container derived from it a version regex that captures three dot-separated number
 * groups.
 */
using System.Xml.Serialization;
using System.Text.RegularExpressions;
using QuaraVio.NitroChimpWT.XMLUtils.XMLDeserializables;

namespace QuaraVio.NitroChimpWT.XMLUtils.XMLDeserialize.Containers
{
    public class NitroWTGenericGameDataTypeContainer<ItemType> : QuaraVio.Core.Util.XMLSerialization.XMLSerializableContainers.GenericGameDataTypeContainer<ItemType> where ItemType : NitroWTDeserializableBaseObject
    {
        /// <summary>
        /// The pattern is unanchored, so "v1.4.12-b" matches "1.4.12" with groups 1, 4 and 12.
        /// </summary>
        private readonly Regex versionFormat = new Regex("(\\d+)\\.(\\d+)\\.(\\d+)");

        public override System.Text.RegularExpressions.Regex VersionFormatRegex { get { return versionFormat; } }
    }
}
