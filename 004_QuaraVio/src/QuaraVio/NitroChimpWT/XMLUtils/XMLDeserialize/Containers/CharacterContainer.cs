/*
 * Binds a Character_Items XML document to an array of character entries. The typed static loader
 * hands its three URLs and the root tag to the generic container routine.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using QuaraVio.Core.Util.XMLSerialization.XMLSerializableContainers;
using QuaraVio.NitroChimpWT.XMLUtils.XMLDeserializables;

namespace QuaraVio.NitroChimpWT.XMLUtils.XMLDeserialize.Containers
{
  /// <summary>
  /// Object that represents a Character_Items.xml file.
  /// </summary>
  [XmlRoot("Character_Items")]
  public class CharacterContainer : NitroWTGenericGameDataTypeContainer<DeserializableCharacter>
  {
    public const string XML_ROOT_TAG = "Character_Items";

    [XmlElement("CHARACTER")]
    public override DeserializableCharacter[] ItemList { get; set; }

    /// <summary>
    /// Returns the generic routine's enumerator directly, so this method runs no code of its own
    /// when it is iterated.
    /// </summary>
    public static new IEnumerator GetWWWTextResourceCR(string defaultUrl, string cachedUrl, string url, System.Action<CharacterContainer> actionResult)
    {
      return GetWWWTextResourceCR<DeserializableCharacter, CharacterContainer>(defaultUrl, cachedUrl, url, XML_ROOT_TAG, actionResult);
    }
  }
}
