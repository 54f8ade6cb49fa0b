/*
 * Maps an AI_PROFILES XML document onto an array of AI profile entries and offers a typed static
 * loader that passes its URLs and root tag to the shared generic routine.
 */
using System.Collections;
using System.Xml.Serialization;
using QuaraVio.NitroChimpWT.XMLUtils.XMLDeserializables;

namespace QuaraVio.NitroChimpWT.XMLUtils.XMLDeserialize.Containers
{
  /// <summary>
  /// Representation of the Ai_profiles.xml file
  /// </summary>
  [XmlRoot("AI_PROFILES")]
  public class AiProfileContainer : NitroWTGenericGameDataTypeContainer<DeserializableAiProfileData>
  {
    public const string XML_ROOT_TAG = "AI_PROFILES";

    [XmlElement("AI_PROFILES")]
    public override DeserializableAiProfileData[] ItemList { get; set; }

    /// <summary>
    /// The new modifier hides the inherited loader, so the callback receives an AiProfileContainer.
    /// </summary>
    public static new IEnumerator GetWWWTextResourceCR(string defaultUrl, string cachedUrl, string url, System.Action<AiProfileContainer> actionResult)
    {
      return GetWWWTextResourceCR<DeserializableAiProfileData, AiProfileContainer>(defaultUrl, cachedUrl, url, XML_ROOT_TAG, actionResult);
    }
  }
}
