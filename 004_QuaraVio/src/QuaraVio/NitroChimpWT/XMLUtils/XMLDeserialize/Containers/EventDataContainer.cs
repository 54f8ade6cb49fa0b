/*
 * Binds an EVENTS_DATA XML document to an array of event entries. It provides the version pattern
 * through an override and exposes a typed loader over the generic routine.
 */
using System.Collections;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using QuaraVio.Core.Util.XMLSerialization.XMLSerializableContainers;
using QuaraVio.NitroChimpWT.XMLUtils.XMLDeserializables;

namespace QuaraVio.NitroChimpWT.XMLUtils.XMLDeserialize.Containers
{
  [XmlRoot("EVENTS_DATA")]
  public class EventDataContainer : GenericGameDataTypeContainer<DeserializableEventData>
  {
    public const string XML_ROOT_TAG = "EVENTS_DATA";

    /// <summary>
    /// Each call returns the same Regex instance, which is built once per container. A version such
    /// as "3.0.12" gives groups 3, 0 and 12.
    /// </summary>
    public override Regex VersionFormatRegex
    {
      get { return versionFormat; }
    }

    private readonly Regex versionFormat = new Regex(@"(\d+)\.(\d+)\.(\d+)");
    [XmlElement("EVENT")]
    public override DeserializableEventData[] ItemList { get; set; }

    public static new IEnumerator GetWWWTextResourceCR(string defaultUrl, string cachedUrl, string url, System.Action<EventDataContainer> actionResult)
    {
      return GetWWWTextResourceCR<DeserializableEventData, EventDataContainer>(defaultUrl, cachedUrl, url, XML_ROOT_TAG, actionResult);
    }
  }

}
