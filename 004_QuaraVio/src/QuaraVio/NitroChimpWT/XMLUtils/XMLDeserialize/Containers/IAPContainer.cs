/*
 * Binds an IAP_Items XML document to an array of purchase entries, each with a name, a cash amount
 * and an index. It offers a typed loader over the generic routine.
 */
using System.Collections;
using System.Xml.Serialization;
using QuaraVio.NitroChimpWT.XMLUtils.XMLDeserializables;

namespace QuaraVio.NitroChimpWT.XMLUtils.XMLDeserialize.Containers
{
  /// <summary>
  /// Represents the IAP_Items.xml file.
  /// </summary>
  [XmlRoot("IAP_Items")]
  public class IAPContainer : NitroWTGenericGameDataTypeContainer<DeserializableIAP>
  {
    public const string XML_ROOT_TAG = "IAP_Items";

    /// <summary>
    /// Each IAP element directly under the root becomes one array entry.
    /// </summary>
    [XmlElement("IAP")]
    public override DeserializableIAP[] ItemList { get; set; }

    public static new IEnumerator GetWWWTextResourceCR(string defaultUrl, string cachedUrl, string url, System.Action<IAPContainer> actionResult)
    {
      return GetWWWTextResourceCR<DeserializableIAP, IAPContainer>(defaultUrl, cachedUrl, url, XML_ROOT_TAG, actionResult);
    }

	}
}
