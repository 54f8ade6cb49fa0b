/*
 * Binds a COIN_REWARDS XML document to an array of coin reward entries. It supplies the version
 * pattern the generic base asks for and forwards typed loading to the generic routine.
 */
using System.Collections;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using QuaraVio.Core.Util.XMLSerialization.XMLSerializableContainers;
using QuaraVio.NitroChimpWT.XMLUtils.XMLDeserializables;

namespace QuaraVio.NitroChimpWT.XMLUtils.XMLDeserialize.Containers
{
  [XmlRoot("COIN_REWARDS")]
  public class CoinRewardsContainer : GenericGameDataTypeContainer<DeserializableCoinsReward>
  {
    public const string XML_ROOT_TAG = "COIN_REWARDS";

    public override Regex VersionFormatRegex
    {
      get { return versionFormat; }
    }

    /// <summary>
    /// The pattern is unanchored, so it finds three dot-separated digit runs anywhere in a string:
    /// "v2.10.3-beta" yields groups 2, 10 and 3.
    /// </summary>
    private readonly Regex versionFormat = new Regex(@"(\d+)\.(\d+)\.(\d+)");
    [XmlElement("COIN_REWARD")]
    public override DeserializableCoinsReward[] ItemList { get; set; }

    public static new IEnumerator GetWWWTextResourceCR(string defaultUrl, string cachedUrl, string url, System.Action<CoinRewardsContainer> actionResult)
    {
      return GetWWWTextResourceCR<DeserializableCoinsReward, CoinRewardsContainer>(defaultUrl, cachedUrl, url, XML_ROOT_TAG, actionResult);
    }
  }

}
