using System.Collections;
using System.Xml.Serialization;
using QuaraVio.Core.Util.XMLSerialization.XMLSerializableContainers;
using QuaraVio.NitroChimpWT.XMLUtils.XMLDeserializables;

namespace QuaraVio.NitroChimpWT.XMLUtils.XMLDeserialize.Containers
{
  /// <summary>
  /// Object that represents an Accessory_Item.xml file.
  /// </summary>
  [XmlRoot("Accessory_Items")]
  public class AccessoryContainer : NitroWTGenericGameDataTypeContainer<DeserializableAccessory>
  {
    /// <summary>
    /// The xml root tag.
    /// </summary>
    public const string XML_ROOT_TAG = "Accessory_Items";

    /// <summary>
    /// The element name is declared on the override, so each container maps its own row tag onto
    /// the shared ItemList.
    /// </summary>
    [XmlElement("ACCESSORY")]
    public override DeserializableAccessory[] ItemList { get; set; }

    /// <summary>
    /// Gets the ww w text resource cr.
    /// </summary>
    /// <returns>The ww w text resource cr.</returns>
    /// <param name="defaultUrl">Default URL.</param>
    /// <param name="cachedUrl">Cached URL.</param>
    /// <param name="url">URL.</param>
    /// <param name="actionResult">Action result.</param>
    public static new IEnumerator GetWWWTextResourceCR(string defaultUrl, string cachedUrl, string url, System.Action<AccessoryContainer> actionResult)
    {
      // This shadows the base method with "new" so that callers receive a typed
      // AccessoryContainer; the root tag it passes must match the XmlRoot on this class.
      return GetWWWTextResourceCR<DeserializableAccessory, AccessoryContainer>(defaultUrl, cachedUrl, url, XML_ROOT_TAG, actionResult);
    }

	}
}
