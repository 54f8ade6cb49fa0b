/*
 * Binds a DAILY_TABLE XML document to an array of daily reward entries. It supplies the three-part
 * version pattern the generic base asks for and forwards typed loading to the generic routine.
 */
using System.Collections;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using QuaraVio.Core.Util.XMLSerialization.XMLSerializableContainers;
using QuaraVio.NitroChimpWT.XMLUtils.XMLDeserializables;

namespace QuaraVio.NitroChimpWT.XMLUtils.XMLDeserialize.Containers
{
  [XmlRoot("DAILY_TABLE")]
  public class DailyRewardTableContainer : GenericGameDataTypeContainer<DeserializableDailyRewardData>
  {
    public const string XML_ROOT_TAG = "DAILY_TABLE";

    public override Regex VersionFormatRegex
    {
      get { return versionFormat; }
    }

    private readonly Regex versionFormat = new Regex(@"(\d+)\.(\d+)\.(\d+)");
    /// <summary>
    /// There is no wrapper element, so each DAILY_REWARD node directly under the root becomes one
    /// array entry, in document order.
    /// </summary>
    [XmlElement("DAILY_REWARD")]
    public override DeserializableDailyRewardData[] ItemList { get; set; }

    public static new IEnumerator GetWWWTextResourceCR(string defaultUrl, string cachedUrl, string url, System.Action<DailyRewardTableContainer> actionResult)
    {
      return GetWWWTextResourceCR<DeserializableDailyRewardData, DailyRewardTableContainer>(defaultUrl, cachedUrl, url, XML_ROOT_TAG, actionResult);
    }
  }

}
