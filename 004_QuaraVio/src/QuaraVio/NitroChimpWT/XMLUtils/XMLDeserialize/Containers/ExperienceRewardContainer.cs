/*
 * Binds a REWARDS XML document to an array of experience reward entries. It supplies the
 * three-part version pattern required by the generic base and forwards typed loading to the
 * generic routine.
 */
using System.Collections;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using QuaraVio.Core.Util.XMLSerialization.XMLSerializableContainers;
using QuaraVio.NitroChimpWT.XMLUtils.XMLDeserializables;

namespace QuaraVio.NitroChimpWT.XMLUtils.XMLDeserialize.Containers
{
  [XmlRoot("REWARDS")]
  public class ExperienceRewardContainer : GenericGameDataTypeContainer<DeserializableExperienceReward>
  {

    public const string XML_ROOT_TAG = "REWARDS";

    public override Regex VersionFormatRegex
    {
      get { return versionFormat; }
    }

    private readonly Regex versionFormat = new Regex(@"(\d+)\.(\d+)\.(\d+)");
    [XmlElement("REWARD")]
    public override DeserializableExperienceReward[] ItemList { get; set; }

    /// <summary>
    /// The new modifier hides the inherited static loader so that the callback is typed to this
    /// container. The type arguments fix the item and container types for the generic routine.
    /// </summary>
    public static new IEnumerator GetWWWTextResourceCR(string defaultUrl, string cachedUrl, string url, System.Action<ExperienceRewardContainer> actionResult)
    {
      return GetWWWTextResourceCR<DeserializableExperienceReward, ExperienceRewardContainer>(defaultUrl, cachedUrl, url, XML_ROOT_TAG, actionResult);
    }
  }

}
