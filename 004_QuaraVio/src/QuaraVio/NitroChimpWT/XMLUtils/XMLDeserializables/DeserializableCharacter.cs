using System.Xml.Serialization;

namespace QuaraVio.NitroChimpWT.XMLUtils.XMLDeserializables {
  /// <summary>
  /// Object that represents a row in the Character_Items.xml file: its id, unlock level and zone,
  /// price, earn modifier, hide flag and index come from the purchasable row.
  /// </summary>
  [XmlType("CHARACTER")]
  public class DeserializableCharacter : DeserializablePurchasableObject {
  }
}
