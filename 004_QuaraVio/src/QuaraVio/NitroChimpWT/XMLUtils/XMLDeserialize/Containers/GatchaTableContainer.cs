/*
 * Binds a GATCHA_TABLE XML document whose GATCHA_DATA children each hold a complete gatcha table
 * with its own item list. Typed loading is forwarded to the generic routine.
 */
using System.Collections;
using System.Xml.Serialization;
using QuaraVio.NitroChimpWT.XMLUtils.XMLDeserializables;

namespace QuaraVio.NitroChimpWT.XMLUtils.XMLDeserialize.Containers
{
  /// <summary>
  /// Object that represents a Gatcha_table.xml file.
  /// </summary>
  [XmlRoot("GATCHA_TABLE")]
  public class GatchaTableContainer : NitroWTGenericGameDataTypeContainer<DeserializableGatchaTableData>
  {

    /// <summary>
    /// This is the same string as the XmlRoot attribute and is what the loader passes on, so
    /// renaming the root means changing both.
    /// </summary>
    public const string XML_ROOT_TAG = "GATCHA_TABLE";

    [XmlElement("GATCHA_DATA")]
    public override DeserializableGatchaTableData[] ItemList { get; set; }

    public static new IEnumerator GetWWWTextResourceCR(string defaultUrl, string cachedUrl, string url, System.Action<GatchaTableContainer> actionResult)
    {
      return GetWWWTextResourceCR<DeserializableGatchaTableData, GatchaTableContainer>(defaultUrl, cachedUrl, url, XML_ROOT_TAG, actionResult);
    }
  }
}
